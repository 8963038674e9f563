/*
 * Describes one device table as an object for a property grid, and runs a timer-driven automatic
 * import for it. The ICustomTypeDescriptor members hand this object's standard descriptors to the
 * grid, wrapping each property descriptor in GlobalPropertyDescriptor. StartAutomaticImport
 * creates a timer whose ticks pass the table to a caller-supplied method; StopAutomaticImport sets
 * a flag and disables the timer, and WaitForAutomaticImportStopped then blocks until the timer is
 * off and releases it. The timer, the stop flag and the sync point are shared between the calling
 * thread and the timer's callback threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Xml.Serialization;
using System.Drawing.Design;
using Plugin.Common.Localization;

namespace Plugin.Common
{
    public class DeviceTable : ICustomTypeDescriptor
    {
        /// <summary>
        /// Cache for the parameterless GetProperties, filled on its first call and returned
        /// unchanged afterwards.
        /// </summary>
        private PropertyDescriptorCollection _globalizedProps;
        /// <summary>
        /// Created by StartAutomaticImport and disposed and cleared by
        /// WaitForAutomaticImportStopped; null before any import has started.
        /// </summary>
        private System.Timers.Timer pollTimer = null;


        [ReadOnly(true)]
        [GlobalCategory("CAT_IDENDIFICATION")]
        public string Name { get; set; }


        [TypeConverter(typeof(GlobalBoolConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [GlobalCategory("CAP_AUTOMATIC_UPLOAD")]
        public bool AutomaticImport { get; set; }

        [ReadOnly(true)]
        [GlobalCategory("CAP_AUTOMATIC_UPLOAD")]
        [RefreshProperties(RefreshProperties.All)] 
        public int AutomaticImportInterval { get; set; }

        [ReadOnly(true)]
        [TypeConverter(typeof(GlobalBoolConverter))]
        [GlobalCategory("CAP_MISC")]
        public bool ReadOnly { get; set; }

        [GlobalCategory("CAP_MISC")]
        [TypeConverter(typeof(GlobalBoolConverter))]
        [ReadOnly(true)]
        public bool Obsolete { get; set; }

        [ReadOnly(true)]
        [Browsable(false)]
        [GlobalCategory("CAP_MISC")]
        public DateTime Uploaded { get; set; }

        [Browsable(false)]
        [GlobalCategory("CAP_MISC")]
        [ReadOnly(true)]
        public DateTime Downloaded { get; set; }

        [ReadOnly(true)]
        [Browsable(false)]
        [GlobalCategory("CAP_MISC")]
        public DateTime Updated { get; set; }

    
        /// <summary>
        /// Excluded from XML serialization, so a table read back from XML keeps the new GUID its
        /// constructor generated rather than a stored one.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string GUID { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public Device Device { get; set; }

        [Browsable(false)]
        public bool Hidden { get; set; }

        [Browsable(false)]
        public bool System { get; set; }

        [Browsable(false)]
        public byte Handle { get; set; }

        /// <summary>
        /// A public field, so XmlSerializer writes it, while the Fields view below is marked
        /// XmlIgnore.
        /// </summary>
        [Browsable(false)]
        public List<DeviceField> fields = new List<DeviceField>();

        /// <summary>
        /// 0 while no tick is running the import and 1 while one is; switched with Interlocked so
        /// imports never overlap.
        /// </summary>
        private Int32 syncPoint = 0;

        /// <summary>
        /// Set by StopAutomaticImport and read by the tick handler to stop the timer after the
        /// current run.
        /// </summary>
        private bool stopTimer = false;

        public DeviceTable() {
            // global:: is needed because inside this class the simple name System binds to the
            // bool System property, not the namespace.
            GUID = global::System.Guid.NewGuid().ToString();
            Hidden = false;
            System = false;
            ReadOnly = false;
            Obsolete = false;
            AutomaticImportInterval = 10;
        }

        /// <summary>
        /// Copies only the interval, name and device; the copy gets its own GUID, reset flags,
        /// AutomaticImport false and an empty field list.
        /// </summary>
        public DeviceTable(DeviceTable deviceTable){
               GUID = global::System.Guid.NewGuid().ToString();
                Hidden = false;
                System = false;
                ReadOnly = false;
                Obsolete = false;
                AutomaticImportInterval = deviceTable.AutomaticImportInterval;
                Name = deviceTable.Name;
                Device = deviceTable.Device;
        }

        [ReadOnly(true)]
        [TypeConverter(typeof(FieldCollectionConverter))]
        [GlobalCategory("CAP_FIELDS")]
        [Editor(typeof(CustomUITypeEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public DeviceFieldCollection Fields
        {
            get {
                // A new collection is built from the fields list on every read, so changing the
                // returned collection leaves the list itself unchanged.
                var dfc = new DeviceFieldCollection();

                    foreach (var df in fields)
                    {
                        dfc.Add(df);
                    }

                        return  dfc;
            }
         }



        public void ResetConditions() {

            foreach (var df in fields) {
                df.ConditionType = ConditionType.NONE;
            }
        }

        /// <summary>
        /// Polls every 100 ms until the timer is disabled, so StopAutomaticImport must have run
        /// first or this call blocks while imports continue; afterwards the timer is disposed and a
        /// later start creates a new one.
        /// </summary>
        public void WaitForAutomaticImportStopped()
        {
            if (pollTimer != null)
            {
                while (pollTimer.Enabled)
                {
                    global::System.Threading.Thread.Sleep(100);
                }
                pollTimer.Dispose();
                pollTimer = null;
            }
        }

        public void StopAutomaticImport()
        {

            if (pollTimer != null)
            {
                // The flag lets a tick already inside the handler stop the timer again when it
                // finishes.
                stopTimer = true;
                pollTimer.Enabled = false;
                pollTimer.Stop();
            }
        }

        public void StartAutomaticImport(Func<DeviceTable, bool> timerMethod)
        {
            // No timer is created for an interval of 0 or when AutomaticImport is off, and
            // pollTimer keeps whatever it held before.
            if (AutomaticImportInterval == 0 || !AutomaticImport) return;
            stopTimer = false;
            pollTimer = new System.Timers.Timer();
            // The interval is in minutes: the default of 10 gives 1000 * 60 * 10 = 600000 ms.
            pollTimer.Interval = (1000 * 60) * AutomaticImportInterval;
            pollTimer.Enabled = true;
            pollTimer.Elapsed += (o, args) =>
                {
                    // Only the tick that swaps syncPoint from 0 to 1 runs; a tick arriving while
                    // an import is still running is skipped, not queued.
                    if ((global::System.Threading.Interlocked.CompareExchange(ref syncPoint, 1, 0) == 0))
                    {
                        try
                        {
                            // Availability and AutomaticImport are checked on every tick, so
                            // clearing AutomaticImport pauses imports without stopping the timer.
                            if (Device.Available && AutomaticImport)
                            {
                                timerMethod(this);
                            }
                            if (stopTimer)
                            {
                                // WaitForAutomaticImportStopped may set the field to null meanwhile.
                                var timer = pollTimer;
                                if (timer != null)
                                {
                                    timer.Stop();
                                    timer.Enabled = false;
                                }
                            }
                        }
                        finally
                        {
                            // Released in finally so an exception from timerMethod does not cause
                            // every later tick to be skipped.
                            syncPoint = 0;
                        }
                    }

                };
            pollTimer.Start();
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// These members pass straight through to TypeDescriptor with noCustomTypeDesc set to true,
        /// which returns the type's standard metadata instead of calling back into this class.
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

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Built on each call: another call may filter by other attributes.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptorCollection globalizedProps = new PropertyDescriptorCollection(null);
            for (int i = 0; i < props.Count; i++)
                globalizedProps.Add(new GlobalPropertyDescriptor(props[i]));
            return globalizedProps;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Built once per instance; every later call returns the same collection object.
            if (_globalizedProps == null)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(this, true);
                _globalizedProps = new PropertyDescriptorCollection(null);
                foreach (PropertyDescriptor p in props)
                    _globalizedProps.Add(new GlobalPropertyDescriptor(p));
            }
            return _globalizedProps;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Tells the grid that this table owns every property it edits.
            return this;
        }

         #endregion
    }
}
