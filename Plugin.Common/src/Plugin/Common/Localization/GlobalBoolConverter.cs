/*
 * Lets a property grid show and read booleans as the translated LAB_TRUE and LAB_FALSE texts of
 * CommonCommandFacade.Plugin instead of fixed English words.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Plugin.Common.Localization;

namespace Plugin.Common.Localization
{
    public class GlobalBoolConverter : BooleanConverter
    {
        private string[] values = { "No", "Yes" };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a bool being turned into a string is translated; every other conversion falls
            // through to the base boolean converter.
            if (value is bool && destinationType == typeof(string))
            {
                bool bValue = (bool)value;
                if (bValue == true)
                {
                    return CommonCommandFacade.Plugin.Localize("LAB_TRUE");
                }
                else
                {
                    return CommonCommandFacade.Plugin.Localize("LAB_FALSE");
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any input that is not exactly the translated true text converts to false, including
            // null or a value that is not a string.
            string s = value as string;
            if (s == CommonCommandFacade.Plugin.Localize("LAB_TRUE"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
