// Stand-in for the Unity engine's GameObject: a named holder of components in a transform
// hierarchy. Every live object that is not a loaded asset is in the scene that Engine runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object built with addToScene true, and its children, in the shared Scene list
    /// that Engine and FindObjectOfType walk. An object is active in the hierarchy only while it
    /// and every parent are active. SetActive, AddComponent and Instantiate wake behaviours through
    /// Activate, and destroying an object removes its components, children before parents.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        private readonly List<Component> components = new List<Component>();
        private bool active = true;
        private bool inScene;

        /// <summary>
        /// Any int is stored here, while Unity's layer setter accepts only 0 to 31 and logs an
        /// error otherwise.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (addToScene)
            {
                AddToScene();
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        internal List<Component> Components
        {
            get { return components; }
        }

        public bool activeSelf
        {
            get { return active; }
            internal set { active = value; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!inScene || destroyed)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal void AddToScene()
        {
            foreach (GameObject go in SelfAndChildren())
            {
                if (!go.inScene)
                {
                    go.inScene = true;
                    Scene.Add(go);
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndChildren()
        {
            yield return this;
            foreach (Transform child in transform.Children.ToArray())
            {
                foreach (GameObject go in child.gameObject.SelfAndChildren())
                {
                    yield return go;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                AwakeHierarchy();
            }
            else if (wasActive && !activeInHierarchy)
            {
                foreach (GameObject go in SelfAndChildren())
                {
                    foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                    {
                        b.StopAllCoroutines();
                        if (b.enabled)
                        {
                            b.SendMessageToSelf("OnDisable");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs Awake (once) and OnEnable on the behaviours of the active part of the hierarchy.
        /// </summary>
        internal void AwakeHierarchy()
        {
            foreach (GameObject go in SelfAndChildren())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
                    {
                        b.Activate();
                    }
                }
            }
        }

        internal Component AttachComponent(Type type, bool activate)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.RequiredType) == null)
                {
                    AttachComponent(required.RequiredType, activate);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (activate && activeInHierarchy && component is Behaviour)
            {
                ((Behaviour)component).Activate();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AttachComponent(typeof(T), true);
        }

        public Component AddComponent(Type componentType)
        {
            return AttachComponent(componentType, true);
        }

        internal void RemoveComponent(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                behaviour.StopAllCoroutines();
                if (behaviour.awoken && behaviour.enabled && activeInHierarchy)
                {
                    behaviour.SendMessageToSelf("OnDisable");
                }
                behaviour.SendMessageToSelf("OnDestroy");
            }
            component.destroyed = true;
            components.Remove(component);
        }

        internal void DestroyHierarchy()
        {
            foreach (GameObject go in SelfAndChildren().Reverse().ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        go.RemoveComponent(c);
                    }
                }
                go.destroyed = true;
                go.transform.destroyed = true;
                Scene.Remove(go);
            }
            transform.SetParent(null, false);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return SelfAndChildren()
                .Where(go => includeInactive || go.activeInHierarchy || !go.inScene)
                .SelectMany(go => go.components.OfType<T>())
                .ToArray();
        }

        /// <summary>
        /// Parents are searched whether active or not, unlike Unity, whose GetComponentInParent
        /// skips inactive objects unless includeInactive is passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Calls the named method, of any visibility, on every behaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                b.SendMessageToSelf(methodName, value);
            }
        }

        public bool CompareTag(string other)
        {
            return tag == other;
        }
    }
}
