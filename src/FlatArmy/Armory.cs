/*
 * Holds the player's owned weapons and armour in two lists and tracks which item fills each slot
 * in two slot-keyed dictionaries. Add and RemoveItem change the lists, and RemoveItem also refills
 * a slot whose item was removed. EquipBestItems fills every slot with its highest-rated item.
 * RestoreEquippedItems runs that first and then overrides slots with items found by saved list
 * indexes, which the GetEquiped…Indexes methods produce. Because saving works by index, the same
 * list order must be present when restoring.
 */
using System;
using System.Collections.Generic;
using UniLinq;

namespace DalriVex.FlatArmy
{
	public class Armory
	{
		/// <summary>
		/// Keys are slots; a value may be null when no owned item fits that slot.
		/// </summary>
		private Dictionary<WeaponSlotEnum, WeaponItem> equippedWeapons;
		private Dictionary<ArmorSlotEnum, ArmorItem> equippedArmors;
		private List<WeaponItem> guns;
		private List<ArmorItem> armors;
		
		public Armory()
		{
			guns = new List<WeaponItem>();
			armors = new List<ArmorItem>();
			
			equippedWeapons = new Dictionary<WeaponSlotEnum, WeaponItem>(); 
			equippedArmors = new Dictionary<ArmorSlotEnum, ArmorItem>();
			
			WeaponPrefs = new PlayerWeaponPrefs();
		}
		
		public List<WeaponItem> Weapons { get { return guns; } }
		
		public List<ArmorItem> Armors { get { return armors; } }
		
		/// <summary>
		/// For each damage type from Helper.GetWeaponTypes, picks the owned weapon of that type
		/// with the highest DPS; types with no weapon are skipped, so the result can be shorter
		/// than the type list.
		/// </summary>
		public List<WeaponItem> TopWeapons()
		{
			var res = new List<WeaponItem>();
			foreach (var type in Helper.GetWeaponTypes())
			{
				var weapon = guns.Where(o => o.StuffWeapon.DamageType == type).OrderByDescending(g => g.DPS).FirstOrDefault();
				if (weapon != null)
					res.Add(weapon);
			}
			return res;
		}
		
		public PlayerWeaponPrefs WeaponPrefs { get; private set; }
		
		/// <summary>
		/// Both Add overloads append the item and send "rebuild_armory"; neither equips it.
		/// </summary>
		public void Add(WeaponItem item)
		{
			guns.Add(item);
			Main.Send("rebuild_armory", null);
		}
		
		public void Add(ArmorItem item)
		{
			armors.Add(item);
			Main.Send("rebuild_armory", null);
		}
		
		public void RemoveItem(IArmoryItem item)
		{
			if (item is ArmorItem)
			{
				var armor = item as ArmorItem;
				armors.Remove(armor);
				// The check runs after removal from the list, but the slot dictionary still holds
				// the removed item, so it still matches.
				if (IsEquipedItem(armor))
				{
					// The slot takes another armour of that slot, or null when none remains.
					var newEquip = armors.FirstOrDefault(o => o.StuffArmor.Slot == armor.StuffArmor.Slot);
					Main.Instance.Data.Set("current_selected_item", newEquip);
					equippedArmors[armor.StuffArmor.Slot] = newEquip;
				}
			}
			
			if (item is WeaponItem)
			{
				var weapon = item as WeaponItem;
				guns.Remove(weapon);
				if (IsEquipedItem(weapon))
				{		
					// Prefers a weapon of the same damage type, then falls back to any weapon of
					// the same slot; the slot is left null if neither exists.
					var newEquip = guns.FirstOrDefault(o => o.StuffWeapon.DamageType == weapon.StuffWeapon.DamageType);
					if (newEquip == null)
					{
						newEquip = guns.FirstOrDefault(o => o.StuffWeapon.Slot == weapon.StuffWeapon.Slot);
					}
					Main.Instance.Data.Set("current_selected_item", newEquip);
					equippedWeapons[weapon.StuffWeapon.Slot] = newEquip;
				}
			}
		}
		
		/// <summary>
		/// Replaces both lists by reference and leaves the equipped dictionaries as they were;
		/// EquipBestItems or RestoreEquippedItems rebuild them.
		/// </summary>
		public void SetItems(List<WeaponItem> g, List<ArmorItem> a)
		{
			guns = g;
			armors = a;
		}
		
		public void EquipBestItems()
		{
			foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
			{
				// Each armour slot gets the piece with the highest Armor value, or null if none
				// fits, so every slot gets a key.
				var armor = armors.Where(a => a.StuffArmor.Slot == slot).OrderByDescending(a => a.Armor).FirstOrDefault();
				equippedArmors[slot] = armor;
			}
			
			// Weapon slots come from Helper.GetActualWeaponSlots and are ranked by DPS.
			foreach (var slot in Helper.GetActualWeaponSlots())
			{
				var weapon = guns.Where(g => g.StuffWeapon.Slot == slot).OrderByDescending(g => g.DPS).FirstOrDefault();
				equippedWeapons[slot] = weapon;
			}
		}
		
		public void RestoreEquippedItems(int[] equippedWeapons, int[] equippedArmors)
		{
			// Running this first means a slot with no valid saved index keeps its best item
			// instead of staying empty.
			EquipBestItems();
			// Indexes outside the list give null through ElementAtOrDefault and are dropped.
			var loadedEquippedWeapon = equippedWeapons.Select(o => guns.ElementAtOrDefault(o)).Where(o => o != null);
			var loadedEquippedArmor = equippedArmors.Select(o => armors.ElementAtOrDefault(o)).Where(o => o != null);
			foreach (var slot in Helper.GetEnumValues<ArmorSlotEnum>())
			{
				RestoreArmor(slot, loadedEquippedArmor);
			}
			foreach (var slot in Helper.GetActualWeaponSlots())
			{
				RestoreWeapon(slot, loadedEquippedWeapon);
			}
		}
		
		private void RestoreWeapon(WeaponSlotEnum slot, IEnumerable<WeaponItem> loaded)
		{
			// Takes the first loaded item of this slot; later saved items for the same slot are
			// ignored.
			var newEquip = loaded.FirstOrDefault(o => o.StuffWeapon.Slot == slot);
			if (newEquip != null)
				equippedWeapons[slot] = newEquip;
		}
		
		private void RestoreArmor(ArmorSlotEnum slot, IEnumerable<ArmorItem> loaded)
		{
			var newEquip = loaded.FirstOrDefault(o => o.StuffArmor.Slot == slot);
			if (newEquip != null)
				equippedArmors[slot] = newEquip;
		}
		public int[] GetEquipedArmorIndexes()
		{
			// Gives one index per dictionary entry; a null slot gives -1, which ElementAtOrDefault
			// turns back into null on restore.
			return equippedArmors.Select(o => armors.IndexOf(o.Value)).ToArray();
		}
		
		public int[] GetEquipedWeaponsIndexes()
		{
			return equippedWeapons.Select(o => guns.IndexOf(o.Value)).ToArray();
		}
		
		public WeaponItem GetEquippedWeapon(WeaponSlotEnum slot)
		{
			return equippedWeapons[slot];
		}
		
		public ArmorItem GetEquippedArmor(ArmorSlotEnum slot)
		{
			return equippedArmors[slot];
		}
		
		public float GetTotalDurability()
		{
			// An empty slot holds null here and adds nothing.
			return equippedArmors.Values.Where(o => o != null).Sum(o => o.Armor);
		}
		
		public bool IsEquipedItem(WeaponItem item)
		{
			return equippedWeapons.ContainsValue(item);
		}
		
		public bool IsEquipedItem(ArmorItem item)
		{
			return equippedArmors.ContainsValue(item);
		}
		
		/// <summary>
		/// Null is ignored; otherwise the item replaces whatever held its slot, without checking
		/// that it is in the owned list.
		/// </summary>
		public void EquipWeapon(WeaponItem item)
		{
			if (item == null) return;
			equippedWeapons[item.StuffWeapon.Slot] = item;
		}
		
		public void EquipArmor(ArmorItem item)
		{
			if (item == null) return;
			equippedArmors[item.StuffArmor.Slot] = item;
		}
	}
}
