/*
 * Tests DatabaseFactory end to end against one device whose project gets a fresh random name, so
 * each test works in its own folder on disk. xUnit builds a new instance for every test, so the
 * constructor and Dispose run around each one. The constructor creates the device folder and adds
 * an Articles definition. Each test calls UpdateTableSchema before any data call. Upload and
 * AddRow fill rows by column position, and Names sorts the results so the assertions don't depend
 * on the order rows come back in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Plugin.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A device's database through DatabaseFactory (the DAO and OLE DB stand-in over SQLite).
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        private readonly Device device;
        private readonly string folder;

        public DatabaseTests()
        {
            // Format "N" gives 32 hex digits with no hyphens, and the first 8 are appended to the
            // prefix, so runs that overlap or leave folders behind don't share a project.
            device = new Device { Project = new Project("3_db_" + Guid.NewGuid().ToString("N").Substring(0, 8)) };
            folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtera", "QuadeNor", "Projects", device.Project.Name);
            // The explorer creates the device's folder before the database.
            Directory.CreateDirectory(Path.Combine(folder, device.GUID));
            // Tests reach this table as device.Tables[0] and its fields by position (Number, Name,
            // Tare). Number is the indexed field, so a second row with the same Number fails the
            // update. Name has 8 * 21 = 168 bits.
            AddTable("Articles",
                Field("Number", DataTypeIEC.DINT, index: true),
                Field("Name", DataTypeIEC.STRING, bits: 8 * 21),
                Field("Tare", DataTypeIEC.WEIGHT));
        }

        /// <summary>
        /// Deletes the whole project folder recursively, including the device folder and its
        /// database file.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Unless given, a field is not indexed and has 32 bits.
        /// </summary>
        private static DeviceField Field(string ident, DataTypeIEC type, bool index = false, ushort bits = 32)
        {
            return new DeviceField { Ident = ident, DataTypeIEC = type, Index = index, Bits = bits };
        }

        private DeviceTable AddTable(string name, params DeviceField[] fields)
        {
            var table = new DeviceTable { Name = name, Device = device };
            table.fields.AddRange(fields);
            device.Tables.Add(table);
            return table;
        }

        /// <summary>
        /// Values go in by position: null for AutoID, then Number, Name and Tare, then Tare's unit,
        /// raw text and kg value. The order must match the Articles columns, so reordering those
        /// fields breaks every row added here.
        /// </summary>
        private static void AddRow(DataTable table, int number, string name, double tareKg)
        {
            table.Rows.Add(null, number, name, tareKg, "kg", "<Weight/>", tareKg);
        }

        /// <summary>
        /// Adds the rows through GetDataTable and UpdateTableData, as an upload from the device does.
        /// </summary>
        private int Upload(DeviceTable table, params object[][] rows)
        {
            // GetDataTable returns an empty table shaped like the device table, so the new rows
            // are all Added rows. UpdateTableData returns 0 on success and 3022 on a duplicate
            // key.
            DataTable data = DatabaseFactory.GetDataTable(table);
            foreach (object[] row in rows)
            {
                AddRow(data, (int)row[0], (string)row[1], (double)row[2]);
            }
            return DatabaseFactory.UpdateTableData(device, data);
        }

        private static List<string> Names(DataTable table)
        {
            // Ordinal comparison sorts uppercase before lowercase, so "TWO", "four", "three" come
            // out in that order.
            return table.Rows.Cast<DataRow>().Select(r => (string)r["Name"]).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void UpdateTableSchemaCreatesTheTablesAndKeepsTheDataWhenFieldsChange()
        {
            // 22 types; AllTypes gets one column per field, plus AutoID and three extra columns
            // for the single WEIGHT field: 1 + 22 + 3 = 26.
            var types = new[]
            {
                DataTypeIEC.BOOL, DataTypeIEC.BYTE, DataTypeIEC.WORD, DataTypeIEC.DWORD, DataTypeIEC.LWORD, DataTypeIEC.USINT,
                DataTypeIEC.UINT, DataTypeIEC.UDINT, DataTypeIEC.ULINT, DataTypeIEC.SINT, DataTypeIEC.INT, DataTypeIEC.DINT,
                DataTypeIEC.LINT, DataTypeIEC.REAL, DataTypeIEC.LREAL, DataTypeIEC.TIME, DataTypeIEC.DATE, DataTypeIEC.TOD,
                DataTypeIEC.DT, DataTypeIEC.STRING, DataTypeIEC.WSTRING, DataTypeIEC.WEIGHT,
            };
            AddTable("AllTypes", types.Select(t => Field("F_" + t, t)).ToArray());

            // Creates the tables for every table of the device, Articles as well as AllTypes.
            Assert.True(DatabaseFactory.UpdateTableSchema(device));

            var columns = DatabaseFactory.GetTableColumns(device, "AllTypes").Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => c.DataType);
            Assert.Equal(typeof(long), columns["AutoID"]);
            Assert.Equal(typeof(bool), columns["F_BOOL"]);
            Assert.Equal(typeof(byte), columns["F_BYTE"]);
            Assert.Equal(typeof(int), columns["F_WORD"]); // 0..65535 does not fit a short
            Assert.Equal(typeof(short), columns["F_INT"]);
            Assert.Equal(typeof(int), columns["F_DINT"]);
            Assert.Equal(typeof(float), columns["F_REAL"]);
            Assert.Equal(typeof(double), columns["F_LREAL"]);
            Assert.Equal(typeof(DateTime), columns["F_DT"]);
            Assert.Equal(typeof(string), columns["F_STRING"]);
            // The 64-bit LINT is kept as text in this mapping, unlike the smaller integers.
            Assert.Equal(typeof(string), columns["F_LINT"]);
            Assert.Equal(typeof(double), columns["F_WEIGHT"]);
            Assert.Equal(typeof(string), columns["F_WEIGHT_raw"]);
            Assert.Equal(typeof(double), columns["F_WEIGHT_kg"]);
            Assert.Equal(1 + types.Length + 3, columns.Count);

            DeviceTable articles = device.Tables[0];
            // The row is uploaded before the schema changes, so the migration has data to keep.
            Assert.Equal(0, Upload(articles, new object[] { 7, "seven", 1.5 }));

            // A field added, one removed, one changed from STRING to INT.
            articles.fields.Add(Field("Price", DataTypeIEC.LREAL));
            // Removing Tare and adding it again moves it to the end of the field list, with INT as
            // its type.
            articles.fields.RemoveAll(f => f.Ident == "Tare");
            articles.fields.Add(Field("Tare", DataTypeIEC.INT));
            Assert.True(DatabaseFactory.UpdateTableSchema(device));

            DataTable data = DatabaseFactory.SelectTableData(articles);
            // The new Tare column comes last, after Price, while the old weight columns Tare_unit,
            // Tare_raw and Tare_kg stay in place; the old Tare value is not carried into it, as
            // the DBNull below shows.
            Assert.Equal(new[] { "AutoID", "Number", "Name", "Tare_unit", "Tare_raw", "Tare_kg", "Price", "Tare" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(typeof(short), data.Columns["Tare"].DataType);
            Assert.Equal(7, data.Rows[0]["Number"]);
            Assert.Equal("seven", data.Rows[0]["Name"]);
            Assert.Equal(DBNull.Value, data.Rows[0]["Tare"]);

            // A STRING and an LREAL field changed to WEIGHT get their weight fields.
            articles.fields.Find(f => f.Ident == "Name").DataTypeIEC = DataTypeIEC.WEIGHT;
            articles.fields.Find(f => f.Ident == "Price").DataTypeIEC = DataTypeIEC.WEIGHT;
            Assert.True(DatabaseFactory.UpdateTableSchema(device));
            data = DatabaseFactory.SelectTableData(articles);
            Assert.Equal(typeof(double), data.Columns["Name"].DataType);
            Assert.Equal(new[] { "Name_unit", "Name_raw", "Name_kg", "Price_unit", "Price_raw", "Price_kg" }, data.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(n => n.StartsWith("Name_") || n.StartsWith("Price_")));
            Assert.Equal(7, data.Rows[0]["Number"]);
        }

        [Fact]
        public void UpdateTableDataAddsChangesAndDeletesRows()
        {
            DeviceTable articles = device.Tables[0];
            DatabaseFactory.UpdateTableSchema(device);
            Assert.Equal(0, DatabaseFactory.GetDataTable(articles).Rows.Count);
            Assert.Equal(0, Upload(articles, new object[] { 1, "one", 1.0 }, new object[] { 2, "two", 2.0 }, new object[] { 3, "three", 3.0 }));

            DataTable data = DatabaseFactory.SelectTableData(articles);
            // One row changed, one deleted and one added in the same DataTable, all sent in a
            // single UpdateTableData call.
            data.Rows.Cast<DataRow>().Single(r => (string)r["Name"] == "two")["Name"] = "TWO";
            data.Rows.Cast<DataRow>().Single(r => (string)r["Name"] == "one").Delete();
            AddRow(data, 4, "four", 4.0);
            Assert.Equal(0, DatabaseFactory.UpdateTableData(device, data));

            Assert.Equal(new[] { "TWO", "four", "three" }, Names(DatabaseFactory.SelectTableData(articles)));
        }

        [Fact]
        public void UpdateTableDataReturns3022ForADuplicateKeyAndChangesNothing()
        {
            DeviceTable articles = device.Tables[0];
            DatabaseFactory.UpdateTableSchema(device);
            Assert.Equal(0, Upload(articles, new object[] { 1, "one", 1.0 }));

            DataTable data = DatabaseFactory.SelectTableData(articles);
            data.Rows[0]["Name"] = "ONE";
            AddRow(data, 2, "two", 2.0);
            // The row with Number 1 again clashes with the stored row 1. The 3022 result and the
            // unchanged "one" show that the rename and the new row 2 are not kept either: the
            // update is all or nothing.
            AddRow(data, 1, "again one", 1.0);
            Assert.Equal(3022, DatabaseFactory.UpdateTableData(device, data));

            Assert.Equal(new[] { "one" }, Names(DatabaseFactory.SelectTableData(articles)));
        }

        [Fact]
        public void SelectTableDataFiltersByTheFieldConditions()
        {
            DeviceTable articles = device.Tables[0];
            DatabaseFactory.UpdateTableSchema(device);
            Upload(articles, new object[] { 1, "one", 1.0 }, new object[] { 2, "two", 2.0 }, new object[] { 3, "three", 3.0 });
            Assert.Equal(3, DatabaseFactory.SelectTableData(articles).Rows.Count);

            DeviceField number = articles.fields[0], name = articles.fields[1], tare = articles.fields[2];
            // GT 1 keeps Numbers 2 and 3. The NE condition on Name is then combined with it, which
            // leaves only "three".
            number.ConditionType = ConditionType.GT;
            number.ConditionValue = 1;
            Assert.Equal(new[] { "three", "two" }, Names(DatabaseFactory.SelectTableData(articles)));

            name.ConditionType = ConditionType.NE;
            name.ConditionValue = "two";
            Assert.Equal(new[] { "three" }, Names(DatabaseFactory.SelectTableData(articles)));

            // Clearing the other two conditions leaves Tare alone. A WEIGHT condition takes a
            // Weight value, compared by ValueKg: LE 2.0 keeps 1.0 and 2.0.
            number.ConditionType = name.ConditionType = ConditionType.NONE;
            tare.ConditionType = ConditionType.LE;
            tare.ConditionValue = new Weight { ValueKg = 2.0 };
            Assert.Equal(new[] { "one", "two" }, Names(DatabaseFactory.SelectTableData(articles)));
        }

        [Fact]
        public void ClearTableEmptiesItAndDeleteTableRemovesIt()
        {
            DeviceTable articles = device.Tables[0];
            DatabaseFactory.UpdateTableSchema(device);
            Upload(articles, new object[] { 1, "one", 1.0 });
            // The table was defined as "Articles", so TableExists also matches the name in upper
            // case.
            Assert.True(DatabaseFactory.TableExists(device, "ARTICLES"));

            DatabaseFactory.ClearTable(device, "Articles");
            Assert.Equal(0, DatabaseFactory.SelectTableData(articles).Rows.Count);

            DatabaseFactory.DeleteTable(device, "Articles");
            Assert.False(DatabaseFactory.TableExists(device, "Articles"));
            // Once the table is gone, SelectTableData returns null, not an empty table.
            Assert.Null(DatabaseFactory.SelectTableData(articles));
        }

        [Fact]
        public void CompactAndRepairCreatesTheDatabaseThenCompactsItKeepingTheData()
        {
            // The database file lives in the device folder; the first CompactAndRepair creates it
            // when it is missing.
            string file = Path.Combine(folder, device.GUID, "Data.accdb");
            Assert.True(DatabaseFactory.CompactAndRepair(device));
            Assert.True(File.Exists(file));

            DeviceTable articles = device.Tables[0];
            DatabaseFactory.UpdateTableSchema(device);
            Upload(articles, new object[] { 1, "one", 1.0 }, new object[] { 2, "two", 2.0 });
            DatabaseFactory.ClearTable(device, "Articles");
            // Clearing and uploading again before the second compaction makes the check cover rows
            // written after a clear; only "three" must survive, and no Data_tmp file may be left.
            Upload(articles, new object[] { 3, "three", 3.0 });

            Assert.True(DatabaseFactory.CompactAndRepair(device));
            Assert.False(File.Exists(Path.Combine(folder, device.GUID, "Data_tmp.accdb")));
            Assert.Equal(new[] { "three" }, Names(DatabaseFactory.SelectTableData(articles)));
        }
    }
}
