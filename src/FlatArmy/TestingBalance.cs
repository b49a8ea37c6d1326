/*
 * Simulates matches offline to measure progression balance. A bound start_autoplay event, accepted
 * only in the hangar state, toggles a coroutine. The coroutine resets the character to tutorial
 * data. Each frame it then plays gamesPerFrame fake matches, opens their chests through
 * Balance.GetChestItem, crafts with tags and salvages duplicates. It stops when the character
 * reaches levelToReach or the event fires again, then logs totals and loads scene index 2. The
 * coroutine and the per-match helpers share the counters, which are reset at each start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DalriVex.FlatArmy;
using System.Linq;

namespace DalriVex.FlatArmy
{
	class TestingBalance : BaseBindableBehaviour
	{
		public int levelToReach = 19;
		public int gamesPerFrame = 10;
		public bool doSalvage = true;
		/// <summary>
		/// Chance from 0 to 1 of one extra chest per match, compared against Random.value.
		/// </summary>
		public float openExtraChestChance;
		int games = 0;
		int chest = 0;
		int tags = 0;
		int tagsChestCount = 0;
		int goldChestCount = 0;
		int gold = 0;
		int tagsCraft = 0;
		int tagsUpgrades = 0;
		/// <summary>
		/// Sum of the local player's places, divided by games for the average.
		/// </summary>
		float place = 0;
		/// <summary>
		/// Count of part rewards per rarity, filled with zeros for every rarity at each run start.
		/// </summary>
		Dictionary<Rarity, int> parts;


		// Use this for initialization
		void Start () 
		{
			BindEvent("start_autoplay", OnStartAutoplay);
		}

		bool isPlaying = false;

		private void OnStartAutoplay ()
		{
			if (Main.Instance.StateMachine.StateName == typeof(HangarState).Name)
			{
				if (!isPlaying)
				{
					isPlaying = true;
					Main.Instance.PanelSelect(PanelEnum.MainScreen);
					StartCoroutine(Autogame());
				}
				else
				{
					// Clearing the flag lets the running coroutine finish its current batch and
					// leave its loop, and it still prints the report.
					isPlaying = false;
				}
			}
		}

		IEnumerator Autogame()
		{
			// The nickname is set aside because MakeTutorialData replaces the character data.
			string nickname = CharacterData.Instance.Nickname;
			CharacterData.MakeTutorialData();
			CharacterData.Instance.Nickname = nickname;
			CharacterData.Instance.SupportId = Options.Credentials.Uid;
			CharacterData.Instance.TutorialNeedRegistration = false;
			CharacterData.Instance.TutorialCompletePerk = true;
			CharacterData.Instance.TutorialCompleteCraft = true;
			Main.Send("update_character_model", this);

			chest = 0;
			tags = 0;
			tagsChestCount = 0;
			gold = 0;
			games = 0;
			goldChestCount = 0;
			tagsCraft = 0;
			tagsUpgrades = 0;
			place = 0;
			parts = new Dictionary<Rarity, int>();
			foreach (var rarity in Helper.GetEnumValues<Rarity>())
			{
				parts.Add(rarity, 0);
			}


			while (isPlaying)
			{
				for (int i = 0; i<gamesPerFrame; i++)
				{
					Playgame();
					games++;
					ManageItems();
					// Checking the level after each match stops mid-batch, so the rest of the
					// batch does not run past the target.
					if (CharacterData.Instance.Level>=levelToReach)
					{
						isPlaying = false;
						break;
					}
				}
				yield return null;
			}
			Debug.LogWarning("games played: " + games);
			Debug.LogWarning("total chests: " + chest);
			Debug.LogWarning("avg place: " + place / games);
			Debug.LogWarning("elo: " + CharacterData.Instance.Rating.Elo);
			// Percentages use float division, so with zero chests they print as NaN instead of
			// throwing.
			Debug.LogWarningFormat("common chests: {0} ({1}%)",  parts[Rarity.Common], (float)parts[Rarity.Common] / chest * 100);
			Debug.LogWarningFormat("uncommon chests: {0} ({1}%)",  parts[Rarity.Uncommon], (float)parts[Rarity.Uncommon] / chest * 100);
			Debug.LogWarningFormat("rare chests: {0} ({1}%)",  parts[Rarity.Rare], (float)parts[Rarity.Rare] / chest * 100);
			Debug.LogWarningFormat("gold: {0:0,0} ({1} - {2}%)",  gold, goldChestCount, (float)goldChestCount / chest * 100);
			Debug.LogWarningFormat("tags: {0:0,0} ({1} - {2}%)",  tags, tagsChestCount, (float)tagsChestCount / chest * 100);
			Debug.LogWarningFormat("tags need craft: {0}",  tagsCraft);
			Debug.LogWarningFormat("tags need upgrade 1: {0}",  tagsUpgrades);
			Debug.LogWarningFormat("tags need total: {0}",  tagsCraft + tagsUpgrades);
			SceneManager.LoadScene(2);
		}

		private void ManageItems()
		{
			bool canCraft = true;
			foreach(var rarity in Helper.GetEnumValues<Rarity>().Reverse())
			{
				// The &= operator evaluates both CraftOne calls even after a false, so weapons and
				// armor are tried for every rarity.
				canCraft &= CraftOne(rarity, true);
				canCraft &= CraftOne(rarity, false);
			}

			if (doSalvage)
			{
				SalvageItems();
			}
			if (!canCraft)
			{
				return;
			}
		}

		private void SalvageItems()
		{
			foreach (var type in Helper.GetWeaponTypes())
			{
				// Keeps the highest-level weapon of each damage type and salvages the rest back
				// into rewards; the armor loop below does the same per slot.
				var tempWeapons = CharacterData.Instance.ArmoryInfo.Weapons.Where (o => o.StuffWeapon.DamageType == type).OrderByDescending (o => o.Level).Skip(1);
				foreach (var weapon in tempWeapons)
				{
					CharacterData.Instance.ArmoryInfo.RemoveItem(weapon);
					var item = weapon.Salvage();
					CharacterData.Instance.AddRewardItem(item);
				}
			}

			foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
			{
				var tempArmors = CharacterData.Instance.ArmoryInfo.Armors.Where (o => o.StuffArmor.Slot == slot).OrderByDescending (o => o.Level).Skip(1);
				foreach (var armor in tempArmors)
				{
					CharacterData.Instance.ArmoryInfo.RemoveItem(armor);
					var item = armor.Salvage();
					CharacterData.Instance.AddRewardItem(item);
				}
			}
		}

		private bool CraftOne(Rarity rarity, bool isWeapons)
		{
			var record = StuffManager.Instance.GetBalanceInfo(CharacterData.Instance.Level);
			// Returns false only when tags are short; when CanCraftWithMoney refuses, nothing is
			// spent and the method still returns true.
			int tagsNeed = record.RarityData[rarity].CraftPrice;
			if (CharacterData.Instance.GetCurrency(CurrencyEnum.Tags) < tagsNeed)
			{
				return false;
			}
			if (CraftControl.CanCraftWithMoney(rarity, isWeapons))
			{
				CharacterData.Instance.ChangeCurrency(CurrencyEnum.Tags, -tagsNeed);
				// A weapon craft removes one of each weapon part subtype 0 to 2 plus one common
				// part; armor uses subtypes 0 to 1, all at the crafted rarity.
				int count = isWeapons? Constants.maxWeaponParts : Constants.maxArmorParts;
				for (int i = 0; i < count; i++)
				{
					var item = new InventoryItem();
					item.Rarity = rarity;
					item.ItemSubtype = i;
					item.ItemType = isWeapons ? InventoryItem.InventoryItemTypeEnum.WeaponPart : InventoryItem.InventoryItemTypeEnum.ArmorPart;
					item.Amount = -1;
					CharacterData.Instance.ChangeInventoryItemsAmount (item);
				}

				for (int i = 0; i < Constants.maxCommonParts; i++)
				{
					var item = new InventoryItem();
					item.Rarity = rarity;
					item.ItemSubtype = i;
					item.ItemType = InventoryItem.InventoryItemTypeEnum.CommonPart;
					item.Amount = -1;
					CharacterData.Instance.ChangeInventoryItemsAmount (item);
				}

				var reward = isWeapons ? (IRewardItem)WeaponItem.Create(rarity, DamageTypeEnum.Unknown) : ArmorItem.Create(rarity);
				CharacterData.Instance.AddRewardItem(reward);
				tagsCraft += tagsNeed;
				// The new item's upgrade cost is tallied to estimate the tags needed beyond
				// crafting.
				tagsUpgrades += isWeapons ? ((WeaponItem)reward).UpgradePrice : ((ArmorItem)reward).UpgradePrice;
			}
			return true;
		}

		void Playgame()
		{
			EndGameStat stat = new EndGameStat();
			// Random.Range with ints excludes the maximum, so kills range from 3 to 9 and
			// headshots from 3 to 4.
			stat.kills = UnityEngine.Random.Range(3, 10);
			stat.deaths = UnityEngine.Random.Range(3, 10);
			stat.killstreak = UnityEngine.Random.Range(3, 10);
			stat.headshots = UnityEngine.Random.Range(3, 5);
			stat.assists = UnityEngine.Random.Range(10, 20);
			stat.gameType = GameRoom.GameTypeEnum.Deathmatch;

			stat.localPlayer = new EndGamePlayerStat();
			stat.localPlayer.nickname = CharacterData.Instance.Nickname;
			stat.players = new List<EndGamePlayerStat>();
			stat.players.Add(stat.localPlayer);
			// Adds three opponents for a full room of four.
			for (int i = 0; i < Constants.maxPlayersInRoom-1; i++)
			{
				stat.players.Add(new EndGamePlayerStat());
			}
			foreach (var player in stat.players)
			{
				player.score = UnityEngine.Random.Range(5, 20);
				player.realScore = player.score;
				if (player == stat.localPlayer)
				{ 
					// Only the sorting score gets the +4 bonus, and realScore keeps the rolled
					// value, which tilts places toward the local player.
					player.score += 4;
				}
			}
			stat.players = stat.players.OrderByDescending (o => o.score).ToList();
			stat.roomElo = CharacterData.Instance.Rating.Elo;
			CharacterData.Instance.TutorialNeedRegistration = false;
			CharacterData.Instance.ApplyCombatStats(stat);
			// Reads place and keys back from localPlayer only after ApplyCombatStats has processed
			// the sorted stats.
			place += stat.localPlayer.place;
			int extraChests = (UnityEngine.Random.value<openExtraChestChance) ? 1 : 0;
			for (int i = 0; i < stat.localPlayer.keys + extraChests; i++)
			{
				chest++;
				// Chests beyond the earned keys count as extra: with 2 keys and an extra chest,
				// indexes 0 and 1 are normal and index 2 is extra.
				var reward = Balance.GetChestItem(i>=stat.localPlayer.keys);
				CharacterData.Instance.AddRewardItem(reward);
				if (reward is InventoryItem)
				{
					parts[((InventoryItem)reward).Rarity]++;
				}
				if (reward is CurrencyItem)
				{
					var cur = reward as CurrencyItem;
					if (cur.CurrencyType == CurrencyEnum.Gold)
					{
						gold += cur.Amount;
						goldChestCount ++;
					}
					if (cur.CurrencyType == CurrencyEnum.Tags)
					{
						tags += cur.Amount;
						tagsChestCount++;
					}
				}
				if (reward==null)
				{
					Debug.LogError("AHTUNG EMPTY CHEST");
				}
			}
		}
	}
}
