using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalriVex.FlatArmy
{
    public enum PanelEnum
    {
        MainScreen,
        FreeChest
    }

    /// <summary>
    /// A scene button: a click sends its name as an event. It is interactable while the model's
    /// enabled key is true (an unset key counts as true), and its blink object shows while the
    /// blink key is true.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonControl : BaseBindableBehaviour
    {
        public string buttonName = string.Empty;
        public GameObject blink;

        private Button button;

        void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => Main.Send(buttonName, this));
        }

        void Start()
        {
            BindChangeField(GetEnabledKey(buttonName), ChangeEnabled);
            BindChangeField(GetBlinkKey(buttonName), ChangeBlink);
            ChangeEnabled();
            ChangeBlink();
        }

        private void ChangeEnabled()
        {
            button.interactable = Model.GetBool(GetEnabledKey(buttonName), true);
        }

        private void ChangeBlink()
        {
            if (blink != null)
            {
                blink.SetActive(Model.GetBool(GetBlinkKey(buttonName)));
            }
        }

        public static string GetEnabledKey(string name)
        {
            return name + "_enabled";
        }

        public static string GetBlinkKey(string name)
        {
            return name + "_blink";
        }
    }

    /// <summary>
    /// The card that shows a reward over the chest.
    /// </summary>
    public class RewardCard : MonoBehaviour
    {
        public Image icon;
        public Image background;
        public Text amount;

        public void Set(Transform parent, Sprite icon, Rarity rarity, int amount, bool isItem)
        {
            transform.SetParentClear(parent);
            this.icon.sprite = icon;
            background.color = Helper.GetRarityColor(rarity);
            // An item shows its picture alone; a currency shows how much.
            this.amount.text = isItem ? string.Empty : amount.ToString();
        }
    }

    /// <summary>
    /// An inventory list entry: the item's stats, its equipped mark and its selection.
    /// </summary>
    public class EquipListButton : ListItem
    {
        public GameObject armorStats;
        public GameObject weaponStats;
        public List<Image> bg;
        public Text mainValue;
        public Image typeIcon;
        public Text level;
        public Image upgradeBg;
        public Image upgradeBar;
        public GameObject equippedMark;

        /// <summary>
        /// On the event, shows the equipped and selected marks that the two checks give.
        /// </summary>
        public void AddSelectionDelegate(string eventName, Func<bool> isEquipped, Func<bool> isSelected)
        {
            BindEvent(eventName, () =>
            {
                equippedMark.SetActive(isEquipped());
                selectionImage.SetActive(isSelected());
            });
        }

        /// <summary>
        /// A click sets the model key to the value.
        /// </summary>
        public void AddAction(string dataName, object value)
        {
            AddAction(() => Main.Instance.Data.Set(dataName, value));
        }
    }
}
