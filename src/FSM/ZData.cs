/*
 * Event plumbing for the model. EventManager keeps a list of handlers for each name and calls them
 * in order. ZData is a key-value store that raises the event named after a key only when that
 * key's value actually changes. A change handler may be a DZEvent, which receives a ZEventArgs
 * with the ZData as sender and the new value as Args[0], or an ActionEvent, which is called with
 * no arguments.
 */
using System;
using System.Collections.Generic;

namespace DalriVex.FSM
{
    public class ZEventArgs : EventArgs
    {
        public ZEventArgs(object sender, object[] args)
        {
            Sender = sender;
            Args = args;
        }

        public object Sender { get; private set; }

        public object[] Args { get; private set; }
    }

    /// <summary>
    /// Named handlers, each given the sender and arguments of an Invoke of its name.
    /// </summary>
    public class EventManager
    {
        private readonly Dictionary<string, List<Delegate>> events = new Dictionary<string, List<Delegate>>();

        public void AddEvent(string name, DZEvent handler)
        {
            Add(name, handler);
        }

        public void AddEvent(string name, ActionEvent handler)
        {
            Add(name, handler);
        }

        /// <summary>
        /// Handlers keep their registration order, and the same delegate may be added twice, in
        /// which case it runs twice per Invoke.
        /// </summary>
        private void Add(string name, Delegate handler)
        {
            List<Delegate> handlers;
            if (!events.TryGetValue(name, out handlers))
            {
                handlers = new List<Delegate>();
                events[name] = handlers;
            }
            handlers.Add(handler);
        }

        public void RemoveEvent(Delegate handler)
        {
            foreach (List<Delegate> handlers in events.Values)
            {
                // List.Remove drops only the first equal delegate in each list, and lists that
                // become empty stay in the dictionary.
                handlers.Remove(handler);
            }
        }

        public void Invoke(string name, object sender, params object[] args)
        {
            List<Delegate> handlers;
            if (!events.TryGetValue(name, out handlers))
            {
                return;
            }
            // Iterating over a copy lets a handler add or remove handlers during the call without
            // breaking the loop; such changes take effect on the next Invoke.
            foreach (Delegate handler in handlers.ToArray())
            {
                if (handler is DZEvent)
                {
                    ((DZEvent)handler)(new ZEventArgs(sender, args));
                }
                else
                {
                    ((ActionEvent)handler)();
                }
            }
        }
    }

    /// <summary>
    /// The model: named values whose change handlers get the new value as their one argument.
    /// </summary>
    public class ZData
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly EventManager changeEvents = new EventManager();

        public void Set(string key, object value)
        {
            object old;
            values.TryGetValue(key, out old);
            // Equals compares boxed numbers and strings by value but lists by reference. Setting a
            // list that was changed in place therefore fires nothing, so a new instance is needed.
            // Setting null on an absent key stores nothing and fires nothing.
            if (Equals(old, value))
            {
                return;
            }
            values[key] = value;
            changeEvents.Invoke(key, this, value);
        }

        public object Get(string key)
        {
            // The object cast makes this call pick the non-generic overload.
            return Get(key, (object)null);
        }

        public object Get(string key, object defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        public T Get<T>(string key, T defaultValue)
        {
            object value;
            if (!values.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            // Falls back to conversion. For example, a stored int 3 read through GetString gives
            // "3", and a stored long 5 read through GetInt gives 5. A non-numeric string read as
            // an int makes ChangeType throw.
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            return defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            return Get(key, defaultValue);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public string GetString(string key, string defaultValue = null)
        {
            return Get(key, defaultValue);
        }

        public void AddChangeFieldEvent(string key, DZEvent handler)
        {
            changeEvents.AddEvent(key, handler);
        }

        public void AddChangeFieldEvent(string key, ActionEvent handler)
        {
            changeEvents.AddEvent(key, handler);
        }

        public void RemoveChangeFieldEvent(Delegate handler)
        {
            changeEvents.RemoveEvent(handler);
        }
    }
}
