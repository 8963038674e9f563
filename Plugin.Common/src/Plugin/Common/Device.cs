/*
 * Describes a device of a project: its address, identity, application and status, plus the list of
 * its tables, with methods that start or stop automatic import on every table. Implementing
 * ICustomTypeDescriptor lets a property grid get each property wrapped in a
 * GlobalPropertyDescriptor, while all other type information comes from the default
 * reflection-based description. Attributes set each property's grid category key, make the
 * properties read-only in the grid and keep runtime state out of XML serialization.
 */
using Plugin.Common;
using Plugin.Common.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using WeifenLuo.WinFormsUI.Docking;
using System.Reflection;


namespace Plugin.Common
{
    /// <summary>
    /// Derives from EventArgs, so a device can be passed directly as an event's argument.
    /// </summary>
    public class Device : EventArgs, ICustomTypeDescriptor
    {
        /// <summary>
        /// Cache for the parameterless GetProperties; null until its first call and never rebuilt
        /// afterwards, so it keeps the descriptors found then.
        /// </summary>
        private PropertyDescriptorCollection _globalizedProps;
        private string _ipAddress;
        private bool _available;
        private bool _opcLicense;
        private string _hostName;
        private string _modelName;
        private string _description;
        private DateTime _created;
        private string _application;
        private string _applicationVersion;
        private string _database;
        private CommunicationStatus _status;
        private string _type;
        private string _manuafacturerName;
        private string _manuafacturerURL;
        private string _uniqueDeviceName;
        private string _serialNumber;
        private string  _guid;
        private Project _project;

        /// <summary>
        /// ReadOnly shows the address in the grid without letting it be edited there, and the
        /// category is given as a key string.
        /// </summary>
        [ReadOnly(true)]
        [GlobalCategory("CAT_COMMUNICATION")]
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        /// <summary>
        /// GlobalBoolConverter converts the flag to and from the grid's text, and XmlIgnore leaves
        /// it out of the XML, so a deserialized device starts with the constructor's false.
        /// </summary>
        [TypeConverter(typeof(GlobalBoolConverter))]
        [ReadOnly(true)]
        [XmlIgnore]
        [GlobalCategory("CAT_COMMUNICATION")]
        public bool Available
        {
            get { return _available; }
            set { _available = value; }
        }

        [XmlIgnore]
        [TypeConverter(typeof(GlobalBoolConverter))]
        [ReadOnly(true)]
        [GlobalCategory("CAT_COMMUNICATION")]
        public bool OPCLicense
        {
            get { return _opcLicense; }
            set { _opcLicense = value; }
        }

        [GlobalCategory("CAT_IDENDIFICATION")]
        [ReadOnly(true)]
        public string HostName
        {
            get { return _hostName; }
            set { _hostName = value; }
        }

        [GlobalCategory("CAT_IDENDIFICATION")]
        [ReadOnly(true)]
        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }

        [ReadOnly(true)]
        [GlobalCategory("CAT_IDENDIFICATION")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [ReadOnly(true)]
        [GlobalCategory("CAT_IDENDIFICATION")]
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        [ReadOnly(true)]
        [GlobalCategory("CAP_APPLICATION")]
        public string Application
        {
            get { return _application; }
            set { _application = value; }
        }

        [GlobalCategory("CAP_APPLICATION")]
        [ReadOnly(true)]
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set { _applicationVersion = value; }
        }

        [ReadOnly(true)]
        [GlobalCategory("CAP_MISC")]
        public string Database
        {
            get { return _database; }
            set { _database = value; }
        }

        /// <summary>
        /// Hidden from the grid and not serialized; a new or copied device starts at
        /// CommunicationStatus.Ok.
        /// </summary>
        [GlobalCategory("CAP_MISC")]
        [Browsable(false)]
        [ReadOnly(true)]
        [XmlIgnore]
        public CommunicationStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Browsable(false) hides this and the following manufacturer and identity strings from the
        /// grid, but without XmlIgnore they are still serialized.
        /// </summary>
        [GlobalCategory("CAP_MISC")]
        [Browsable(false)]
        [ReadOnly(true)]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

      
        [ReadOnly(true)]
        [Browsable(false)]
        [GlobalCategory("CAP_MISC")]
        public string ManuafacturerName
        {
            get { return _manuafacturerName; }
            set { _manuafacturerName = value; }
        }

        [Browsable(false)]
        [GlobalCategory("CAP_MISC")]
        [ReadOnly(true)]
        public string ManuafacturerURL
        {
            get { return _manuafacturerURL; }
            set { _manuafacturerURL = value; }
        }

        [ReadOnly(true)]
        [GlobalCategory("CAP_MISC")]
        [Browsable(false)]
        public string UniqueDeviceName
        {
            get { return _uniqueDeviceName; }
            set { _uniqueDeviceName = value; }
        }

        [GlobalCategory("CAP_MISC")]
        [Browsable(false)]
        [ReadOnly(true)]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }

        /// <summary>
        /// Not serialized, so a device read back by XmlSerializer, which runs the parameterless
        /// constructor, gets a fresh GUID rather than the saved one.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public string GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Back-reference to the owning project; not serialized, and null until assigned or copied.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Project Project
        {
            get { return _project; }
            set { _project = value; }
        }

        /// <summary>
        /// Public field, so XmlSerializer writes the tables; each Device constructor sets it to a
        /// new list.
        /// </summary>
        [Browsable(false)]
        public List<DeviceTable> Tables;


        /// <summary>
        /// Starts with no tables, a new GUID, the current local time as Created and empty strings
        /// rather than null for most text properties.
        /// </summary>
        public Device()
        {

            this.GUID = Guid.NewGuid().ToString();
            this.Application = "none";
            this.ApplicationVersion = "0.0.0.0";
            this.Type = "";
            this.IpAddress = "0.0.0.0";
            this.ManuafacturerName = "";
            this.ManuafacturerURL = "";
            this.SerialNumber = "";
            this.Available = false;
            this.UniqueDeviceName = string.Empty;
            this.Tables = new List<DeviceTable>();
            this.Status = CommunicationStatus.Ok;
            this.OPCLicense = false;
            this.Description = "";
            this.Created = DateTime.Now;
            this.ModelName = "";
            this.Database = "";
            this.HostName = "";
        }

        /// <summary>
        /// Copies the device, keeping its GUID and Project, so the copy and the source share
        /// identity; throws if device is null.
        /// </summary>
        public Device(Device device)
        {
            this.GUID = device.GUID;
            this.Project = device.Project;
            this.Available = device.Available;
            this.Application = device.Application;
            this.ApplicationVersion = device.ApplicationVersion;
            this.HostName = device.HostName;
            this.ModelName = device.ModelName;
            this.IpAddress = device.IpAddress;
            this.ManuafacturerName = device.ManuafacturerName;
            this.ManuafacturerURL = device.ManuafacturerURL;
            this.SerialNumber = device.SerialNumber;
            this.Type = device.Type;
            this.UniqueDeviceName = device.UniqueDeviceName;
            // A new list holding the same DeviceTable objects, so adding or removing tables on the
            // copy leaves the source's list alone, but starting or stopping import reaches the
            // shared tables.
            this.Tables = new List<DeviceTable>(device.Tables);
            this.Description = device.Description;
            this.Created = device.Created;
            this.Database = device.Database;
            // Status is reset to Ok rather than taken from the source.
            this.Status = CommunicationStatus.Ok;
        }

        /// <summary>
        /// Stop Import Thread for specific device
        /// </summary>
        public void StopAutomaticImport()
        {
            // Every table is asked to stop before any wait starts, so waiting on one table does
            // not delay the stop request to the next.
            foreach (DeviceTable table in Tables)
            {
                table.StopAutomaticImport();
            }

            // Returns only after each table's wait returns; with no tables both loops do nothing.
            foreach (DeviceTable table in Tables)
            {
                table.WaitForAutomaticImportStopped();
            }
        }
        /// <summary>
        /// Start Import Thread for specific device
        /// </summary>
        public void StartAutomaticImport(Func<Plugin.Common.DeviceTable, bool> timerMethod)
        {
            // Each table receives the same timerMethod delegate, in list order.
            foreach (DeviceTable table in Tables)
            {
                table.StartAutomaticImport(timerMethod);
            }

        }

        #region ICustomTypeDescriptor impl

        /// <summary>
        /// Passing true to TypeDescriptor skips this ICustomTypeDescriptor and uses the default
        /// reflection-based description; without it these calls would come back here and recurse.
        /// The same holds for each member below.
        /// </summary>
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetComponentName()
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


        /// <summary>
        /// With a filter such as Browsable(true), hidden members like Status, GUID and Project are
        /// dropped before wrapping; each kept descriptor is wrapped in a GlobalPropertyDescriptor.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Create the globalized collection on each call: another call may filter by other attributes
            PropertyDescriptorCollection originalProps =
            TypeDescriptor.GetProperties(this, attributes, true);

            // Built from null, the collection starts empty and writable, so Add works.
            PropertyDescriptorCollection globalizedProps = new PropertyDescriptorCollection(null);
            for (int i = 0; i < originalProps.Count; i++)
                globalizedProps.Add(
                    new GlobalPropertyDescriptor(originalProps[i]));
            return globalizedProps;

        }

        /// <summary>
        /// Unfiltered, so hidden members are wrapped too; the cache holds descriptors, not values,
        /// so later property changes still show.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // Only create the globalized collection once for this object
            if (_globalizedProps == null)
            {
                PropertyDescriptorCollection originalProps = TypeDescriptor.GetProperties(this, true);

                _globalizedProps = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor currProp in originalProps)
                {
                    _globalizedProps.Add(new GlobalPropertyDescriptor(currProp));
                }
            }
            return _globalizedProps;
        }

        /// <summary>
        /// Every descriptor acts on this device, so reading or setting a value through the grid
        /// reaches this object's own properties.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}
