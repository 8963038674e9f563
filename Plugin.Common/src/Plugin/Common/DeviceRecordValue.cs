/*
 * Pairs one value of a device record with the DeviceField that describes it. Each constructor
 * overload boxes its argument as exactly that type, so the runtime type of Value follows the
 * overload chosen at compile time.
 */
using System;

namespace Plugin.Common
{
    public class DeviceRecordValue
    {

        public DeviceField Field { get; set; }

        public object Value { get; set; }


        /// <summary>
        /// Example: new DeviceRecordValue((short)7, field) stores a boxed Int16, and reading it
        /// back as (int)Value throws InvalidCastException. The plain literal 7 selects the Int32
        /// overload instead.
        /// </summary>
        public DeviceRecordValue(bool p, DeviceField field)
        {
            Value = p;
            // Field holds a reference to the same DeviceField object, so a change to that field
            // shows through every value that shares it.
            Field = field;
        }

        public DeviceRecordValue(byte p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(double p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(float p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(DateTime p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(TimeSpan p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(string p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(Weight p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(Int16 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(Int32 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(Int64 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(UInt16 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(UInt32 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

        public DeviceRecordValue(UInt64 p, DeviceField field)
        {
            Value = p;
            Field = field;
        }

    }
}
