/*
 * Describes a project by its name, description, creation time, path, GUID and device list, and
 * shows these in a property grid with each property wrapped in a GlobalPropertyDescriptor. Only
 * Description, Created and GUID are written to XML. Name, Path and Devices carry XmlIgnore and
 * must be assigned again after loading. Starting and stopping automatic import is passed on to
 * every device in the list.
 */
using Plugin.Common.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.Common
{
    public class Project : ICustomTypeDescriptor
    {
        private string name;
        /// <summary>
        /// All four visible properties share the category key CAT_IDENDIFICATION and are read-only
        /// in the grid.
        /// </summary>
        [XmlIgnore, ReadOnly(true), GlobalCategory("CAT_IDENDIFICATION")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string description;
        [ReadOnly(true), GlobalCategory("CAT_IDENDIFICATION")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private DateTime created;
        [ReadOnly(true), GlobalCategory("CAT_IDENDIFICATION")]
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        private string path;
        [XmlIgnore, GlobalCategory("CAT_IDENDIFICATION"), ReadOnly(true)]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        private List<Device> devices;
        /// <summary>
        /// This list is kept out of both the XML and the grid, so after loading it is whatever the
        /// constructor left, which is null for the parameterless one.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public List<Device> Devices
        {
            get { return devices; }
            set { devices = value; }
        }

        private string guid;
        /// <summary>
        /// The GUID is hidden from the grid but written to XML, so the identity survives a save and
        /// load.
        /// </summary>
        [Browsable(false)]
        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// XmlSerializer uses this constructor. GUID, Name and Devices stay null here, and the
        /// stored value replaces Created when the XML contains it.
        /// </summary>
        public Project()
        {
            Created = DateTime.Now;
        }

        /// <summary>
        /// Creates a fresh project with a new GUID in the default 32-digit hyphenated form, a
        /// Description copied from name, Created set to local time and an empty device list.
        /// </summary>
        public Project(string name)
        {
            GUID = System.Guid.NewGuid().ToString();
            Name = name;
            Description = name;
            Created = DateTime.Now;
            Devices = new List<Device>();
        }

        /// <summary>
        /// Passes the call to each device in list order. Devices must already be assigned: the
        /// named constructor does this and the parameterless one does not.
        /// </summary>
        public void StopAutomaticImport()
        {
            foreach (var device in Devices)
            {
                device.StopAutomaticImport();
            }
        }

        /// <summary>
        /// Every device receives the same timerMethod delegate, which takes a DeviceTable and
        /// returns a bool.
        /// </summary>
        public void StartAutomaticImport(Func<DeviceTable, bool> timerMethod)
        {
            foreach (var device in Devices)
            {
                device.StartAutomaticImport(timerMethod);
            }

        }

        /// <summary>
        /// The descriptor methods pass true for noCustomTypeDesc, so TypeDescriptor reads plain
        /// reflection data instead of calling back into this class and recursing.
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

        public Object GetEditor(Type editorBaseType)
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


        /// <summary>
        /// The cache of the unfiltered GetProperties, filled by its first call; the filtered one
        /// builds its collection on each call, as another call may pass a different filter or none.
        /// </summary>
        private PropertyDescriptorCollection _globalizedProps;
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var originalProps = TypeDescriptor.GetProperties(this, attributes, true);
            var globalizedProps = new PropertyDescriptorCollection(null);
            for (int i = 0; i < originalProps.Count; i++)
                globalizedProps.Add(new GlobalPropertyDescriptor(originalProps[i]));
            return globalizedProps;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            if (_globalizedProps == null)
            {
                var originalProps = TypeDescriptor.GetProperties(this, true);
                _globalizedProps = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor p in originalProps)
                {
                    _globalizedProps.Add(new GlobalPropertyDescriptor(p));
                }
            }

            return _globalizedProps;
        }

        /// <summary>
        /// The grid reads and writes every property on this project itself.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
