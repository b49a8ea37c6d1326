/*
 * Rolls and builds reward items: tutorial chest contents, random chest drops scaled by the
 * player's level balance record, level-up part rewards, and items granted for shop purchases.
 * Random picks use UnityEngine.Random. The chest roll groups candidates by rarity before returning
 * one from the first non-empty group in reversed rarity order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class Balance
	{
		
		/// <summary>
		/// Index 0 maps to the common part, and higher indexes map to weapon parts shifted down by
		/// one, so index 3 gives weapon part subtype 2.
		/// </summary>
		public static IRewardItem GetTutorChestItem(int index)
		{
			InventoryItem reward = new InventoryItem();
			reward.ItemSubtype = index;
			if (index==0)
			{
				reward.ItemType = InventoryItem.InventoryItemTypeEnum.CommonPart;
			}
			else 
			{
				reward.ItemType = InventoryItem.InventoryItemTypeEnum.WeaponPart;
				reward.ItemSubtype--;	
			}
			reward.Rarity = Rarity.Common;
			reward.Amount = 1;
			return reward;
		}

		public static IRewardItem GetChestItem(bool extra)
		{
			// Column 0 of the level record holds normal-chest values and column 1 holds
			// extra-chest values, chosen by the extra flag.
			var record = StuffManager.Instance.GetBalanceInfo(CharacterData.Instance.Level);
			Dictionary<Rarity, List<IRewardItem>> dict = new Dictionary<Rarity, List<IRewardItem>>();
			foreach (var rarity in Helper.GetEnumValues<Rarity>())
			{
				dict[rarity] = new List<IRewardItem>();
				// Part chances are percentages: a value of 25 passes when Random.value*100 is
				// below 25, about one roll in four. A passing roll picks one of the two Generate
				// variants with equal odds.
				if (UnityEngine.Random.value*100<record.PartsForLevel[extra ? 1 : 0][rarity])
				{	//parts chance
					if (UnityEngine.Random.value>0.5f)
					{
						dict[rarity].Add(InventoryItem.Generate(rarity, true));
					}
					else
					{
						dict[rarity].Add(InventoryItem.Generate(rarity, false));
					}
				}

				if (rarity==Rarity.Uncommon)
				{
					int amountGold = extra ? 10 : 5;
					// The level's gold value is divided by a fixed pack size, and that share
					// becomes the chance to drop one pack; gold is filed under Uncommon only.
					float needPack = record.CurrencyForLevel[extra ? 1 : 0][CurrencyEnum.Gold] / amountGold;
					if (UnityEngine.Random.value<needPack)
					{
						dict[rarity].Add(new CurrencyItem(CurrencyEnum.Gold, amountGold));
					}
				}
			}

			// Tags are a fallback when every roll came up empty, scaled by a random factor from
			// 0.8 to 1.2 and truncated by the int cast, so a value of 100 gives 80 to 120.
			if (dict.Sum(p=>p.Value.Count)==0)
			{
				dict[Rarity.Common].Add(new CurrencyItem(
						CurrencyEnum.Tags,
						(int)(record.CurrencyForLevel[extra ? 1 : 0][CurrencyEnum.Tags] * UnityEngine.Random.Range(0.8f, 1.2f))));
			}
		

			// Walks rarities in reverse of Helper's order and returns a random entry from the
			// first non-empty list.
			foreach (var rarity in Helper.GetEnumValues<Rarity>().Reverse())
			{
				if (dict[rarity].Count>0)
				{
 					return dict[rarity].OrderBy(p=>UnityEngine.Random.value).FirstOrDefault();
				}
			}
			return null;
		}

		public static IEnumerable<InventoryItem> GetLevelItemsReward(int level)
		{
			Dictionary<Rarity, List<InventoryItem>> dict = new Dictionary<Rarity, List<InventoryItem>>();
			foreach (var rarity in Helper.GetEnumValues<Rarity>())
			{
				List<InventoryItem> items = new List<InventoryItem>();
				// Each rarity gets one required item for each value of the Generate flag.
				items.Add(InventoryItem.GenerateRequired(rarity, true));
				items.Add(InventoryItem.GenerateRequired(rarity, false));

				dict.Add(rarity, items);
			}

			InventoryItem additional;
			{

				List<InventoryItem> all = new List<InventoryItem>();
				// Picks one random uncommon and two random common items; ordering by Random.value
				// shuffles because OrderBy computes each key once.
				all.Add(dict[Rarity.Uncommon].OrderBy(o => UnityEngine.Random.value).FirstOrDefault());
				all.AddRange(dict[Rarity.Common].OrderBy(o => UnityEngine.Random.value).Take(2));

				List<InventoryItem> result = new List<InventoryItem>();

				// Entries with equal type, subtype and rarity merge into one fresh item with a
				// count, so two identical commons become one entry with Amount 2, and the
				// generated items are left untouched.
				foreach (var item in all.ToArray())
				{
					additional = result.FirstOrDefault(o => o.ItemSubtype == item.ItemSubtype && o.ItemType == item.ItemType && o.Rarity == item.Rarity);
					if (additional != null)
					{
						additional.Amount++;
					}
					else
					{
						result.Add(new InventoryItem(item.Rarity, item.ItemType, item.ItemSubtype) { Amount = 1 });
					}
				}
				return result;
			}
		}

		public static IRewardItem GetPurchasedItem(ShopItem item)
		{
			IRewardItem reward = null;
			switch (item.ItemType) 
			{
			case PurchaseType.Chest:
			{

				// For chests, Custom holds the rarity and Value picks the kind, 1 for a weapon and
				// 0 for armor; any other Value or SaleType throws.
				Rarity rarity = (Rarity)item.Custom;
				if (item.SaleType == PurchaseSaleType.RandomChest)
				{
					if (item.Value == 1)
					{
						// Random chests pass Unknown as the weapon damage type and no slot for
						// armor, leaving the choice to Create.
						reward = WeaponItem.Create (rarity, DamageTypeEnum.Unknown);
					}
					else
					if (item.Value == 0)
					{
						reward = ArmorItem.Create (rarity);
					}
					else 
					{
						throw new System.Exception("Wrong chest type = " + item.Value.ToString());
					}
				}
				else 
				if (item.SaleType == PurchaseSaleType.DefinedChest)
				{
					if (item.Value == 1)
					{
						// Defined chests read the exact damage type or armor slot from ValueType,
						// narrowed through byte to the enum.
						DamageTypeEnum wtype = (DamageTypeEnum)(byte)item.ValueType;
						reward = WeaponItem.Create (rarity, wtype);
					}
					else
					if (item.Value == 0)
					{
						ArmorSlotEnum atype = (ArmorSlotEnum)(byte)item.ValueType;
						reward = ArmorItem.Create (rarity, atype);
					}
					else 
					{
						throw new System.Exception("Wrong chest type = " + item.Value.ToString());
					}
				}
				else 
				{
					throw new System.Exception("Wrong chest SaleType = " + item.SaleType.ToString());
				}

				break;
			}
			case PurchaseType.Tags:
			{
				// Tag purchases grant Value tags with the shop item's icon.
				CurrencyItem currency = new CurrencyItem();
				currency.CurrencyType = CurrencyEnum.Tags;
				currency.Amount = item.Value;
				currency.Icon = item.Icon;
				reward = currency;
				break;
			}
			case PurchaseType.RandomPart:
			{
				break;
			}

			}

			return reward;
		}


	}
}
