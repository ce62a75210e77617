/*
 * Stand-in for the extension methods of the Utilities library (not served here), written from
 * their callers: an object's public properties as a name-to-value dictionary, and an enum value's
 * Description attribute (its name when it has none).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Utilities
{
    public static class Extensions
    {
        public static Dictionary<string, object> DictionaryFromType(this object source)
        {
            var dictionary = new Dictionary<string, object>();
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0)
                    dictionary[property.Name] = property.GetValue(source);
            }
            return dictionary;
        }

        public static string ToDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
