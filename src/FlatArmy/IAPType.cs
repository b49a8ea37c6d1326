/*
 * Declares IAPType, whose zero value is None.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy
{
	public enum IAPType
	{
		None,
		GoldChest,
		EquipPack
	}
}
