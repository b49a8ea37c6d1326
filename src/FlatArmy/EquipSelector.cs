/*
 * Builds and maintains a filtered list of the character's weapons and armor as cloned buttons, one
 * per item, kept in two dictionaries keyed by the item. OnRebuildArmory brings the dictionaries in
 * line with the armory by removing, adding, refreshing and sorting buttons, and it rewires the
 * filter toggles. Turning a toggle on shows only the buttons of its damage type or armor slot and
 * hides the other list. Selecting an item sets current_selected_item, whose change handler equips
 * the item and switches the filter to its type. Two model lists of types decide which filters glow
 * and whether the armory blinks, and viewing a type removes it from its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
    public class EquipSelector : BaseBindableBehaviour
    {
        public static class Fields
        {
            /// <summary>
            /// Model keys for the lists of damage types and armor slots whose filters glow; every
            /// read supplies an empty list as the default.
            /// </summary>
            public const string NewWeaponsList = "check_blink_new_weapons_state";
            public const string NewArmorList = "check_blink_new_armors_state";
        }

        [Serializable]
        public class ToggleSlot
        {
            public ArmorSlotEnum Key;
            public Toggle Toggle;
            public GameObject GlowImage;
        }

        [Serializable]
        public class ToggleMech
        {
            public DamageTypeEnum Key;
            public Toggle Toggle;
            public GameObject GlowImage;
        }

        /// <summary>
        /// Items are matched to these toggles by Key, and an item whose type has no entry here
        /// never has its button shown, because only toggles drive visibility.
        /// </summary>
        public List<ToggleSlot> armorFilters;
        public List<ToggleMech> weaponFilters;

        public EquipListButton prefab;

		/// <summary>
		/// Buttons keyed by item instance; the rebuild methods keep the keys equal to the armory's
		/// current items.
		/// </summary>
		private Dictionary<WeaponItem, EquipListButton> weaponButtons = new Dictionary<WeaponItem, EquipListButton>();
		private Dictionary<ArmorItem, EquipListButton> armorButtons = new Dictionary<ArmorItem, EquipListButton>();

		private void Start()
		{
            // The template stays hidden, so only clones appear in the list.
            prefab.gameObject.SetActive(false);

            BindEvent("rebuild_armory", OnRebuildArmory);
			BindChangeField("equip_item_info_state", OnChangeInfoState);
			BindChangeField("current_selected_item", OnNewItemEquip);

		    BindChangeField(Fields.NewWeaponsList, CheckBlinkButtons);
            BindChangeField(Fields.NewArmorList, CheckBlinkButtons);
            
			// Buttons and toggle listeners must exist before the filter below is turned on,
			// because turning it on runs the listener that shows that type's buttons.
			OnRebuildArmory();

			var equipped = CharacterData.Instance.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary);
			// Turns on the filter for the equipped primary weapon's damage type; if that filter
			// was already on, no change event fires and the visibility set during the rebuild
			// stays.
			weaponFilters.Find(t => t.Key == equipped.StuffWeapon.DamageType).Toggle.isOn = true;
			// Marks the equipped weapon as current; if the binding above fires, OnNewItemEquip
			// finds the weapon already equipped, so no save is requested.
			Model.Set("current_selected_item", equipped);

		    // Sets the glows and the blink flag from the initial lists, since no change to them
		    // has fired yet.
		    CheckBlinkButtons();

            Main.Send("update_character_model", this);
		}

        /// <summary>
        /// Equips the newly selected item, saving the character when the equipment changed,
        /// switches the filter to its type and clears that type's glow, so the selected item's
        /// button is visible, then refreshes the marks and the character model.
        /// </summary>
        private void OnNewItemEquip()
        {
            var item = Main.Instance.Data.Get("current_selected_item") as IArmoryItem;
            var armory = CharacterData.Instance.ArmoryInfo;
            var changed = false;

            if (item is WeaponItem)
            {
                var weapon = item as WeaponItem;
                // Read before equipping so the check reflects the state before the change;
                // reselecting the equipped weapon gives false and skips the save.
                changed = !armory.IsEquipedItem(weapon);
                armory.EquipWeapon(weapon);

                RemoveGlow(weapon.StuffWeapon.DamageType);

                var toggle = weaponFilters.FirstOrDefault(o => o.Key == weapon.StuffWeapon.DamageType);
                // Turning the filter on runs its listener, which shows this damage type's buttons
                // and hides every armor button.
                if (toggle != null)
                    toggle.Toggle.isOn = true;
            }

            if (item is ArmorItem)
            {
                var armor = item as ArmorItem;
                changed = !armory.IsEquipedItem(armor);
                armory.EquipArmor(armor);

                RemoveGlow(armor.StuffArmor.Slot);

                var toggle = armorFilters.FirstOrDefault(o => o.Key == armor.StuffArmor.Slot);
                if (toggle != null)
                    toggle.Toggle.isOn = true;
            }

            Main.Send("update_character_model", this);
            if (changed)
                CharacterData.Manager.NeedSave(false);
        }

		private void OnChangeInfoState()
		{
			var isShow = Main.Instance.Data.GetBool("equip_item_info_state");

			// Maps the bool to a sprite index: shown gives 1, hidden gives 0.
			Main.Instance.Data.Set("equip_item_sprite", isShow ? 1 : 0);
		}

		private void AddArmoryItem(WeaponItem item)
		{
			var button = prefab.Clone(item.StuffWeapon.Key) as EquipListButton;

			button.armorStats.gameObject.SetActive(false);
			button.weaponStats.gameObject.SetActive(true);

            // The button gets two checks, whether the item is equipped and whether it is the
            // current selection, tied to the update_character_model key that Start and
            // OnNewItemEquip send.
            button.AddSelectionDelegate("update_character_model",
		        () => CharacterData.Instance.ArmoryInfo.IsEquipedItem(item),
		        () => item == Model.Get("current_selected_item"));
            
			button.AddAction("current_selected_item", item);

			// New buttons start hidden until a filter shows them. Add throws on an item already
			// present, and the rebuild avoids that by adding only missing items.
			button.gameObject.SetActive(false);
			weaponButtons.Add(item, button);
		}

		private void AddArmoryItem(ArmorItem item)
		{
			var button = prefab.Clone(item.StuffArmor.Key) as EquipListButton;

			button.armorStats.gameObject.SetActive(true);
			button.weaponStats.gameObject.SetActive(false);

            button.AddSelectionDelegate("update_character_model",
		        () => CharacterData.Instance.ArmoryInfo.IsEquipedItem(item),
		        () => item == Model.Get("current_selected_item"));
            
		    button.AddAction("current_selected_item", item);

			button.gameObject.SetActive(false);
			armorButtons.Add(item, button);
		}

		private void UpdateItem(WeaponItem item)
		{
			var b = weaponButtons[item];

			// Tints by rarity and shows DPS rounded to a whole number, so 12.6 shows as 13.
			b.bg.ForEach(o => o.color = Helper.GetRarityColor(item.StuffWeapon.Rarity, 1f)); 
			b.mainValue.text = item.DPS.ToString("0");
			b.typeIcon.sprite = item.MeshIcon;

			UpdateItemHelper(item, weaponButtons[item]);
		}

		private void UpdateItem(ArmorItem item)
		{
			var b = armorButtons[item];

			b.bg.ForEach(o => o.color = Helper.GetRarityColor(item.StuffArmor.Rarity, 1f)); 
			b.mainValue.text = item.Armor.ToString("0");
			b.typeIcon.sprite = item.SlotIcon;

			UpdateItemHelper(item, armorButtons[item]);
		}

		private void UpdateItemHelper(IArmoryItem item, EquipListButton button)
		{
			button.Icon.sprite = item.Icon;
			button.level.text = item.Level.ToString();
			// The bars are scaled to five upgrade steps: MaximumUpgrades 3 and Upgrades 2 give
			// fills of 0.6 and 0.4.
			button.upgradeBg.fillAmount = (float)item.MaximumUpgrades / 5;
			button.upgradeBar.fillAmount = (float)item.Upgrades / 5;

			// The rebuild calls this in descending order, and moving each button to the end sorts
			// the list; armor values 30, 20 and 10 end up in that order.
			button.transform.SetAsLastSibling();
		}

		private void RebuildArmors()
		{
			// Remove
			armorButtons.Where(o => !CharacterData.Instance.ArmoryInfo.Armors.Contains(o.Key))
				.ToList()
				.ForEach(o =>
				{
					// ToList copies the stale entries first, because removing from a dictionary
					// while enumerating it throws.
					armorButtons.Remove(o.Key);
					Destroy(o.Value.gameObject);
				});

			// Add
			var toAdd = CharacterData.Instance.ArmoryInfo.Armors.Where(o => !armorButtons.ContainsKey(o));
			// The query is lazy and checks the dictionary as buttons are added, so an item listed
			// twice in Armors gets only one button.
			foreach (var a in toAdd)
			{
				AddArmoryItem(a);
			}

			// Refreshes only items still in the armory, highest Armor first, which yields that
			// sort order.
			foreach (var ac in armorButtons.Where(o => CharacterData.Instance.ArmoryInfo.Armors.Contains(o.Key)).OrderByDescending(o => o.Key.Armor))
			{
				UpdateItem(ac.Key);
			}

			foreach (var toggle in armorFilters)
			{
				var slot = toggle.Key;

				// Clearing first keeps repeated rebuilds from stacking listeners on the same
				// toggle.
				toggle.Toggle.onValueChanged.RemoveAllListeners();
				toggle.Toggle.onValueChanged.AddListener((o) =>
				{
					UpdateArmorsForSlot(o, slot);
					RemoveGlow(slot);
				});
				// Applies the toggle's current state now, so buttons added in this rebuild appear
				// if their filter is already on.
				UpdateArmorsForSlot(toggle.Toggle.isOn, slot);

				// A slot with zero armor items gets a toggle that can't be picked.
				toggle.Toggle.interactable = CharacterData.Instance.ArmoryInfo.Armors.Count(o => o.StuffArmor.Slot == slot) > 0;
			}
		}

		private void RebuildWeapons()
		{
			// Remove
			weaponButtons.Where(o => !CharacterData.Instance.ArmoryInfo.Weapons.Contains(o.Key))
				.ToList()
				.ForEach(o =>
				{
					weaponButtons.Remove(o.Key);
					Destroy(o.Value.gameObject);
				});

			// Add
			var toAdd = CharacterData.Instance.ArmoryInfo.Weapons.Where(o => !weaponButtons.ContainsKey(o));
			// As with armor, the lazy check gives an item listed twice only one button.
			foreach (var a in toAdd)
			{
				AddArmoryItem(a);
			}

			// Highest DPS first, so the sibling order ends up sorted by DPS.
			foreach (var ac in weaponButtons.Where(o => CharacterData.Instance.ArmoryInfo.Weapons.Contains(o.Key)).OrderByDescending(o => o.Key.DPS))
			{
				UpdateItem(ac.Key);
			}

			foreach (var toggle in weaponFilters)
			{
				var slot = toggle.Key;
				// Cleared for the same reason as the armor toggles.
				toggle.Toggle.onValueChanged.RemoveAllListeners();
				toggle.Toggle.onValueChanged.AddListener((o) =>
				{
					UpdateWeaponsForSlot(o, slot);
					RemoveGlow(slot);
				});
				UpdateWeaponsForSlot(toggle.Toggle.isOn, slot);

				toggle.Toggle.interactable = CharacterData.Instance.ArmoryInfo.Weapons.Count(o => o.StuffWeapon.DamageType == slot) > 0;
			}
		}

		public void OnRebuildArmory()
		{
			// Armor runs first, then weapons; an active weapon filter hides all armor buttons, so
			// when one filter of each kind is on, the weapon filter's visibility wins.
			RebuildArmors();
			RebuildWeapons();
		}

		private void RemoveGlow(DamageTypeEnum slot)
		{
			var list = Model.Get<List<DamageTypeEnum>>(Fields.NewWeaponsList, new List<DamageTypeEnum>());
		    // Removing an absent slot changes nothing; the glows and the blink flag are then
		    // refreshed straight from the lists.
		    list.Remove(slot);

		    CheckBlinkButtons();
		}

        private void RemoveGlow(ArmorSlotEnum slot)
        {
            var list = Model.Get<List<ArmorSlotEnum>>(Fields.NewArmorList, new List<ArmorSlotEnum>());
            list.Remove(slot);

            CheckBlinkButtons();
        }


		private void UpdateArmorsForSlot(bool state, ArmorSlotEnum slot)
		{
			// Only the toggle turning on acts, and the one turning off leaves visibility to it. It
			// shows this slot's buttons and hides every weapon button.
			if (state)
			{
				armorButtons.ToList().ForEach(o =>
				{
					o.Value.gameObject.SetActive(o.Key.StuffArmor.Slot == slot);
				});

                weaponButtons.ToList().ForEach(o =>
                {
                    o.Value.gameObject.SetActive(false);
                });
			}
		}

		private void UpdateWeaponsForSlot(bool state, DamageTypeEnum slot)
		{
			// Mirror of the armor case: shows this damage type's buttons and hides every armor
			// button.
			if (state)
			{
				weaponButtons.ToList().ForEach(o =>
				{
					o.Value.gameObject.SetActive(o.Key.StuffWeapon.DamageType == slot);
				});

                armorButtons.ToList().ForEach(o =>
                {
                    o.Value.gameObject.SetActive(false);
                });
			}
		}

	    private void CheckBlinkButtons()
	    {
            var weapons = Model.Get<List<DamageTypeEnum>>(Fields.NewWeaponsList, new List<DamageTypeEnum>());
            var armors = Model.Get<List<ArmorSlotEnum>>(Fields.NewArmorList, new List<ArmorSlotEnum>());

	        // The armory blinks while either list has an entry, so one weapon damage type and no
	        // armor slots still blinks.
	        Main.Instance.Data.Set(ButtonControl.GetBlinkKey("armory"), weapons.Count > 0 || armors.Count > 0);

            // Each filter glows exactly when its key is in the matching list.
            weaponFilters.ForEach(o => o.GlowImage.SetActive(weapons.Contains(o.Key)));
            armorFilters.ForEach(o => o.GlowImage.SetActive(armors.Contains(o.Key)));
	    }
	}
}
