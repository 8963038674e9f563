/*
 * Part of the stand-in indicator (see Program.cs): one table of its database, with its fields and
 * its records, each record kept packed as the device sends it (the project's own Pack/Unpack).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Common;
using QuadeNor.Modules.DeviceCom;

namespace Indicator
{
    /// <summary>
    /// Holds one indicator table loaded from a text file: a "table" line starts a table, "field"
    /// and "row" lines add to the last one, and each row is packed with Pack.PackIt in field order.
    /// Read walks a packed record field by field, with a fixed size per type or a length prefix for
    /// strings, and yields comparable values, weights in kg. Store replaces the record whose first
    /// IndexCount values, joined with "|", equal the new one's, else appends it. Matches tests each
    /// condition against the record's field and fails at the first that does not hold; condition
    /// types it does not handle pass.
    /// </summary>
    public class Table
    {
        public string Name;
        public byte Handle;
        public int Access;
        public int IndexCount;
        public List<string> Idents = new List<string>();
        public List<DataTypeIEC> Types = new List<DataTypeIEC>();
        public List<ushort> Bits = new List<ushort>();
        public List<byte[]> Records = new List<byte[]>();

        /// <summary>
        /// The tables of a data file (its format is told at the top of Indicator.tables.txt).
        /// </summary>
        public static List<Table> Load(string file)
        {
            var tables = new List<Table>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] words = line.Split(' ');
                if (words[0] == "table")
                    tables.Add(new Table { Name = words[1], Handle = byte.Parse(words[2]), Access = Convert.ToInt32(words[3], 16), IndexCount = int.Parse(words[4]) });
                else if (words[0] == "field")
                {
                    tables.Last().Idents.Add(words[1]);
                    tables.Last().Types.Add((DataTypeIEC)Enum.Parse(typeof(DataTypeIEC), words[2]));
                    tables.Last().Bits.Add(ushort.Parse(words[3]));
                }
                else if (words[0] == "row")
                    tables.Last().Records.Add(tables.Last().PackRow(line.Substring(4).Split('|')));
            }
            return tables;
        }

        private byte[] PackRow(string[] values)
        {
            var record = new List<byte>();
            for (int f = 0; f < Types.Count; f++)
            {
                object value = values[f];
                if (Types[f] == DataTypeIEC.WEIGHT)
                {
                    string[] parts = values[f].Split(' ');
                    var weight = new Weight { Value = double.Parse(parts[0]), Unit = EnumEx.GetValueFromDescription<WeightUnit>(parts[1]) };
                    weight.Update(true);
                    value = weight;
                }
                record.AddRange(Pack.PackIt(Types[f], value));
            }
            return record.ToArray();
        }

        /// <summary>
        /// Stores a record in place of the one with the same index fields, else as a new one.
        /// </summary>
        public void Store(byte[] record)
        {
            string key = Key(record);
            int i = Records.FindIndex(r => Key(r) == key);
            if (i < 0)
                Records.Add(record);
            else
                Records[i] = record;
        }

        private string Key(byte[] record)
        {
            return string.Join("|", Values(record).Take(IndexCount));
        }

        /// <summary>
        /// Whether a record meets the conditions of a request: table handle, number of conditions,
        /// then each condition's field handle, ConditionType and packed value.
        /// </summary>
        public bool Matches(byte[] record, byte[] request)
        {
            IComparable[] values = Values(record);
            int index = 2;
            for (int c = 0; c < request[1]; c++)
            {
                int field = request[index] - 1;
                var condition = (ConditionType)request[index + 1];
                index += 2;
                int order = values[field].CompareTo(Read(field, request, ref index));
                switch (condition)
                {
                    case ConditionType.GT: if (order <= 0) return false; break;
                    case ConditionType.EQ: if (order != 0) return false; break;
                    case ConditionType.GE: if (order < 0) return false; break;
                    case ConditionType.LT: if (order >= 0) return false; break;
                    case ConditionType.LE: if (order > 0) return false; break;
                    case ConditionType.NE: if (order == 0) return false; break;
                }
            }
            return true;
        }

        private IComparable[] Values(byte[] record)
        {
            var values = new IComparable[Types.Count];
            int index = 0;
            for (int f = 0; f < Types.Count; f++)
                values[f] = Read(f, record, ref index);
            return values;
        }

        /// <summary>
        /// The value of a field packed at the index (a weight as its value in kg); the index moves past it.
        /// </summary>
        private IComparable Read(int field, byte[] data, ref int index)
        {
            DataTypeIEC type = Types[field];
            int head = 0, size = 0;
            switch (type)
            {
                case DataTypeIEC.BOOL: case DataTypeIEC.BYTE: case DataTypeIEC.USINT: case DataTypeIEC.SINT: size = 1; break;
                case DataTypeIEC.WORD: case DataTypeIEC.UINT: case DataTypeIEC.INT: size = 2; break;
                case DataTypeIEC.DWORD: case DataTypeIEC.UDINT: case DataTypeIEC.DINT: case DataTypeIEC.REAL: case DataTypeIEC.DATE: case DataTypeIEC.TOD: size = 4; break;
                case DataTypeIEC.LWORD: case DataTypeIEC.ULINT: case DataTypeIEC.LINT: case DataTypeIEC.LREAL: case DataTypeIEC.TIME: case DataTypeIEC.DT: size = 8; break;
                case DataTypeIEC.WEIGHT: size = 12; break;
                case DataTypeIEC.STRING: head = 1; size = data[index]; break;
                case DataTypeIEC.WSTRING: head = 2; size = 2 * (data[index] << 8 | data[index + 1]); break;
            }
            byte[] bytes = new byte[size];
            Buffer.BlockCopy(data, index + head, bytes, 0, size);
            index += head + size;

            switch (type)
            {
                case DataTypeIEC.BOOL: return Unpack.BOOL(bytes);
                case DataTypeIEC.BYTE: return Unpack.BYTE(bytes);
                case DataTypeIEC.USINT: return Unpack.USINT(bytes);
                case DataTypeIEC.SINT: return Unpack.SINT(bytes);
                case DataTypeIEC.WORD: return Unpack.WORD(bytes);
                case DataTypeIEC.UINT: return Unpack.UINT(bytes);
                case DataTypeIEC.INT: return Unpack.INT(bytes);
                case DataTypeIEC.DWORD: return Unpack.DWORD(bytes);
                case DataTypeIEC.UDINT: return Unpack.UDINT(bytes);
                case DataTypeIEC.DINT: return Unpack.DINT(bytes);
                case DataTypeIEC.REAL: return Unpack.REAL(bytes);
                case DataTypeIEC.DATE: return Unpack.DATE(bytes);
                case DataTypeIEC.TOD: return Unpack.TOD(bytes);
                case DataTypeIEC.LWORD: return Unpack.LWORD(bytes);
                case DataTypeIEC.ULINT: return Unpack.ULINT(bytes);
                case DataTypeIEC.LINT: return Unpack.LINT(bytes);
                case DataTypeIEC.LREAL: return Unpack.LREAL(bytes);
                case DataTypeIEC.TIME: return Unpack.TIME(bytes);
                case DataTypeIEC.DT: return Unpack.DT(bytes);
                case DataTypeIEC.WEIGHT: return Unpack.WEIGHT(bytes).ValueKg;
                case DataTypeIEC.STRING: return Unpack.STRING(bytes);
                case DataTypeIEC.WSTRING: return Unpack.WSTRING(bytes);
                default: return 0;
            }
        }
    }
}
