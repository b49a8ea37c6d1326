/*
 * A state machine keyed by name. States register under their class name, and SetState exits the
 * current state and enters the named one. A name returned from Enter or Event starts the next
 * transition at once, so a chain of transitions nests inside one call. Service runs the current
 * state's per-frame work, and every state reads the shared ZData through its Parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FSM
{
    /// <summary>
    /// Holds states by name and runs the current one. A state name returned by Enter or Event is
    /// the state to go to next; null stays.
    /// </summary>
    public class StateMachine
    {
        private readonly Dictionary<string, IState> states = new Dictionary<string, IState>();
        private IState current;

        public StateMachine(ZData data)
        {
            Data = data;
        }

        public ZData Data { get; private set; }

        public string StateName { get; private set; }

        public void Add(IState state)
        {
            state.Parent = this;
            // The key is the runtime class name, so SetState must be given that name. Adding a
            // second state of the same class replaces the first.
            states[state.GetType().Name] = state;
        }

        public void SetState(string name, params object[] args)
        {
            string previous = StateName;
            if (current != null)
            {
                current.Exit(name, args);
            }
            // An unregistered name makes the dictionary throw here, after the old state has
            // already run Exit.
            current = states[name];
            StateName = name;
            Debug.Log("[StateMachine] Entered " + name);
            ChangeTo(current.Enter(previous, args));
        }

        public void Event(string name, params object[] args)
        {
            if (current != null)
            {
                ChangeTo(current.Event(name, args));
            }
        }

        public void Service()
        {
            if (current != null)
            {
                current.Service();
            }
        }

        private void ChangeTo(string next)
        {
            // StateName already holds the new state when Enter's result arrives, so a state that
            // returns its own name stays put and is not entered again.
            if (next != null && next != StateName)
            {
                SetState(next);
            }
        }
    }

    public class State : IState
    {
        public StateMachine Parent { get; set; }

        public ZData Data
        {
            get { return Parent.Data; }
        }

        public virtual string Enter(string prevState, params object[] args)
        {
            return null;
        }

        public virtual string Event(string name, params object[] args)
        {
            return null;
        }

        public virtual string Exit(string nextState, params object[] args)
        {
            return null;
        }

        public virtual void Service()
        {
        }
    }
}
