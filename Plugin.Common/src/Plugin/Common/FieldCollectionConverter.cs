/*
 * Lets a property grid open a table's field collection in place and shows it collapsed as the
 * number of fields.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Plugin.Common
{
    public class FieldCollectionConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var collection = value as DeviceFieldCollection;
            if (collection != null && destinationType == typeof(string))
            {
                return collection.Count.ToString(culture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
