/*
 * Holds several hangar UI pieces. An Elo rank reward travels as EloRewardContent through the model
 * field EloRewardWindowData: EloRewardWindow's change handler Check takes it and clears the field,
 * IsNeedShow reports it as pending, and Open writes it into the EloRewardInfo view and consumes
 * it, while closing raises OnWindowClosed. FreeChestControl checks the free chest cooldown once a
 * second, and on a click rolls a reward, shows its card and saves it to the character. FriendInfo
 * fills one friend row from a PhotonAccountInfo.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DalriVex.FSM;

namespace DalriVex.FlatArmy
{
    public class EloRewardContent
    {
        public EloRewardContent(int tags, int gold, Sprite icon, string division)
        {
            this.Tags = tags;
            this.Gold = gold;
            this.Icon = icon;
            this.DisplayText = division;
        }

        /// <summary>
        /// Takes the ladder entry's soft reward as Tags, its hard reward as Gold, and its icon and
        /// rank name for display.
        /// </summary>
        public EloRewardContent(LadderScore ladderReference)
        {
            this.Tags = ladderReference.SoftReward;
            this.Gold = ladderReference.HardReward;
            this.Icon = ladderReference.Icon;
            this.DisplayText = ladderReference.RankName;
        }

        public EloRewardContent()
        {            
        }

        public int Tags { get; set; }
        public int Gold { get; set; }
        public Sprite Icon { get; set; }
        public string DisplayText { get; set; }
    }

    /// <summary>
    /// Scene references that EloRewardWindow finds among its children and writes the reward into.
    /// </summary>
    public class EloRewardInfo : MonoBehaviour
    {
        public Image RatingIcon;
        public Text RatingText;

        public GameObject GoldBlock;
        public Text Gold;

        public GameObject TagsBlock;
        public Text Tags;

        public GameObject Particles;
    }

    public class EloRewardWindow : BaseBindableBehaviour, IHangarWindow
    {
        public static class Events
        {
            public const string CloseEloRewardWindow = "close_elo_reward_window";
        }

        public static class Fields
        {
            public const string EloRewardWindowState = "elo_reward_window_state";
            public const string EloRewardWindowData = "elo_reward_window_data";
        }

        static EloRewardWindow instance;

        public static EloRewardWindow Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EloRewardWindow();
                }
                return instance;
            }
        }

        private EloRewardInfo info;
        private EloRewardContent content;

        private EloRewardWindow() 
        {
        }

        /// <summary>
        /// Claims the static instance, registers with the hangar window manager and binds the close
        /// event and the data field; the state field starts false, matching the closed look.
        /// </summary>
        private void Start()
        {
            instance = this;
            HangarWindowManager.Instance.Register(this);

            BindEvent(Events.CloseEloRewardWindow, OnClose);

            Main.Instance.Data.Set(Fields.EloRewardWindowState, false);

            info = GetComponentInChildren<EloRewardInfo>();
            info.Particles.SetActive(false);

            BindChangeField(Fields.EloRewardWindowData, Check);
        }

        ContinuesPath path = new ContinuesPath();

        void Update()
        {
            if (path != null)
            {
                path.Update();
            }
        }

        /// <summary>
        /// Both blocks are hidden first and shown again only for positive amounts, so nothing from
        /// an earlier reward remains; for example Gold 0 and Tags 50 shows only the tags block. The
        /// state field set true here is set false again by OnClose.
        /// </summary>
        private void OnShow(EloRewardContent content)
        {
            info.GoldBlock.SetActive(false);
            info.TagsBlock.SetActive(false);
            info.Particles.SetActive(true);

            if (content.Gold > 0)
            {
                info.GoldBlock.SetActive(true);
                info.Gold.text = content.Gold.ToString();
            }
            if (content.Tags > 0)
            {
                info.TagsBlock.SetActive(true);
                info.Tags.text = content.Tags.ToString();
            }
            info.RatingIcon.sprite = content.Icon;
            info.RatingText.text = content.DisplayText;
            Main.Instance.Data.Set(Fields.EloRewardWindowState, true);
        }
        

        /// <summary>
        /// Runs on the close event bound in Start; handlers added through OnWindowClosed receive
        /// this window.
        /// </summary>
        private void OnClose()
        {
            info.Particles.SetActive(false);
            Main.Instance.Data.Set(Fields.EloRewardWindowState, false);

            if (onWindowClosed != null)
            {
                onWindowClosed(this);
            }
        }

        private event System.Action<IHangarWindow> onWindowClosed;
        public event System.Action<IHangarWindow> OnWindowClosed
        {
            add { onWindowClosed += value; }
            remove { onWindowClosed -= value; }
        }

        private Statuses SetAlpha(ContinuesPath p, Image icon, float duration, bool invert)
        {
            var t = Mathf.Clamp01(p.DeltaF / duration);
            var color = icon.color;
            color.a = invert ? 1.0f - t : t;
            icon.color = color;
            if (t < 1.0f)
            {
                return Statuses.Wait;
            }
            return Statuses.Next;
        }

        public bool IsNeedShow
        {
            get
            {
                return content != null;
            }
        }
        /// <summary>
        /// Bound to changes of EloRewardWindowData. Only the first pending content is kept:
        /// anything posted while one is waiting is never read and is lost when the field is
        /// cleared. Clearing the field lets the same object be posted again later.
        /// </summary>
        public void Check()
        {
            if (content == null)
            {
                content = Model.Get(Fields.EloRewardWindowData) as EloRewardContent;
            }
            Model.Set(Fields.EloRewardWindowData, null);
        }

        /// <summary>
        /// Call only while IsNeedShow is true, since OnShow reads content's members. Clearing
        /// content afterwards lets Check accept the next reward.
        /// </summary>
        public void Open()
        {
            OnShow(content);
            content = null;
        }

        public int Index
        {
            get
            {
                return 2;
            }
        }
    }

    /// <summary>
    /// Chest state moves from closed to opened (reward rolled, card on its way) to canClose (card
    /// shown); ClickButton resets it for the next visit.
    /// </summary>
    public class FreeChestControl : BaseBindableBehaviour
    {
        public UnityEngine.UI.Button chest;

        public GameObject itemCardPrefab;
        public GameObject currencyCardPrefab;

        public GameObject particles;

        private bool opened;
        private bool canClose;

        private GameObject currentRewardObj;

        void Awake()
        {
            chest.onClick.AddListener(ChestClick);
            particles.SetActive(false);
        }

        void Start()
        {
            CheckChest();

            // Tick repeats CheckChest every second for the life of the component, keeping the
            // button and the countdown text current.
            StartCoroutine(Tick());

            BindEvent("free_chest_button", ClickButton);

            BindEvent("free_chest_bg_button", ClickBgButton);            
        }

        /// <summary>
        /// Background clicks leave the panel only once the card has finished showing; resetting
        /// canClose makes repeat clicks do nothing.
        /// </summary>
        private void ClickBgButton()
        {
            if (canClose)
            {
                canClose = false;
                Model.Set("panel", PanelEnum.MainScreen);
            }
        }

        /// <summary>
        /// Opens the chest panel with the chest animated back to closed and any earlier reward card
        /// destroyed, so each visit starts fresh.
        /// </summary>
        private void ClickButton()
        {
            chest.GetComponent<Animator>().ResetTrigger("open");
            chest.GetComponent<Animator>().SetTrigger("close");
            Model.Set("panel", PanelEnum.FreeChest);
            
            opened = false;
            canClose = false;
            if (currentRewardObj != null)
            {
                Destroy(currentRewardObj);
            }
        }

        /// <summary>
        /// A click after the card is shown leaves the panel; further clicks while the card is still
        /// on its way are stopped by the opened flag.
        /// </summary>
        void ChestClick()
        {
            if (canClose)
            {
                Model.Set("panel", PanelEnum.MainScreen);
                return;
            }

            if (opened)
            {
                return;
            }

            opened = true;
            // Stamping the current time restarts the cooldown that CheckChest counts down.
            CharacterData.Instance.WheelLastDate = DateTime.Now;

            // The reminder is set ten minutes past the cooldown; for example a 4-hour interval
            // gives 4 h 10 min.
            TimeSpan coolDown = ServerSettings.FreeChestInterval.Add(new TimeSpan(0, 10, 0));
            DalriVex.Center.SGNotification.UpdateNotification("free_chest_notify_id", L._("free_chest_description"), coolDown);

            chest.GetComponent<Animator>().ResetTrigger("close");
            chest.GetComponent<Animator>().SetTrigger("open");

            // Defaults fit an item card at Common rarity. Currency uses the currency card, with
            // gold shown as Uncommon, and inventory items carry their own rarity.
            GameObject prefab = itemCardPrefab;
            Rarity rarity = Rarity.Common;
            int amount = 0;

            IRewardItem item = Balance.GetChestItem(true);

            if (item is CurrencyItem)
            {
                prefab = currencyCardPrefab;
                amount = (item as CurrencyItem).Amount;
                if ((item as CurrencyItem).CurrencyType == CurrencyEnum.Gold)
                {
                    rarity = Rarity.Uncommon;
                }
            }

            if (item is InventoryItem)
            {
                rarity = (item as InventoryItem).Rarity;
            }
            
            EffectManager.PlayUISoundByName("openchest", 1);

			StartCoroutine(ShowCard(prefab, item.Icon, amount, rarity, item));
            
            // Saves the new WheelLastDate at once; ShowCard saves again after the reward itself is
            // added.
            CharacterData.Manager.NeedSave(false);
        }

        /// <summary>
        /// Particles play for 0.4 s before the card appears, the reward is granted as the card is
        /// built, and closing is allowed 0.6 s later, about a second after the click. The last
        /// argument to Set is true for every reward that is not currency.
        /// </summary>
        IEnumerator ShowCard(GameObject prefab, Sprite icon, int amount, Rarity rarity, IRewardItem reward)
        {
            particles.SetActive(true);
            yield return new WaitForSeconds(0.4f);

            currentRewardObj = Instantiate(prefab);
            currentRewardObj.GetComponent<RewardCard>().Set(chest.transform, icon, rarity, amount, !(reward is CurrencyItem));

			CharacterData.Instance.AddRewardItem(reward);
			CharacterData.Manager.NeedSave(false);

			yield return new WaitForSeconds(0.6f);
            canClose = true;
            particles.SetActive(false);
        }

        /// <summary>
        /// Example: a 4-hour interval with the last opening 1 h 30 min ago gives 02:30:00 and a
        /// disabled button; at zero or below, the button is enabled and blinks. Hours is the 0–23
        /// part, so whole days are not shown. During the tutorial the button is off and the timer
        /// blank.
        /// </summary>
        void CheckChest()
        {
            if (Model.GetBool("tutorial_in_progress"))
            {
                Model.Set(ButtonControl.GetEnabledKey("free_chest_button"), false);
                Model.Set("free_chest_timer", string.Empty);
                return;
            }

            TimeSpan time = (CharacterData.Instance.WheelLastDate + ServerSettings.FreeChestInterval) - DateTime.Now;

            if (time.TotalSeconds > 0)
            {
                Model.Set(ButtonControl.GetBlinkKey("free_chest_button"), false);
                Model.Set(ButtonControl.GetEnabledKey("free_chest_button"), false);
                Model.Set("free_chest_timer", string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds));
            }
            else
            {
                Model.Set(ButtonControl.GetBlinkKey("free_chest_button"), true);
                Model.Set(ButtonControl.GetEnabledKey("free_chest_button"), true);
                Model.Set("free_chest_timer", string.Empty);
            }
        }

        IEnumerator Tick()
        {
            while (true)
            {
                CheckChest();
                yield return new WaitForSeconds(1);
            }
            
        }

    }

    public class FriendInfo : MonoBehaviour
    {
        public Text EloText;
        public Image IconImage;
        public Text NicknameText;
        public Text FbNameText;
        public Text StatusText;
        public Image BgImage;

        [SerializeField]
        private Button Btn;
        [SerializeField]
        private Text BtnText;

        void Awake()
        {
            Btn.gameObject.SetActive(false);
        }

        /// <summary>
        /// The action button is hidden on every call, so it shows only when SetupButton is called
        /// after this. Any status not listed, offline included, shows the gray offline text.
        /// </summary>
        public void Setup(PhotonAccountInfo item)
        {
            Btn.gameObject.SetActive(false);

            IconImage.sprite = item.Rating.Icon;
            EloText.text = item.Rating.EloFormated;
            NicknameText.text = string.Format("[{0}] {1}", item.Level, item.Nickname);
            FbNameText.text = item.FacebookName;

            switch (item.Status)
            {
                case ChatUserStatusEnum.Online:
                    StatusText.color = Color.white;
                    StatusText.text = L._("player_inlobby");
                    break;
                case ChatUserStatusEnum.InSquad:
                    StatusText.color = Color.yellow;
                    StatusText.text = L._("player_insquad");
                    break;
                case ChatUserStatusEnum.InGame:
                    StatusText.color = Color.red;
                    StatusText.text = L._("player_ingame");
                    break;
                default:
                    StatusText.color = Color.gray;
                    StatusText.text = L._("player_offline");
                    break;
            }
        }

        /// <summary>
        /// Earlier listeners are removed first, so only the latest action runs on a click.
        /// </summary>
        public void SetupButton(string text, UnityEngine.Events.UnityAction action)
        {
            Btn.gameObject.SetActive(true);
            BtnText.text = text;
            Btn.onClick.RemoveAllListeners();
            Btn.onClick.AddListener(action);
        }
    }
}
