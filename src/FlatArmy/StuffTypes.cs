/*
 * Records of the game's static data: armor, value intervals, balance rows per level, ladder
 * scores, game types, maps and perks. Names, prefabs and icons are built on each read from
 * localization keys and Resources paths made of a record's key, rarity, slot or league. A ladder
 * score finds its place by searching the shared ladder in StuffManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class StuffArmor
    {
        public int StuffId { get; set; }
        public string Key { get; set; }
        public Interval LevelInterval { get; set; }
        public Rarity Rarity { get; set; }
        public ArmorSlotEnum Slot { get; set; }

        public string DisplayName {
            // Rarity and slot go in as numbers, so a Rare armor whose slot has value 1 looks up
            // armor_rarity_2_1.
            get { return L._(string.Format("armor_rarity_{0}_{1}", (int)Rarity, (int)Slot)); }
        }

        public GameObject Prefab {
            get { return Resources.Load<GameObject>("Armors/__prefabs/" + Key); }
        }

        public Sprite Icon {
            get { return Resources.Load<Sprite>("Textures/ArmorIcons/" + Key); }
        }

        public Sprite SlotIcon {
            // The slot's enum name in lower case names the texture.
            get { return Resources.Load<Sprite>("Textures/ArmorSlots/" + Slot.ToString().ToLower()); }
        }
    }

    /// <summary>
    /// Two ends, maximum first: GetValue(0) is the minimum and GetValue(1) the maximum, and a
    /// modifier past 1 goes past the maximum. Contain takes the ends in either order.
    /// </summary>
    public class Interval
    {
        /// <summary>
        /// The maximum comes first, so new Interval(10, 2) has Max 10 and Min 2.
        /// </summary>
        public Interval(float max, float min)
        {
            Max = max;
            Min = min;
        }

        public float Max { get; private set; }
        public float Min { get; private set; }

        public float GetValue(float t)
        {
            // Linear and unclamped: with Min 2 and Max 10, t 0.5 gives 6 and t 1.5 gives 14.
            return Min + (Max - Min) * t;
        }

        public bool Contain(int level)
        {
            // Both ends are inclusive: with ends 10 and 2, levels 2 through 10 are contained.
            return level >= Mathf.Min(Min, Max) && level <= Mathf.Max(Min, Max);
        }
    }

    public class BalanceRecord
    {
        public BalanceRecord()
        {
            // Each array gets two empty columns, so either index can be filled at once.
            CurrencyForLevel = new[] { new Dictionary<CurrencyEnum, float>(), new Dictionary<CurrencyEnum, float>() };
            PartsForLevel = new[] { new Dictionary<Rarity, float>(), new Dictionary<Rarity, float>() };
            RarityData = new Dictionary<Rarity, RarityInfo>();
        }

        public int Level { get; set; }
        public float Health { get; set; }
        public Interval Armor { get; set; }
        public Interval DPS { get; set; }
        public int BaseUpgradePrice { get; set; }

        /// <summary>
        /// Column 0 for a plain chest, 1 for an extra one.
        /// </summary>
        public Dictionary<CurrencyEnum, float>[] CurrencyForLevel { get; private set; }
        /// <summary>
        /// Parts per rarity, likewise in two columns.
        /// </summary>
        public Dictionary<Rarity, float>[] PartsForLevel { get; private set; }
        public Dictionary<Rarity, RarityInfo> RarityData { get; private set; }

        public class RarityInfo
        {
            public RarityInfo(int[] upgradePrices, int craftPrice)
            {
                UpgradePrices = upgradePrices;
                CraftPrice = craftPrice;
            }

            public int[] UpgradePrices { get; private set; }
            public int CraftPrice { get; private set; }
        }
    }

    public class LadderScore
    {
        public int League { get; set; }
        public int Division { get; set; }
        public int SoftReward { get; set; }
        public int HardReward { get; set; }

        /// <summary>
        /// The place in the ladder, or -1 for a score that is not in it.
        /// </summary>
        public int Index {
            // Compared by reference, as the class does not override Equals, so an equal-looking
            // copy gives -1; each read searches the ladder again.
            get { return StuffManager.Instance.LadderScores.IndexOf(this); }
        }

        public Sprite Icon {
            get { return Resources.Load<Sprite>("Textures/Leagues/" + League); }
        }

        public string RankName {
            // League 3, division 1 looks up rank_3_1.
            get { return L._(string.Format("rank_{0}_{1}", League, Division)); }
        }
    }

    public interface ISelectorItem
    {
        string SelectorKey { get; }
    }

    public static class ListItemSelector
    {
        /// <summary>
        /// The model key of the values a selector offers for the key of its selection.
        /// </summary>
        public static string ValuesDataname(string dataName)
        {
            // The selection key map keeps its values under map_values.
            return dataName + "_values";
        }
    }

    public class GameTypeInfo : ISelectorItem
    {
        public string SelectorKey { get; set; }
        public GameRoom.GameTypeEnum Type { get; set; }
        public bool GivesExp { get; set; }
        public bool GivesElo { get; set; }
        public bool GivesChestsKeys { get; set; }
    }

    public class Map : ISelectorItem
    {
        public Map(string key, int id)
        {
            Key = key;
            Id = id;
        }

        public string Key { get; private set; }
        public int Id { get; private set; }
        public bool Disabled { get; set; }
        public bool SoloEligible { get; set; }
        public bool TeamEligible { get; set; }
        public int MinLevel { get; set; }

        public string SelectorKey {
            get { return Key; }
        }

        public bool IsValidGameType(GameRoom.GameTypeEnum type)
        {
            // Team game types need a team-eligible map and others a solo-eligible one; Disabled
            // and MinLevel are not checked here.
            return Helper.IsTeamGametype(type) ? TeamEligible : SoloEligible;
        }
    }

    public enum PerkTypeEnum
    {
        None
    }

    public static class PerkInfo
    {
        public static PerkTypeEnum GetPerkTypeById(int id)
        {
            // The id becomes the enum value directly, so any id but 0 gives an unnamed value
            // instead of failing.
            return (PerkTypeEnum)id;
        }
    }
}
