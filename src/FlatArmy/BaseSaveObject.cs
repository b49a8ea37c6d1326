using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Marks a field as part of an object's persisted state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SaveValue : Attribute
    {
    }

    /// <summary>
    /// The persisted state of an object is its [SaveValue] fields, written by GetObjectData and
    /// read back by the serialization constructor.
    /// </summary>
    [Serializable]
    public class BaseSaveObject : ISerializable
    {
        public BaseSaveObject()
        {
        }

        protected BaseSaveObject(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in SaveFields(GetType()))
            {
                field.SetValue(this, info.GetValue(field.Name, field.FieldType));
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in SaveFields(GetType()))
            {
                info.AddValue(field.Name, field.GetValue(this), field.FieldType);
            }
        }

        public static IEnumerable<FieldInfo> SaveFields(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(SaveValue), false))
                    {
                        yield return field;
                    }
                }
            }
        }
    }
}
