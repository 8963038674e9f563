/*
 * Holds an ordered list of device fields and shows each entry to a property grid as if it were a
 * property of its own. GetProperties builds one descriptor per list position, while the other
 * descriptor members return the ordinary metadata for this object. GetPropertyOwner returns the
 * collection itself, so the grid sends reads and writes for every row through the collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace Plugin.Common
{
    /// <summary>
    /// An extended ArrayList that can be displayed in a PropertyGrid
    /// </summary>
    public class DeviceFieldCollection : CollectionBase, ICustomTypeDescriptor
    {
        #region Methods
        /// <summary>
        /// The CollectionBase list checks each value, so adding null throws ArgumentNullException.
        /// </summary>
        public void Add(DeviceField field)
        {
            // Add the field to the collection.
            List.Add(field);
        }
        /// <summary>
        /// Remove an item from the collection
        /// </summary>
        public void Remove(DeviceField field)
        {
            // Removing an entry that is not in the list throws ArgumentException, and the entries
            // after a removed one each move down one position.
            this.List.Remove(field);
        }

        /// <summary>
        /// Indexer
        /// </summary>
        public DeviceField this[int index]
        {
            get { return (DeviceField)(List[index]); }
        }

        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Passing true tells TypeDescriptor to skip this class's own ICustomTypeDescriptor
        /// methods, which would otherwise call back into themselves without end.
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// The attribute filter is ignored, so every entry is listed whatever attributes the caller
        /// asks for.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// A new collection is built on every call, so it follows later adds and removes; a list of
        /// three fields gives descriptors for positions 0, 1 and 2.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Create a collection object to hold property descriptors
            PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

            // Iterate the list of device fields
            for (int i = 0; i < this.List.Count; i++)
            {
                // Create a property descriptor for the device field item and add to the property descriptor collection
                DeviceFieldCollectionPropertyDescriptor pd = new DeviceFieldCollectionPropertyDescriptor(this, i);
                pds.Add(pd);
            }

            // return the property descriptor collection
            return pds;
        }
        #endregion
    }
}
