namespace DalriVex {
    public enum Statuses
    {
        Next,
        NextImmediately,
        Error,
        Wait,
    }

    public delegate Statuses DContinueAction();
    /// <summary>
    /// Like DContinueAction, but the callback is given a ContinuesPath.
    /// </summary>
    public delegate Statuses DContinueActionWithPath(ContinuesPath path);
    public delegate void DContinueVoidAction();
    
    public delegate void DContinuesPathEvent(ContinuesPath path);
}
namespace DalriVex {
    /// <summary>
    /// A chain of steps run by Update: Next moves on at the next Update, NextImmediately runs the
    /// next step in the same Update, Wait stays, Error stops the chain.
    /// </summary>
    public class ContinuesPath
    {
        private readonly System.Collections.Generic.List<DContinueActionWithPath> steps = new System.Collections.Generic.List<DContinueActionWithPath>();
        private int current;
        private bool stepStarted;
        private bool stopped;
        private float stepStart;

        /// <summary>
        /// Seconds since the current step first ran.
        /// </summary>
        public float DeltaF
        {
            get { return UnityEngine.Time.time - stepStart; }
        }

        public void Add(DContinueActionWithPath step)
        {
            steps.Add(step);
        }

        public void Update()
        {
            while (!stopped && current < steps.Count)
            {
                if (!stepStarted)
                {
                    stepStarted = true;
                    stepStart = UnityEngine.Time.time;
                }
                Statuses status = steps[current](this);
                if (status == Statuses.Wait)
                {
                    return;
                }
                if (status == Statuses.Error)
                {
                    stopped = true;
                    return;
                }
                current++;
                stepStarted = false;
                if (status == Statuses.Next)
                {
                    return;
                }
            }
        }
    }
}
