using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The program's start: holds the model, the events and the state machine.
    /// </summary>
    public class Main : MonoBehaviour
    {
        public static Main Instance { get; private set; }

        public ZData Data { get; private set; }

        public EventManager Events { get; private set; }

        public StateMachine StateMachine { get; private set; }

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
        }

        private void Start()
        {
            StateMachine.SetState(HangarState.StateName);
        }

        private void Update()
        {
            StateMachine.Service();
        }
    }
}
