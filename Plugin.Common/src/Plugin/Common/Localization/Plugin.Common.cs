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


namespace Plugin.Common.Localization
{
    public class Localizer
    {
        protected string m_tag;
       
        private static readonly Localizer instance;
        public string Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }

        public static Localizer Instance
        {
            get { return instance; }
        }
        static Localizer()  //Wird einmal aufgerufen, um die instance zu setzen.
        {
            instance = new Localizer();
        }

        private Dictionary<string, Dictionary<string, string>> m_plugins = new Dictionary<string, Dictionary<string, string>>();

        private Localizer()
        {
            List<string> commands = Environment.GetCommandLineArgs().ToList();
            if (commands.Contains("\\de", StringComparer.OrdinalIgnoreCase))
            {
                m_tag = "de";
            }
            else
            {
                m_tag = "en";
            }
        }

        public void Initialize(string pluginName, string localization)
        {
            Dictionary<string, string> m_strings;

            if (!m_plugins.ContainsKey(pluginName))
            {
                m_strings = new Dictionary<string, string>();
                m_plugins.Add(pluginName, m_strings);
            }
            else
            {
                m_strings = m_plugins[pluginName];
            }

            XDocument doc = XDocument.Parse(localization);
            XElement localize = doc.Element("Localization");
            IEnumerable<XElement> texts = localize.Descendants("Text");
            texts.ForEach(text =>
            {
                IEnumerable<XElement> items = text.Elements("Item");
                XElement item = items.FirstOrDefault(item1 => item1.Attribute("language").Value.ToString() == m_tag);
                if (item != null)
                {
                    string name = text.Attribute("name").Value.ToString();
                    if (!m_strings.ContainsKey(name))
                    {
                        m_strings.Add(name, item.Attribute("value").Value.ToString());
                    }
                }
            });
        }

        public string GetText(string pluginName, string name)
        {
            if (m_plugins.ContainsKey(pluginName))
            {
                Dictionary<string, string> strings = m_plugins[pluginName];
                if (strings.ContainsKey(name))
                {
                    return strings[name];
                }
            }
            return name;
        }
    }
}

namespace Plugin.Common
{
    public class Device : EventArgs, ICustomTypeDescriptor
    {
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

        [ReadOnly(true)]
        [GlobalCategory("CAT_COMMUNICATION")]
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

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

        [GlobalCategory("CAP_MISC")]
        [Browsable(false)]
        [ReadOnly(true)]
        [XmlIgnore]
        public CommunicationStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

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

        [Browsable(false)]
        [XmlIgnore]
        public string GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        [XmlIgnore]
        [Browsable(false)]
        public Project Project
        {
            get { return _project; }
            set { _project = value; }
        }

        [Browsable(false)]
        public List<DeviceTable> Tables;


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
            this.Tables = new List<DeviceTable>(device.Tables);
            this.Description = device.Description;
            this.Created = device.Created;
            this.Database = device.Database;
            this.Status = CommunicationStatus.Ok;
        }

        /// <summary>
        /// Stop Import Thread for specific device
        /// </summary>
        public void StopAutomaticImport()
        {
            foreach (DeviceTable table in Tables)
            {
                table.StopAutomaticImport();
            }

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
            foreach (DeviceTable table in Tables)
            {
                table.StartAutomaticImport(timerMethod);
            }

        }

        #region ICustomTypeDescriptor impl

        public String GetClassName()
        {
            String Result = TypeDescriptor.GetClassName(this, true);
            return Result;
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


        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Create the globalized collection on each call: another call may filter by other attributes
            PropertyDescriptorCollection _originalProps =
            TypeDescriptor.GetProperties(this, attributes, true);

            PropertyDescriptorCollection globalizedProps = new PropertyDescriptorCollection(null);
            for (int i = 0; i < _originalProps.Count; i++)
                globalizedProps.Add(
                    new GlobalPropertyDescriptor(_originalProps[i]));
            return globalizedProps;

        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Only create the globalized collection once for this object
            if (_globalizedProps == null)
            {
                PropertyDescriptorCollection _originalProps = TypeDescriptor.GetProperties(this, true);

                _globalizedProps = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor currProp in _originalProps)
                {
                    _globalizedProps.Add(new GlobalPropertyDescriptor(currProp));
                }
            }
            return _globalizedProps;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}

namespace Plugin.Common
{
    public class DeviceRecord
    {

        private List<DeviceRecordValue> _recordValues;

        public List<DeviceRecordValue> RecordValues
        {
            get { return _recordValues; }
            set { _recordValues = value; }
        }

        public DeviceRecord()
        {

            this.RecordValues = new List<DeviceRecordValue>();
        }

    }

}


namespace Plugin.Common
{
    /// <summary>
    /// Class for a Weight Object with Unit, Exponent
    /// </summary>
    [Serializable]
    public class Weight
    {
        private double _value;
        private WeightUnit _unit;

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public WeightUnit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        private int _exponent;
        public int Exponent
        {
            get { return _exponent; }
            set { _exponent = value; }
        }
        private byte _type;
        public byte Type
        {
            get { return _type; }
            set { _type = value; }
        }
        private byte _bits;
        public byte Bits
        {
            get { return _bits; }
            set { _bits = value; }
        }
        private byte _range;
        public byte Range
        {
            get { return _range; }
            set { _range = value; }
        }
        private byte _errorPrec;
        public byte ErrorPrecision
        {
            get { return _errorPrec; }
            set { _errorPrec = value; }
        }
        private byte _dummy;
        public byte Dummy
        {
            get { return _dummy; }
            set { _dummy = value; }
        }
        private byte _wpId;
        public byte WpId
        {
            get { return _wpId; }
            set { _wpId = value; }
        }
        private double _valueKg;
        [XmlIgnore]
        public double ValueKg
        {
            get { return _valueKg; }
            set { _valueKg = value; }
        }


        public Weight()
        {
            this.Unit = WeightUnit.KG;
            this.Value = 0;
            this.ValueKg = 0;
            this.Bits = 0x08;
            this._exponent = 255;
            this.Range = 0;
            this.ErrorPrecision = 0;
            this.WpId = 0;
            this.Dummy = 0;
            this.Type = 0x0A;

        }

        /// <summary>
        /// This is for internal usage
        /// </summary>
        /// <param name="updateExpo"></param>
        /// <param name="inputVal"></param>
        public void Update(bool updateExpo = false, bool inputVal = false)
        {

            if (updateExpo)
            {
                // try to fit the value in a proper exponent to display correctly on the WP
                int expo = 0;
                decimal dec = Convert.ToDecimal(this.Value);
                while ((dec * (decimal)Math.Pow(10, expo)) != (Math.Round(dec * (decimal)Math.Pow(10, expo))))
                {
                    expo++;
                }
                this.Exponent = (expo) * -1 + 256;
            }

            if (inputVal)
            {
                this.Bits |= 0x08;
            }

            if (this.Value < 0)
            {
                this.Bits |= 0x01;
            }
            else
            {
                this.Bits &= 0xFE;
            }

            switch (Unit)
            {
                case WeightUnit.NONE:
                case WeightUnit.L:
                case WeightUnit.S:
                case WeightUnit.PCS:
                case WeightUnit.CT:
                case WeightUnit.ML:
                case WeightUnit.U5:
                case WeightUnit.U6:
                case WeightUnit.PERCENT:
                    {
                        ValueKg = 0;
                        break;
                    }
                case WeightUnit.MG:
                    {
                        ValueKg = Value / (1000 * 1000);
                        break;
                    }
                case WeightUnit.G:
                    {
                        ValueKg = Value / (1000);
                        break;
                    }
                case WeightUnit.KG:
                    {
                        ValueKg = Value;
                        break;
                    }
                case WeightUnit.T:
                    {
                        ValueKg = Value * 1000;
                        break;
                    }
                case WeightUnit.LB:
                    {
                        ValueKg = Value / 2.20462262184878;
                        break;
                    }
                case WeightUnit.OZ:
                    {
                        ValueKg = Value / 35.2739619495804;
                        break;
                    }
                default:
                    {
                        ValueKg = 0;
                        break;
                    }
            }

        }
    }
}

namespace Plugin.Common.Localization
{
    public class GlobalCategoryAttribute : CategoryAttribute
    {
        public GlobalCategoryAttribute(string categoryKey) : base(categoryKey) { }
        protected override string GetLocalizedString(string value)
        {
            return CommonCommandFacade.Plugin.Localize(value); //wegen localize
        }
    }
}

namespace Plugin.Common
{
    public class TableCondition
    {

        private DeviceTable _deviceTable;
        private List<FieldCondition> _fieldConditions;

        public DeviceTable DeviceTable
        {
            get { return _deviceTable; }
            set { _deviceTable = value; }
        }

        public List<FieldCondition> FieldConditions
        {
            get { return _fieldConditions; }
            set { _fieldConditions = value; }
        }



        public TableCondition()
        {
            this.FieldConditions = new List<FieldCondition>();
        }
    }
}

namespace Plugin.Common
{
    public class FieldCondition
    {

        private DeviceField _deviceField;
        private ConditionType _conditionType;
        private object _conditionValue;

        public DeviceField DeviceField
        {
            get { return _deviceField; }
            set { _deviceField = value; }
        }

        public ConditionType ConditionType
        {
            get { return _conditionType; }
            set { _conditionType = value; }
        }

        public object ConditionValue
        {
            get { return _conditionValue; }
            set { _conditionValue = value; }
        }



        public FieldCondition()
        {
            this.ConditionValue = null;
            this.ConditionType = Plugin.Common.ConditionType.NONE;
        }
    }
}
