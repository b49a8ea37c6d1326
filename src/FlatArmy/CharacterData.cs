using System;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The player's account: level, currencies, crafting parts and the armory.
    /// </summary>
    public class CharacterData : AccountInfo
    {
        public static CharacterData Instance { get; set; }

        public static CharacterDataManager Manager { get; } = new CharacterDataManager();

        private readonly Dictionary<CurrencyEnum, ProtectedInt> currencies = new Dictionary<CurrencyEnum, ProtectedInt>();

        public CharacterData()
        {
            Level = 1;
            ArmoryInfo = new Armory();
            InventoryItems = new List<InventoryItem>();
        }

        public Armory ArmoryInfo { get; private set; }

        public List<InventoryItem> InventoryItems { get; private set; }

        [SaveValue]
        public float LevelProgress;
        [SaveValue]
        public bool IsCheater;
        [SaveValue]
        public DateTime WheelLastDate;
        [SaveValue]
        public bool TutorialNeedRegistration;
        [SaveValue]
        public bool TutorialCompletePerk;
        [SaveValue]
        public bool TutorialCompleteCraft;
        [SaveValue]
        public string SupportId;

        public const float EloFactor = 32;

        /// <summary>
        /// The end of a match, from the players sorted best first: the place is the local
        /// player's position; keys are one per player placed below; the Elo change is
        /// EloFactor * (result - expected), the result running from 1 for first to 0 for last and
        /// the expected result 1 / (1 + 10^((roomElo - Elo) / 400)), the new Elo kept within 0 and
        /// Constants.maxElo; the experience is 25 per player not placed above, and a level takes
        /// 100 * level experience, LevelProgress holding the share of the current level gained, up
        /// to the balance's last level, where LevelProgress stops at 1. An Elo that reaches a higher
        /// ladder score earns that score's rewards, shown by the rank reward popup.
        /// </summary>
        public void ApplyCombatStats(EndGameStat stat)
        {
            int count = stat.players.Count;
            EndGamePlayerStat local = stat.localPlayer;
            local.place = stat.players.IndexOf(local) + 1;
            local.keys = count - local.place;

            float result = count > 1 ? (count - local.place) / (float)(count - 1) : 1f;
            float expected = 1f / (1f + UnityEngine.Mathf.Pow(10f, (stat.roomElo - Rating.Elo) / 400f));
            float newElo = UnityEngine.Mathf.Clamp(Rating.Elo + EloFactor * (result - expected), 0, Constants.maxElo);
            local.eloChange = newElo - Rating.Elo;
            LadderScore score = Rating.Ladder;
            Rating.Elo = newElo;
            stat.newElo = newElo;
            if (score != null && Rating.Ladder.Index > score.Index)
            {
                score = Rating.Ladder;
                ChangeCurrency(CurrencyEnum.Tags, score.SoftReward);
                ChangeCurrency(CurrencyEnum.Gold, score.HardReward);
                Main.Instance.Data.Set(EloRewardWindow.Fields.EloRewardWindowData, new EloRewardContent(score));
            }

            stat.expChange = 25 * (count - local.place + 1);
            float experience = LevelProgress * 100 * Level + stat.expChange;
            int lastLevel = StuffManager.Instance.BalanceList.Last().Level;
            while (Level < lastLevel && experience >= 100 * Level)
            {
                experience -= 100 * Level;
                Level++;
            }
            LevelProgress = UnityEngine.Mathf.Min(experience / (100 * Level), 1f);
            stat.newLevel = Level;
        }

        /// <summary>
        /// A new player at level 1, the current character, with a common melee weapon, rifle and
        /// grenade and armor for each slot, equipped.
        /// </summary>
        public static CharacterData MakeTutorialData()
        {
            var character = new CharacterData
            {
                Nickname = "Soldier" + UnityEngine.Random.Range(1000, 10000),
                TutorialNeedRegistration = true
            };
            Instance = character;
            var grenade = StuffManager.Instance.Weapons.First(o => o.Slot == WeaponSlotEnum.Grenade);
            var weapons = new List<WeaponItem>
            {
                WeaponItem.Create(Rarity.Common, DamageTypeEnum.Melee),
                WeaponItem.Create(Rarity.Common, DamageTypeEnum.Rifle),
                WeaponItem.Create(grenade.StuffId)
            };
            var armors = Helper.GetEnumValues<ArmorSlotEnum>().Select(slot => ArmorItem.Create(Rarity.Common, slot)).ToList();
            character.ArmoryInfo.SetItems(weapons, armors);
            character.ArmoryInfo.EquipBestItems();
            return character;
        }

        public int GetCurrency(CurrencyEnum type)
        {
            ProtectedInt amount;
            return currencies.TryGetValue(type, out amount) ? (int)amount : 0;
        }

        public void ChangeCurrency(CurrencyEnum type, int amount)
        {
            currencies[type] = GetCurrency(type) + amount;
        }

        public int GetInventoryItemsAmount(InventoryItem item)
        {
            var stack = FindStack(item);
            return stack == null ? 0 : stack.Amount;
        }

        /// <summary>
        /// Adds the item's Amount, which may be negative, to the stack of the same part.
        /// </summary>
        public void ChangeInventoryItemsAmount(InventoryItem item)
        {
            var stack = FindStack(item);
            if (stack == null)
            {
                stack = new InventoryItem(item.Rarity, item.ItemType, item.ItemSubtype) { Amount = 0 };
                InventoryItems.Add(stack);
            }
            stack.Amount += item.Amount;
        }

        private InventoryItem FindStack(InventoryItem item)
        {
            return InventoryItems.FirstOrDefault(o => o.ItemType == item.ItemType && o.ItemSubtype == item.ItemSubtype && o.Rarity == item.Rarity);
        }

        /// <summary>
        /// A currency, a part, or a weapon or armor, which joins the armory and marks its type new
        /// on the inventory screen.
        /// </summary>
        public void AddRewardItem(IRewardItem item)
        {
            if (item is CurrencyItem)
            {
                ChangeCurrency(((CurrencyItem)item).CurrencyType, ((CurrencyItem)item).Amount);
            }
            if (item is InventoryItem)
            {
                ChangeInventoryItemsAmount((InventoryItem)item);
            }
            if (item is WeaponItem)
            {
                ArmoryInfo.Add((WeaponItem)item);
                MarkNew(EquipSelector.Fields.NewWeaponsList, ((WeaponItem)item).StuffWeapon.DamageType);
            }
            if (item is ArmorItem)
            {
                ArmoryInfo.Add((ArmorItem)item);
                MarkNew(EquipSelector.Fields.NewArmorList, ((ArmorItem)item).StuffArmor.Slot);
            }
        }

        private static void MarkNew<T>(string dataName, T type)
        {
            var list = new List<T>(Main.Instance.Data.Get<List<T>>(dataName, new List<T>()));
            list.AddNewOnly(type);
            Main.Instance.Data.Set(dataName, list);
        }
    }
}
