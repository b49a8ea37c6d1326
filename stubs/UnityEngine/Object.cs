// Stand-in for the Unity engine's UnityEngine.Object: a destroyed object compares equal to null,
// as in Unity; Instantiate clones a whole hierarchy and points references inside it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Makes a destroyed object equal null and false, as Unity does, but destroying takes effect at
    /// once. Instantiate copies the source hierarchy without waking it and copies serialized fields
    /// with references mapped to the copies. It then adds the copy to the scene and wakes it
    /// through AwakeHierarchy.
    /// </summary>
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        /// <summary>
        /// A component's name is its GameObject's.
        /// </summary>
        public string name
        {
            get { return this is Component && !ReferenceEquals(((Component)this).gameObject, null) ? ((Component)this).gameObject.name : objectName; }
            set
            {
                if (this is Component && !ReferenceEquals(((Component)this).gameObject, null))
                {
                    ((Component)this).gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNull(this);
            }
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Gives only the name, while Unity's adds the type in brackets.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public int GetInstanceID()
        {
            return GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        /// <summary>
        /// Destroys at once, while Unity delays destruction to the end of the current frame's
        /// update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj);
        }

        public static void Destroy(Object obj, float delay)
        {
            if (delay <= 0)
            {
                DestroyImmediate(obj);
                return;
            }
            Engine.DestroyLater(obj, Time.time + delay);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            if (obj is GameObject)
            {
                ((GameObject)obj).DestroyHierarchy();
            }
            else if (obj is Transform)
            {
                ((Transform)obj).gameObject.DestroyHierarchy();
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.RemoveComponent((Component)obj);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>
        /// Does nothing here, while Unity moves the object to a scene that is kept when other
        /// scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.Scene.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)Clone(original, null);
            Transform t = clone is GameObject ? ((GameObject)(Object)clone).transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        private static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObjects(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.transform.SetParent(parent, false);
            copy.AddToScene();
            copy.AwakeHierarchy();
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.Components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.AttachComponent(c.GetType(), false);
                }
            }
            foreach (Transform child in source.transform.Children)
            {
                CopyObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: public fields and [SerializeField] ones, with references
        /// into the copied hierarchy pointed at the copies.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                    if (serialized)
                    {
                        f.SetValue(to, MapValue(f.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>
        /// A value of a plain class that is not an array, a generic list or an event is returned as
        /// it is, so clone and source share it. Unity's serializer gives the clone its own copy of
        /// a [Serializable] class.
        /// </summary>
        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            if (value is Events.UnityEventBase)
            {
                return Activator.CreateInstance(value.GetType());
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(MapValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(MapValue(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
