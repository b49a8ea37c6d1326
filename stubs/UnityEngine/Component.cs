// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour. Unity's message methods
// (Awake, Start, Update, OnDestroy ...) are found by name, private ones too, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Message methods are looked up by name and argument count through the base types and cached
    /// per type, so a method whose signature does not match is skipped without a word; an exception
    /// it throws is logged.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }

        public bool CompareTag(string other)
        {
            return gameObject.CompareTag(other);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    SendMessageToSelf(value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                SendMessageToSelf("Awake");
            }
            if (isEnabled && !destroyed)
            {
                SendMessageToSelf("OnEnable");
            }
        }

        private static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> messages = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

        /// <summary>
        /// The method of that name taking that many arguments, the most derived one first.
        /// </summary>
        private static MethodInfo FindMessage(Type type, string methodName, int argumentCount)
        {
            var key = Tuple.Create(type, methodName, argumentCount);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argumentCount);
                }
                messages[key] = method;
            }
            return method;
        }

        internal void SendMessageToSelf(string methodName, params object[] args)
        {
            MethodInfo method = FindMessage(GetType(), methodName, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(this, args);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake
                // and Update included, while Unity does this only for Start and a few event
                // messages.
                if (result is IEnumerator && this is MonoBehaviour)
                {
                    ((MonoBehaviour)this).StartCoroutine((IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts even when the object is inactive, while Unity refuses a coroutine on an inactive
        /// object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step(false);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
                coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StopCoroutine(coroutines.Find(c => c.Routine == routine));
        }

        internal void StepCoroutines(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Step(fixedStep);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
            coroutines.Clear();
        }
    }
}
