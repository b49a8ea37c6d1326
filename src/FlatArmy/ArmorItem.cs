/*
 * Models a saveable armor piece that stores only a definition id, level, rolled modifier and
 * upgrade count, and looks up its definition and balance record from StuffManager on demand,
 * caching both in fields that are not serialized. Its armor value is the balance curve evaluated
 * at the modifier plus a rarity and upgrade bonus, then scaled by the slot's share. The static
 * Create overloads fill in the level and progress from CharacterData when these are not given, and
 * can pick a random definition by rarity, slot and level.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
	[Serializable]
	public class ArmorItem : BaseSaveObject, IArmoryItem, IRewardItem
	{
		[SaveValue]
		public int StuffId;

		[SaveValue]
		public float Modifier;

		[SaveValue]
		protected int level;

		[SaveValue]
		protected int upgrades;
		
		[NonSerialized]
		private StuffArmor stuff;

		[NonSerialized]
		private BalanceRecord balance;

		public ArmorItem()
		{
		}

		protected ArmorItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public ArmorItem(int stuffId, int level, float modifier, int upgrades) : this()
		{
			this.level = level;
			Modifier = modifier;
			this.upgrades = upgrades;
			StuffId = stuffId;
		}

		public int Level
		{
			get
			{
				return level;
			}
			set { level = value; }
		}

		public int Upgrades
		{
			get
			{
				return upgrades;
			}
			set
			{
				upgrades = value;
			}
		}

		public StuffArmor StuffArmor
		{
			get
			{
				try
				{
					if (stuff == null)
					{
						// If no definition has this StuffId, a placeholder Common definition is
						// cached instead, so later calls skip the search.
						stuff = StuffManager.Instance.Armors.FirstOrDefault(o=>o.StuffId == StuffId);
						if (stuff == null)
						{
							stuff = new StuffArmor{Rarity = Rarity.Common, Slot = (ArmorSlotEnum)250 };
						}
					}
				}
				catch
				{
					// Logs the id of the failing item, then rethrows the original exception.
					Debug.LogWarning(StuffId);
					throw;
				}

				return stuff;
			}
		}

		public BalanceRecord BalanceInfo
		{
			get
			{
				if (balance == null)
				{
					balance = StuffManager.Instance.GetBalanceInfo(level);
				}

				return balance;
			}
		}

		public float ModifierTotal
		{
			get { return Modifier + Helper.GetStatBonus(Rarity, upgrades); }
		}

		public string DisplayName
		{
			get { return StuffArmor.DisplayName; }
		}

		public GameObject Prefab
		{
			get { return StuffArmor.Prefab; }
		}

		public Sprite Icon
		{
			get { return StuffArmor.Icon; }
		}

		public Sprite SlotIcon
		{
			get { return StuffArmor.SlotIcon; }
		}

		public float Armor
		{
			get
			{
				// Slot shares add up to 1 over a full set: an armor value of 100 gives head 30,
				// body 40 and legs 30. Any other slot logs a warning and gives 0.
				var armor = BalanceInfo.Armor.GetValue(ModifierTotal);
				switch (StuffArmor.Slot)
				{
					case ArmorSlotEnum.Headgear:
						return armor*0.3f;
					case ArmorSlotEnum.Body:
						return armor*0.4f;
					case ArmorSlotEnum.Legs:
						return armor*0.3f;
					default:
						Debug.LogWarningFormat(
							"[ArmorItem._getArmor] stuffId: {0}, has wrong ArmorSlot: {1}",
							StuffId,
							StuffArmor.Slot);
						return 0f;
				}
			}
		}

		public string DisplayText
		{
			get { return L._("armor") + ": " + Armor.ToString("0"); }
		}

		public Rarity Rarity
		{
			get { return StuffArmor.Rarity; }
		}

		public int UpgradePrice
		{
			// Indexed by the current upgrade count, so it stays in range only while upgrades is
			// below MaximumUpgrades.
			get { return BalanceInfo.RarityData[Rarity].UpgradePrices[upgrades]; }
		}

		public int MaximumUpgrades
		{
			get { return BalanceInfo.RarityData[Rarity].UpgradePrices.Length; }
		}
		
		public override string ToString()
		{
			return $"[ArmorItem]  Key:'{StuffArmor.Key}', Slot:'{StuffArmor.Slot}'";
		}

		public IRewardItem Salvage()
		{
			return InventoryItem.Generate(Rarity, false);
		}

		public static ArmorItem Create(int stuffId)
		{
			var level = CharacterData.Instance.Level;
			var progress = CharacterData.Instance.LevelProgress;
			return Create(stuffId, progress, level);
		}

		public static ArmorItem Create(int stuffId, float progress, int level)
		{
			// Rolls within 0.2 of progress and clamps the result to 0..1. For example, progress
			// 0.9 with a roll of +0.15 gives 1, and progress 0.1 with a roll of -0.2 gives 0. New
			// items start with 0 upgrades.
			var modifier = Mathf.Clamp01(progress + UnityEngine.Random.Range(-0.2f, 0.2f));

			return new ArmorItem(stuffId, level, modifier, 0);
		}
		
		public static ArmorItem Create(Rarity rarity, ArmorSlotEnum slot, float progress, int level)
		{
			// Filters by rarity, slot and level interval, shuffles by a random sort key, and takes
			// the first match. If nothing matches, it throws.
			var target = StuffManager.Instance.Armors
				.Where(o=>o.Rarity == rarity)
				.Where(o=>o.Slot == slot)
				.Where(o=>o.LevelInterval.Contain(level))
				.OrderBy(o=>UnityEngine.Random.value)
				.FirstOrDefault();

			if (target == null)
			{
				throw new NullReferenceException("No suitable armor to craft");
			}

			return Create(target.StuffId, progress, level);
		}

		public static ArmorItem Create(Rarity rarity)
		{
			var slot = Helper.GetRandomValue(new[] { ArmorSlotEnum.Body, ArmorSlotEnum.Headgear, ArmorSlotEnum.Legs });
			return Create(rarity, slot);
		}

		public static ArmorItem Create(Rarity rarity, ArmorSlotEnum slot)
		{
			var level = CharacterData.Instance.Level;
			var progress = CharacterData.Instance.LevelProgress;
			return Create(rarity, slot, progress, level);
		}
	}
}
