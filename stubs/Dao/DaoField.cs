// Part of the DAO engine stand-in (see DBEngine.cs): a field of a table, an index or a record.
// Its DataTypeEnum is kept as the SQLite column's declared type, which also gives a filled
// DataTable its column type; DefaultValue, validation and AllowZeroLength stay with the object.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoField : Field
    {
        private static readonly Dictionary<DataTypeEnum, string> sqlTypes = new Dictionary<DataTypeEnum, string>
        {
            { DataTypeEnum.dbBoolean, "BIT" },
            { DataTypeEnum.dbByte, "TINYINT" },
            { DataTypeEnum.dbInteger, "SMALLINT" },
            { DataTypeEnum.dbLong, "INT" },
            { DataTypeEnum.dbSingle, "REAL" },
            { DataTypeEnum.dbDouble, "DOUBLE" },
            { DataTypeEnum.dbDate, "DATETIME" },
            { DataTypeEnum.dbText, "VARCHAR" },
            { DataTypeEnum.dbMemo, "TEXT" },
        };

        private object value;

        internal DaoField(DBEngine engine, string name, short type, int size, int attributes)
        {
            Name = name;
            Type = type;
            Size = size;
            Attributes = attributes;
            Properties = new DaoProperties(engine);
        }

        public Properties Properties { get; private set; }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Changed = true;
            }
        }

        public int Attributes { get; set; }

        public string Name { get; private set; }

        public short Type { get; private set; }

        public bool AllowZeroLength { get; set; }

        public string ValidationText { get; set; }

        public string ValidationRule { get; set; }

        public object DefaultValue { get; set; }

        internal int Size { get; private set; }

        /// <summary>
        /// Set since AddNew or Edit.
        /// </summary>
        internal bool Changed { get; set; }

        internal void Load(object value)
        {
            this.value = value;
            Changed = false;
        }

        /// <summary>
        /// The column definition of this field in CREATE TABLE or ADD COLUMN.
        /// </summary>
        internal string ColumnDefinition()
        {
            if ((Attributes & (int)FieldAttributeEnum.dbAutoIncrField) != 0)
            {
                return DBEngine.Quote(Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            }

            string sqlType;
            if (!sqlTypes.TryGetValue((DataTypeEnum)Type, out sqlType))
            {
                throw new ArgumentException("Invalid field data type " + Type + " of field " + Name + ".");
            }
            return DBEngine.Quote(Name) + " " + sqlType + (Type == (short)DataTypeEnum.dbText && Size > 0 ? "(" + Size + ")" : "");
        }

        /// <summary>
        /// The DataTypeEnum of a declared SQLite type (INTEGER is the AutoID column).
        /// </summary>
        internal static short TypeOf(string declaredType)
        {
            string name = declaredType.Split('(')[0].Trim();
            if (string.Equals(name, "INTEGER", StringComparison.OrdinalIgnoreCase))
            {
                return (short)DataTypeEnum.dbLong;
            }
            foreach (KeyValuePair<DataTypeEnum, string> pair in sqlTypes)
            {
                if (string.Equals(pair.Value, name, StringComparison.OrdinalIgnoreCase))
                {
                    return (short)pair.Key;
                }
            }
            return 0;
        }
    }
}
