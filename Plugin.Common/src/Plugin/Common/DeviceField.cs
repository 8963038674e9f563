/*
 * Describes one data field of a device record and shows it in a property grid.
 * ExpandableObjectConverter lets the field open in place, and the ICustomTypeDescriptor methods
 * hand every property to the grid wrapped in a GlobalPropertyDescriptor. Only DataTypeIEC and
 * Index are visible in the grid, and both are read-only there; the column, handle, bit, size and
 * condition members are hidden but stay public to code. The record, upload and delete condition
 * pairs carry XmlIgnore, so after an XML round trip they hold the constructor's NONE and null.
 */
using Plugin.Common.Localization;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Plugin.Common
{
#pragma warning disable SYSLIB0050 

    /// <summary>
    /// A grid row holding a DeviceField opens into the field's own properties; the text on the
    /// collapsed row comes from ToString.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DeviceField : ICustomTypeDescriptor
    {
        private DataTypeIEC dataTypeIEC;

        [Browsable(true), ReadOnly(true)]
        public DataTypeIEC DataTypeIEC
        {
            get { return dataTypeIEC; }
            set { dataTypeIEC = value; }
        }

        private bool index;

        /// <summary>
        /// ReadOnly keeps the value visible but not editable, and the grid converts it to and from
        /// text through GlobalBoolConverter instead of the default bool converter.
        /// </summary>
        [Browsable(true), ReadOnly(true)]
        [TypeConverter(typeof(GlobalBoolConverter))]
        public bool Index
        {
            get { return index; }
            set { index = value; }
        }

        private int columnWidth;

        [Browsable(false)]
        public int ColumnWidth
        {
            get { return columnWidth; }
            set { columnWidth = value; }
        }

        private bool columnVisible;

        [Browsable(false)]
        public bool ColumnVisible
        {
            get { return columnVisible; }
            set { columnVisible = value; }
        }

        private byte handle;

        [Browsable(false)]
        public byte Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        private ushort bits;

        [Browsable(false)]
        public ushort Bits
        {
            get { return bits; }
            set { bits = value; }
        }

        private string ident;

        [Browsable(false), ReadOnly(true)]
        public string Ident
        {
            get { return ident; }
            set { ident = value; }
        }

        private int size;

        [Browsable(false), ReadOnly(true)]
        public int Size
        {
            get { return size; }
            set { size = value; }
        }




        /// <summary>
        /// Each condition is a pair of a ConditionType and an object value. Because the value is
        /// typed object, any boxed value can be stored, and readers must cast it back to its exact
        /// type.
        /// </summary>
        private ConditionType conditionType;

        [XmlIgnore]
        [Browsable(false)]
        public ConditionType ConditionType
        {
            get { return conditionType; }
            set { conditionType = value; }
        }

        private object conditionValue;

        [XmlIgnore]
        [Browsable(false)]
        public object ConditionValue
        {
            get { return conditionValue; }
            set { conditionValue = value; }
        }

        private ConditionType uploadConditionType;

        [XmlIgnore]
        [Browsable(false)]
        public ConditionType UploadConditionType
        {
            get { return uploadConditionType; }
            set { uploadConditionType = value; }
        }

        private object uploadConditionValue;

        [XmlIgnore]
        [Browsable(false)]
        public object UploadConditionValue
        {
            get { return uploadConditionValue; }
            set { uploadConditionValue = value; }
        }

        private ConditionType deleteConditionType;

        [XmlIgnore]
        [Browsable(false)]
        public ConditionType DeleteConditionType
        {
            get { return deleteConditionType; }
            set { deleteConditionType = value; }
        }

        private object deleteConditionValue;

        [XmlIgnore]
        [Browsable(false)]
        public object DeleteConditionValue
        {
            get { return deleteConditionValue; }
            set { deleteConditionValue = value; }
        }




        /// <summary>
        /// Starts with every condition set to NONE with a null value, the column visible and a
        /// width of 0. XmlSerializer calls this constructor before it sets members, so these are
        /// also the values of every ignored or absent member after loading.
        /// </summary>
        public DeviceField()
        {
            ConditionType = ConditionType.NONE;
            ConditionValue = null;
            UploadConditionType = ConditionType.NONE;
            UploadConditionValue = null;
            DeleteConditionType = ConditionType.NONE;
            DeleteConditionValue = null;
            ColumnVisible = true;
            ColumnWidth = 0;
        }

        /// <summary>
        /// The empty string leaves the collapsed grid row blank, because TypeConverter's default
        /// conversion to string falls back to ToString.
        /// </summary>
        public override string ToString()
        {
            return "";
        }


        /// <summary>
        /// Every descriptor method passes true for noCustomTypeDesc. TypeDescriptor then reads
        /// plain reflection data instead of calling back into this ICustomTypeDescriptor, which
        /// would recurse without end.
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
        /// The cache of the unfiltered GetProperties, filled by its first call.
        /// </summary>
        private PropertyDescriptorCollection _globalizedProps;
        /// <summary>
        /// Built on each call, as another call may pass a different filter or none.
        /// </summary>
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
        /// The grid reads and writes every property on this instance itself.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

    }
#pragma warning restore SYSLIB0050 
}
