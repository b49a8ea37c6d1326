/*
 * Declares the item type, currency and content type enums; the last two default to None.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public enum EquipItemTypeEnum
	{
		Armor,
		Weapon,
	}

	public enum CurrencyEnum
	{
		None,
		Tags,
		Gold,
	}

    public enum ContentTypeEnum
    {
        None,
        Dynamic,
        Localized,
    }
}
