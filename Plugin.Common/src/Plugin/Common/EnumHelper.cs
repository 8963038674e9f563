using System;
using System.ComponentModel;

namespace Plugin.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// The attribute of type T on the enum value's member, or null when it has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            var member = enumVal.GetType().GetMember(enumVal.ToString());
            var attributes = member[0].GetCustomAttributes(typeof(T), false);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }
    }

    public static class EnumEx
    {
        /// <summary>
        /// The member of T whose Description is the given text, else the member of that name.
        /// </summary>
        public static T GetValueFromDescription<T>(string description)
        {
            foreach (var field in typeof(T).GetFields())
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                if ((attribute != null && attribute.Description == description) || (attribute == null && field.Name == description))
                {
                    return (T)field.GetValue(null);
                }
            }
            throw new ArgumentException("Not found.", "description");
        }
    }
}
