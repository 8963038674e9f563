/*
 * Serializable copy of a column description. It carries the same data as DeviceField as
 * auto-properties without grid attributes, and its ConditionType and ConditionValue have no
 * XmlIgnore, so the XML keeps them.
 */
using System;


using System.Xml.Serialization;

namespace Plugin.Common
{
#pragma warning disable SYSLIB0050 

    [Serializable]

    public class GenericColumn
    {
        public string Name { get; set; }

        public DataTypeIEC DataTypeIEC { get; set; }

        public bool Index { get; set; }

        public int ColumnWidth { get; set; }

        public bool ColumnVisible { get; set; }

        public ConditionType ConditionType { get; set; }

        public object ConditionValue { get; set; }

        public ushort Bits { get; set; }

        public int Size { get; set; }

        public byte Handle { get; set; }

    }
#pragma warning restore SYSLIB0050 
}
