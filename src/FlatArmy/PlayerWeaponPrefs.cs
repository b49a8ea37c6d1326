/*
 * Keeps a most-recent-first list of used weapon ids. The list is loaded on first read from a
 * P31Prefs string and written back as semicolon-separated ids on each save. Loading keeps only ids
 * that match a weapon currently in the armory.
 */
using System.Collections.Generic;
using Prime31;

namespace DalriVex.FlatArmy
{
	public class PlayerWeaponPrefs
	{
		private const string weaponsUsageRecordId = "weapons_usage";
		
		private List<int> usedWeaponIds;
		
		public PlayerWeaponPrefs()
		{
			
		}
		
		public List<int> UsedWeaponIds
		{
			get
			{
				if (usedWeaponIds == null)
				{
					usedWeaponIds = new List<int>();
					Load();
				}
				return usedWeaponIds;
			}
		}
		
		public void SaveLastUsedWeapon(WeaponItem item)
		{
			// Moves the id to the front, e.g. [5, 9] after using 9 becomes [9, 5], and stores the
			// list at once.
			var id = item.UniqueId;
			if (UsedWeaponIds.Contains(id))
				UsedWeaponIds.Remove(id);
			UsedWeaponIds.Insert(0, id);
			Save();
		}
		
		private void Save()
		{
			var str = string.Empty;
			foreach (var item in UsedWeaponIds)
				str += item + ";";
			
			// Drops the trailing separator, so "5;9;" is saved as "5;9".
			if (str.Length > 0)
				str = str.Remove(str.Length - 1);
			
			P31Prefs.setString(weaponsUsageRecordId, str);
		}
		
		public void Load()
		{
			var weaponIds = new List<int>();
			foreach (var item in CharacterData.Instance.ArmoryInfo.Weapons)
				weaponIds.Add(item.UniqueId);
			
			// When the getter calls Load the field is already set, so reading UsedWeaponIds here
			// does not call Load again.
			UsedWeaponIds.Clear();
			
			var str = P31Prefs.getString(weaponsUsageRecordId, string.Empty);
			foreach(var item in str.Split(';'))
			{
				// Empty or non-numeric pieces fail TryParse and are skipped, as are ids of weapons
				// no longer owned.
				if (int.TryParse(item, out var itemId) && weaponIds.Contains(itemId))
					UsedWeaponIds.Add(itemId);
			}
		}
	}
}
