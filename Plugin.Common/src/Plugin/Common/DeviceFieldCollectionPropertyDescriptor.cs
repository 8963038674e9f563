/*
 * Shows one entry of a DeviceFieldCollection to a property grid as a read-only property named
 * after the field, whose value is the DeviceField itself.
 */
using System;
using System.ComponentModel;

namespace Plugin.Common
{
    public class DeviceFieldCollectionPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The collection and position are kept instead of the field, so every getter reads
        /// whatever field sits at _index when it is called.
        /// </summary>
        private readonly DeviceFieldCollection _collection;
        private readonly int _index;

        /// <summary>
        /// The base name "#" plus the index, e.g. "#3", keeps names distinct even where two fields
        /// share an Ident; the grid shows DisplayName instead.
        /// </summary>
        public DeviceFieldCollectionPropertyDescriptor(DeviceFieldCollection collection, int index)
            : base("#" + index.ToString(), null)
        {
            _collection = collection;
            _index = index;
        }

        public override string DisplayName { get { return _collection[_index].Ident; } }

        public override string Description { get { return _collection[_index].ToString(); } }

        /// <summary>
        /// An empty attribute set gives the grid no category, editor or converter hints beyond the
        /// value's own type.
        /// </summary>
        public override AttributeCollection Attributes { get { return new AttributeCollection(null); } }

        public override Type ComponentType { get { return _collection.GetType(); } }

        public override bool IsReadOnly { get { return true; } }

        public override Type PropertyType { get { return _collection[_index].GetType(); } }

        public override bool CanResetValue(object component) { return false; }

        public override object GetValue(object component) { return _collection[_index]; }

        public override void ResetValue(object component) { }

        /// <summary>
        /// Writes are dropped, in line with IsReadOnly returning true.
        /// </summary>
        public override void SetValue(object component, object value) { }

        public override bool ShouldSerializeValue(object component) { return false; }
    }
}
