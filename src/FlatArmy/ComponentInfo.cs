using System;
using System.Collections.Generic;
using System.Reflection;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A component's type and public state, as Helper.GetComponentInfo captures it.
    /// </summary>
    public class ComponentInfo
    {
        public Type ComponentType { get; set; }

        public Dictionary<PropertyInfo, object> Properties { get; set; }

        public Dictionary<FieldInfo, object> Fields { get; set; }
    }
}
