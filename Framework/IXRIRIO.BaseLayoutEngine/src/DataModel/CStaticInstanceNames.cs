using System;
using System.Reflection;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// Entry and property types are the public static readonly fields of their classes (and of the
    /// classes derived from them); a type is named in a layout file by the name of its field.
    /// </summary>
    internal static class CStaticInstanceNames
    {
        /// <summary>
        /// The name of the static field of the instance's class (or a base class) that holds it.
        /// </summary>
        public static string nameOf(object a_instance)
        {
            for (Type type = a_instance.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(null) == a_instance)
                    {
                        return field.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The instance of type T that a static field of that name holds in a_type or its base
        /// classes, or null.
        /// </summary>
        public static T find<T>(Type a_type, string a_strName) where T : class
        {
            FieldInfo field = a_type.GetField(a_strName.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field == null ? null : field.GetValue(null) as T;
        }
    }
}
