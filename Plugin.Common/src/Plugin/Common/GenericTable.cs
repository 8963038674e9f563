/*
 * Holds a table of generic columns and rows, together with the name of the device and the name and
 * version of the application that produced it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Plugin.Common
{
#pragma warning disable SYSLIB0050 
    [Serializable]
    public class GenericTable
    {
        public string Name { get; set; }

        public List<GenericColumn> Columns { get; set; }

        public List<GenericRow> Rows { get; set; }

        public string DeviceName { get; set; }

        public string Application { get; set; }

        public string ApplicationVersion { get; set; }

        public GenericTable()
        {
            // Both lists start empty, so a new table never has null Columns or Rows.
            Columns = new List<GenericColumn>();
            Rows = new List<GenericRow>();
        }

    }
#pragma warning restore SYSLIB0050 
}
