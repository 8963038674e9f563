/*
 * Wraps a property descriptor so that a property grid shows the property under its localized
 * name: the GlobalPropertyAttribute key where the property has one, else its own name.
 */
using System;
using System.ComponentModel;

namespace Plugin.Common.Localization
{
    public class GlobalPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Every member except DisplayName forwards to this descriptor, so reading, writing,
        /// resetting and read-only state behave exactly as for the wrapped property.
        /// </summary>
        private readonly PropertyDescriptor _basePropertyDescriptor;

        /// <summary>
        /// Passing the wrapped descriptor to the base constructor copies its name and attributes
        /// into this one.
        /// </summary>
        public GlobalPropertyDescriptor(PropertyDescriptor basePropertyDescriptor) : base(basePropertyDescriptor)
        {
            _basePropertyDescriptor = basePropertyDescriptor;
        }

        public override string DisplayName
        {
            get
            {
                var attribute = _basePropertyDescriptor.Attributes[typeof(GlobalPropertyAttribute)] as GlobalPropertyAttribute;
                // A GlobalPropertyAttribute with an empty NameKey counts as absent; e.g. a
                // property named Speed with no attribute is looked up under the key "Speed".
                string key = attribute != null && attribute.NameKey.Length > 0 ? attribute.NameKey : _basePropertyDescriptor.Name;
                // The key is passed to Localize again on each read rather than kept here.
                return CommonCommandFacade.Plugin.Localize(key);
            }
        }

        public override string Description
        {
            // Only the name is localized; the description passes through as the wrapped descriptor
            // gives it.
            get { return _basePropertyDescriptor.Description; }
        }

        public override Type ComponentType { get { return _basePropertyDescriptor.ComponentType; } }

        public override bool IsReadOnly { get { return _basePropertyDescriptor.IsReadOnly; } }

        public override Type PropertyType { get { return _basePropertyDescriptor.PropertyType; } }

        public override bool CanResetValue(object component) { return _basePropertyDescriptor.CanResetValue(component); }

        public override object GetValue(object component) { return _basePropertyDescriptor.GetValue(component); }

        public override void ResetValue(object component) { _basePropertyDescriptor.ResetValue(component); }

        public override void SetValue(object component, object value) { _basePropertyDescriptor.SetValue(component, value); }

        public override bool ShouldSerializeValue(object component) { return _basePropertyDescriptor.ShouldSerializeValue(component); }
    }
}
