/*
 * Represents a saved weapon instance. The SaveValue fields store its rolled modifiers, level and
 * upgrades, and UpdateStats derives the rest from the definition looked up by StuffId and from the
 * balance record for its level. The definition and balance record are filled on first use and are
 * not serialized, and setting Upgrades recomputes every derived stat. The static Create overloads
 * pick a definition by rarity, damage type and level, then roll random modifiers.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;

namespace DalriVex.FlatArmy
{
	using System;
	using System.Collections.Generic;
	
	using UnityEngine;
	
	using Object = UnityEngine.Object;
	
	using System.Runtime.Serialization;
	
	[Serializable]
	public class WeaponItem: BaseSaveObject, IArmoryItem, IRewardItem
	{
		[SaveValue]
		public int StuffId;
		[SaveValue]
		public float Cooldown;
		[SaveValue]
		public float DpsModifier;
		[SaveValue]
		public float AccuracyModifier;
		
		[SaveValue]
		protected int level;
		[SaveValue]
		protected int upgrade;
		[SaveValue]
		protected float rateOfFireModifier;
		
		/// <summary>
		/// Cached lookups, rebuilt by UpdateStats when first read after loading.
		/// </summary>
		[NonSerialized]
		private StuffWeapon stuff;
		[NonSerialized]
		private BalanceRecord balanceInfo;
		
		public WeaponItem() : base()
		{
		}
		
		protected WeaponItem(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		/// <summary>
		/// Upgrades is set last because its setter runs UpdateStats, which reads every value
		/// assigned above.
		/// </summary>
		public WeaponItem(int stuffId, int level, float accModifier, float rateOfFireModifier, float dpsModifier, int upgrades) : this()
		{
			StuffId = stuffId;
			this.level = level;
			AccuracyModifier = accModifier;
			RateOfFireModifier = rateOfFireModifier;
			DpsModifier = dpsModifier;
			Upgrades = upgrades;
		}
		
		public int Level { get { return level; } set { level = value; } }
		
		public int UniqueId
		{
			get
			{
				// DPS scaled by 1000 fills the bits above the low 10, which hold StuffId, so ids
				// sort by damage; e.g. DPS 2 and StuffId 7 gives (2000 << 10) | 7. A StuffId of
				// 1024 or more overlaps the DPS bits.
				int resultId = ((int)(DPS * 1000f)) << 10;
				int itemId = StuffId;
				return resultId | itemId; // + значение урона, первые 22 бита отведены под значение урона, с помощью которого можно сортировать
			}
		}
		
		public float AccuracyModifierTotal { get; protected set; }
		public float RateOfFireModifier { get { return rateOfFireModifier; } protected set { rateOfFireModifier = value; } }
		public float DpsModifierTotal { get; protected set; }
		public float DamageModifierTotal { get; protected set; }
		/// <summary>
		/// RateOfFire, DPS and Damage are written only by UpdateStats.
		/// </summary>
		public float RateOfFire { get; private set; }
		public float DPS { get; private set; }
		public float Damage { get; private set; }
		
		public StuffWeapon StuffWeapon
		{
			get
			{
				if (stuff == null)
					UpdateStats();
				return stuff;
			}
		}
		
		public BalanceRecord BalanceInfo
		{
			get
			{
				if (balanceInfo == null)
					UpdateStats();
				return balanceInfo;
			}
		}
		
		public int Upgrades
		{
			get { return upgrade; }
			set { upgrade = value; UpdateStats(); }
		}
		
		public string DisplayName { get { return StuffWeapon.DisplayName; } }
		public GameObject Prefab { get { return StuffWeapon.Prefab; } }
		public Sprite Icon { get { return StuffWeapon.Icon; } }
		public Sprite MeshIcon { get { return StuffWeapon.MeshIcon; } }
		public int UpgradePrice { get; private set; }
		public int MaximumUpgrades { get; private set; }
		
		public string DisplayText
		{ 
			get { return L.@_("dps") + ": " + DPS.ToString("0"); }
		}
		
		public Rarity Rarity { get { return StuffWeapon.Rarity; } }
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
		    base.GetObjectData(info, context);
		}

		/// <summary>
		/// Returns a new inventory item of the same rarity from InventoryItem.Generate.
		/// </summary>
		public IRewardItem Salvage()
		{
			return InventoryItem.Generate(Rarity, true);
		}
		
		public static WeaponItem Create(int stuffId)
		{
			var progress = CharacterData.Instance.LevelProgress;
			var level = CharacterData.Instance.Level;
			return Create(stuffId, progress, level);
		}
		
		public static WeaponItem Create(int stuffId, float progress, int level)
		{
			// Progress is shifted by up to ±0.2 and clamped to 0–1 (e.g. 0.9 lands between 0.7 and
			// 1) and becomes the DPS modifier; accuracy and rate of fire roll from 0 to 1, and
			// upgrades start at 0.
			var finalProgress = Mathf.Clamp01(progress + UnityEngine.Random.Range(-0.2f, 0.2f) );
			return new WeaponItem(stuffId, level, UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), finalProgress, 0);
		}
		
		public static WeaponItem Create(Rarity rarity, DamageTypeEnum type = DamageTypeEnum.Unknown)
		{
			// Candidates match the rarity and the character's current level interval, in random
			// order.
			var weapons = StuffManager.Instance.Weapons.Where(o => o.Rarity == rarity).Where(o => o.LevelInterval.Contain(CharacterData.Instance.Level)).OrderBy(o => UnityEngine.Random.value);
			// Prefers definitions without a recent owned copy.
			var differentWeapons = weapons.Where(o => !IsHaveSameStuff(o.StuffId));
			var list = new List<StuffWeapon>();
			if (type != DamageTypeEnum.Unknown)
			{
				var weapon = differentWeapons.Where(o => o.DamageType == type).FirstOrDefault();
				if (weapon == null) weapon = weapons.Where(o => o.DamageType == type).FirstOrDefault();
				if (weapon != null)
					list.Add(weapon);
			}
			else
			{
				foreach (var damageType in Helper.GetWeaponTypes())
				{
					var wpn = differentWeapons.Where(o => o.DamageType == damageType).FirstOrDefault();
					// Falls back to the full shuffled set when every candidate of this type has a
					// recent owned copy.
					if (wpn == null) wpn = weapons.Where(o => o.DamageType == damageType).FirstOrDefault();
					if (wpn != null)
						list.Add(wpn);
				}
			}
			
			// One damage type is picked at random among those found; an empty list throws.
			var stuff = list.OrderBy(o => UnityEngine.Random.value).FirstOrDefault();
			if (stuff == null)
			{
				throw new NullReferenceException(string.Format("[WeaponItem] No suitable weapon to craft. rarity: {0}, type: {1}", rarity, type));
			}
			// Rolls with the character's current level and progress.
			return WeaponItem.Create(stuff.StuffId);
		}

		static bool IsHaveSameStuff(int stuffId)
		{
			var sameStuffs = CharacterData.Instance.ArmoryInfo.Weapons.Where(o => o.StuffId == stuffId);
			// With character level 10, an owned copy at level 8 counts (10 − 8 = 2 < 3) but one at
			// level 7 does not.
			var weaponDecayed = sameStuffs.Where(o => CharacterData.Instance.Level - o.Level < 3);
			return weaponDecayed.Count() > 0;
		}
		
		public static WeaponItem Create(Rarity rarity, DamageTypeEnum type, float progress, int level)
		{
			// Unlike the other overload, this one applies no recent-copy filter and uses the given
			// level.
			var weapon = StuffManager.Instance.Weapons.Where(o => o.Rarity == rarity).Where(o => o.DamageType == type).Where(o => o.LevelInterval.Contain(level)).OrderBy(o => UnityEngine.Random.value).FirstOrDefault();
			if (weapon == null)
			{
				throw new NullReferenceException("No suitable weapon to craft");
			}
			return WeaponItem.Create(weapon.StuffId, progress, level);
		}
		
		private void UpdateStats()
		{
			// An unknown StuffId gets a placeholder definition (Common, Unknown type,
			// ExplosiveBelt slot, fixed rate 1), so the stats below still compute.
			stuff = StuffManager.Instance.Weapons.FirstOrDefault(o => o.StuffId == StuffId);
			if (stuff == null)
			{
				stuff = new StuffWeapon();
				stuff.Rarity = Rarity.Common;
				stuff.DamageType = DamageTypeEnum.Unknown;
				stuff.Slot = WeaponSlotEnum.ExplosiveBelt;
				stuff.RateOfFireInterval = new Interval(1f, 1f);
			}
			
			// The rarity value over 4 sets an accuracy floor: e.g. 2 gives 0.5, so an
			// AccuracyModifier of 0.4 yields 0.5 + 0.5 × 0.4 = 0.7.
			var rarityTresholds = (int) Rarity / 4f;
			
			AccuracyModifierTotal = rarityTresholds + (1f - rarityTresholds) * Mathf.Clamp01(AccuracyModifier);
			
			balanceInfo = StuffManager.Instance.GetBalanceInfo(Level);
			
			DpsModifierTotal = DpsModifier + Helper.GetStatBonus(Rarity, Upgrades);
			// A higher rate-of-fire roll lowers this modifier, e.g. 0.8 gives 0.2 plus the same
			// rarity and upgrade bonus that DPS gets.
			DamageModifierTotal = Mathf.Clamp01(1f - RateOfFireModifier) + Helper.GetStatBonus(Rarity, Upgrades);
			
			RateOfFire = StuffWeapon.RateOfFireInterval.GetValue(RateOfFireModifier);
			// Cooldown is the inverse of the rate, e.g. a rate of 4 gives 0.25.
			Cooldown = 1f / RateOfFire;
			DPS = BalanceInfo.DPS.GetValue(DpsModifierTotal);
			
			// A NaN FixedDamage means no fixed value, so damage per shot is DPS over rate, e.g.
			// DPS 100 at rate 4 gives 25.
			if (Single.IsNaN(StuffWeapon.FixedDamage))
			{
				Damage = DPS / RateOfFire;
			}
			else
			{
				Damage = StuffWeapon.FixedDamage;
			}
			
			// MaximumUpgrades is the number of upgrade prices for this rarity; at or beyond it,
			// ElementAtOrDefault gives a price of 0.
			MaximumUpgrades = BalanceInfo.RarityData[Rarity].UpgradePrices.Length;
			UpgradePrice = BalanceInfo.RarityData[Rarity].UpgradePrices.ElementAtOrDefault(Upgrades);
		}
		
		public override string ToString()
		{
			return string.Format("[GunItem] Key:'{0}', Slot:'{1}'", StuffWeapon.Key, StuffWeapon.Slot);
		}
	}
}
