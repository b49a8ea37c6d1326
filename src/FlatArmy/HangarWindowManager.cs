using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A hangar popup that waits its turn in the window queue.
    /// </summary>
    public interface IHangarWindow
    {
        bool IsNeedShow { get; }
        int Index { get; }
        void Open();
        event System.Action<IHangarWindow> OnWindowClosed;
    }

    /// <summary>
    /// The hangar's popup queue: while the hangar state is on, it opens the registered window
    /// with the lowest Index that needs showing, one at a time, and the next once it closes.
    /// </summary>
    public class HangarWindowManager : MonoBehaviour
    {
        public static HangarWindowManager Instance { get; private set; }

        private readonly List<IHangarWindow> windows = new List<IHangarWindow>();
        private IHangarWindow opened;

        private void Awake()
        {
            Instance = this;
        }

        public void Register(IHangarWindow window)
        {
            windows.Add(window);
            window.OnWindowClosed += OnClosed;
        }

        private void OnClosed(IHangarWindow window)
        {
            if (opened == window)
            {
                opened = null;
            }
        }

        private void Update()
        {
            if (opened != null || Main.Instance.StateMachine.StateName != HangarState.StateName)
            {
                return;
            }
            opened = windows.Where(o => o.IsNeedShow).OrderBy(o => o.Index).FirstOrDefault();
            if (opened != null)
            {
                opened.Open();
            }
        }
    }
}
