/*
 * A MonoBehaviour base class that subscribes handlers to Main's event manager and to the model's
 * field changes. It records every handler it adds and unsubscribes them all when it is destroyed,
 * so a destroyed behaviour leaves no callbacks registered.
 */
using System;
using System.Collections.Generic;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A behaviour bound to the model's fields and Main's events; its bindings go with it.
    /// </summary>
    public class BaseBindableBehaviour : MonoBehaviour
    {
        private readonly List<Delegate> boundEvents = new List<Delegate>();
        private readonly List<Delegate> boundFields = new List<Delegate>();

        protected ZData Model
        {
            // Read through Main.Instance each time, so Main must exist whenever a subclass binds
            // handlers or is destroyed.
            get { return Main.Instance.Data; }
        }

        protected void BindEvent(string name, ActionEvent handler)
        {
            Main.Instance.Events.AddEvent(name, handler);
            boundEvents.Add(handler);
        }

        protected void BindEvent(string name, DZEvent handler)
        {
            Main.Instance.Events.AddEvent(name, handler);
            boundEvents.Add(handler);
        }

        protected void BindChangeField(string name, ActionEvent handler)
        {
            Model.AddChangeFieldEvent(name, handler);
            boundFields.Add(handler);
        }

        protected void BindChangeField(string name, DZEvent handler)
        {
            Model.AddChangeFieldEvent(name, handler);
            boundFields.Add(handler);
        }

        /// <summary>
        /// A subclass that overrides this must call the base method, or its handlers stay
        /// registered. Removal is by delegate across every name, not just the name it was bound to.
        /// </summary>
        protected virtual void OnDestroy()
        {
            foreach (Delegate handler in boundEvents)
            {
                Main.Instance.Events.RemoveEvent(handler);
            }
            foreach (Delegate handler in boundFields)
            {
                Model.RemoveChangeFieldEvent(handler);
            }
            boundEvents.Clear();
            boundFields.Clear();
        }
    }
}
