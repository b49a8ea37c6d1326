using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public interface IRewardItem
    {
        Sprite Icon { get; }
        Rarity Rarity { get; }
    }

    /// <summary>
    /// An owned weapon or armor as the inventory shows it.
    /// </summary>
    public interface IArmoryItem
    {
        Sprite Icon { get; }
        int Level { get; set; }
        int Upgrades { get; set; }
        int MaximumUpgrades { get; }
    }

    /// <summary>
    /// A stack of crafting parts: a kind's subtypes run from 0 to below Constants' part count.
    /// </summary>
    public class InventoryItem : IRewardItem
    {
        public enum InventoryItemTypeEnum
        {
            CommonPart,
            WeaponPart,
            ArmorPart
        }

        public InventoryItem()
        {
            Amount = 1;
        }

        public InventoryItem(Rarity rarity, InventoryItemTypeEnum type, int subtype) : this()
        {
            Rarity = rarity;
            ItemType = type;
            ItemSubtype = subtype;
        }

        public InventoryItemTypeEnum ItemType { get; set; }
        public int ItemSubtype { get; set; }
        public Rarity Rarity { get; set; }
        public int Amount { get; set; }

        public Sprite Icon {
            get { return Resources.Load<Sprite>(string.Format("Textures/Parts/{0}_{1}", ItemType, ItemSubtype)); }
        }

        public static int PartCount(InventoryItemTypeEnum type)
        {
            return type == InventoryItemTypeEnum.WeaponPart ? Constants.maxWeaponParts : type == InventoryItemTypeEnum.ArmorPart ? Constants.maxArmorParts : Constants.maxCommonParts;
        }

        /// <summary>
        /// The parts that a craft of weapons, or of armor, takes: one of each subtype of its kind
        /// and the common parts.
        /// </summary>
        public static InventoryItem[] CraftParts(Rarity rarity, bool isWeapon)
        {
            var type = isWeapon ? InventoryItemTypeEnum.WeaponPart : InventoryItemTypeEnum.ArmorPart;
            return Enumerable.Range(0, PartCount(type)).Select(i => new InventoryItem(rarity, type, i))
                .Concat(Enumerable.Range(0, PartCount(InventoryItemTypeEnum.CommonPart)).Select(i => new InventoryItem(rarity, InventoryItemTypeEnum.CommonPart, i)))
                .ToArray();
        }

        /// <summary>
        /// A random one of the parts a craft of that kind takes.
        /// </summary>
        public static InventoryItem Generate(Rarity rarity, bool isWeapon)
        {
            return CraftParts(rarity, isWeapon).GetRandomValue();
        }

        /// <summary>
        /// The part of that kind's craft that the character holds fewest of.
        /// </summary>
        public static InventoryItem GenerateRequired(Rarity rarity, bool isWeapon)
        {
            return CraftParts(rarity, isWeapon).OrderBy(o => CharacterData.Instance.GetInventoryItemsAmount(o)).ThenBy(o => Random.value).First();
        }
    }

    public class CurrencyItem : IRewardItem
    {
        public CurrencyItem()
        {
        }

        public CurrencyItem(CurrencyEnum type, int amount)
        {
            CurrencyType = type;
            Amount = amount;
            Icon = Helper.GetCurrencyIcon(type);
        }

        public CurrencyEnum CurrencyType { get; set; }
        public int Amount { get; set; }
        public Sprite Icon { get; set; }

        public Rarity Rarity {
            get { return Rarity.Common; }
        }
    }
}
