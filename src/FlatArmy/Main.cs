using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The program's start: holds the model, the events and the state machine, and boots the
    /// game: server settings, locales, the stuff config and the character (its push id sent on),
    /// then the hangar with the chat, the online client and the ladder.
    /// </summary>
    public class Main : MonoBehaviour
    {
        public static Main Instance { get; private set; }

        public ZData Data { get; private set; }

        public EventManager Events { get; private set; }

        public StateMachine StateMachine { get; private set; }

        public OnlineClientManager Online { get; private set; }

        public ChatManager Chat { get; private set; }

        public Client PhotonClient
        {
            get { return Online.PhotonClient; }
        }

        /// <summary>
        /// Offline mode is chosen by the match flow, which is not in this code.
        /// </summary>
        public bool IsOfflineMode { get; set; }

        public void PanelSelect(PanelEnum panel)
        {
            Data.Set("panel", panel);
        }

        public static void Send(string name, object sender, params object[] args)
        {
            Instance.Events.Invoke(name, sender, args);
            Instance.StateMachine.Event(name, args);
        }

        private void Awake()
        {
            Instance = this;
            Data = new ZData();
            Events = new EventManager();
            StateMachine = new StateMachine(Data);
            StateMachine.Add(new HangarState());
            StateMachine.Add(new CombatState());

            L.Init();
            Options.LoadSettings();
            AnalogInput.Init();
            EffectPool.Init();
            BulletPool.Init();
            CustomTypes.Register();

            gameObject.AddComponent<Center.SGCenter>();
            gameObject.AddComponent<Center.SGNotification>();
            gameObject.AddComponent<Center.SGStoreGameServices>();
            gameObject.AddComponent<Center.SGIAP>();
            gameObject.AddComponent<MessageBox>();
            gameObject.AddComponent<HangarWindowManager>();
            Online = gameObject.AddComponent<OnlineClientManager>();
            Chat = gameObject.AddComponent<ChatManager>();
            gameObject.AddComponent<WebClient>();
        }

        private void Start()
        {
            WebClient.GetServerSettings(settings => Step(settings, () =>
                WebClient.GetLocalizations(locales => Step(locales, () =>
                {
                    L.Load(Options.Language.ToString(), locales);
                    WebClient.RequestStuff(stuff => Step(stuff, () =>
                    {
                        StuffManager.Init(stuff);
                        LoadCharacter();
                    }));
                }))));
        }

        /// <summary>
        /// Goes on with the boot when the reply came; otherwise the player sees why it stopped.
        /// </summary>
        private void Step(System.Xml.XmlNode reply, System.Action next)
        {
            if (reply == null)
            {
                Send("messagebox_show", this, MessageContent.GetWindow("fatal", L._("connection_problem"), "ok"));
                return;
            }
            next();
        }

        /// <summary>
        /// The character saved under the stored credentials, else the one saved for this device,
        /// else a new player, saved at once.
        /// </summary>
        private void LoadCharacter()
        {
            WebClient.LoadSavedData(Options.Credentials, saved =>
            {
                if (saved != null)
                {
                    CharacterDataManager.Load(saved);
                    EnterHangar();
                    return;
                }
                WebClient.LoadDeviceData(device =>
                {
                    if (device != null)
                    {
                        CharacterDataManager.Load(device);
                    }
                    else
                    {
                        CharacterData.MakeTutorialData();
                        CharacterData.Manager.NeedSave(true);
                    }
                    EnterHangar();
                });
            });
        }

        private void EnterHangar()
        {
            Debug.Log("[Main] Character " + CharacterData.Instance.Nickname + " loaded");
            Chat.Connect();
            Center.SGNotification.IdsAvailable(WebClient.AttachPushId);
            StateMachine.SetState(HangarState.StateName);
            Online.ReInitClient();
            WebClient.RequestLadder();
        }

        private void Update()
        {
            StateMachine.Service();
        }
    }
}
