/*
 * Keeps one Microsoft Access database file per device and reads and writes it through DAO and OLE
 * DB. Every method builds the same path from a fixed folder, the device's project name and its
 * GUID, and does its work while holding one shared static lock, so calls made through this class
 * never overlap. UpdateTableSchema creates the file if needed and brings each table's columns and
 * indexes in line with the device's table and field definitions. CompactAndRepair either creates
 * an empty file or compacts an existing one. GetDataTable and SelectTableData read rows into
 * DataTables over OLE DB, and UpdateTableData writes a DataTable's added, modified and deleted
 * rows back through a DAO recordset inside one transaction. That writer relies on the layout
 * UpdateTableSchema builds: the key in the first column and an index named "PrimaryKey" over it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Office.Interop.Access.Dao;
using System.IO;
using System.Security.AccessControl;



namespace Plugin.Common
{
    public static class DatabaseFactory
    {
        /// <summary>
        /// Name of the auto-increment column that every table gets and that the "PrimaryKey" index
        /// covers; GetDataTable filters on it, and GetPrimaryKey hands it out.
        /// </summary>
        private static string primaryKeyName = "AutoID";
        /// <summary>
        /// Root folder under the common application data folder, ending in a backslash because each
        /// method appends the project name directly. The full path is projectPath + project name +
        /// "\" + device GUID + "\Data.accdb".
        /// </summary>
        private static string projectPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Ixtera\QuadeNor\Projects\";
        /// <summary>
        /// The one lock object used by every method, so only one DAO or OLE DB operation on any
        /// device's database runs at a time in this process.
        /// </summary>
        private static object locker = new object();


        /// <summary>
        /// Create or compact the database.
        /// </summary>
        /// <returns></returns>
        public static bool CompactAndRepair(Device device)
        {
            string dest, destTmp;
            DBEngine dbEngine;
            PermissionController pc;

            lock (locker)
            {
                try
                {
                    // The live database file and a temporary file in the same device folder, used
                    // as the target of compaction.
                    dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";
                    destTmp = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data_tmp.accdb";
                    
                    dbEngine = new DBEngine();

                    // DAO's CompactDatabase writes to a new file and fails if the target already
                    // exists, so a leftover temporary file from an earlier run is removed first.
                    if (File.Exists(destTmp))
                    {
                        File.Delete(destTmp);
                    }

                    // With no file yet there is nothing to compact, so an empty database is
                    // created with the same locale string that UpdateTableSchema uses.
                    if (!File.Exists(dest))
                    {
                        // Only the file is wanted here, so the returned Database is closed at
                        // once.
                        dbEngine.CreateDatabase(dest, ";LANGID=0x0409;CP=1252;COUNTRY=0", Type.Missing).Close();
                        // Assure changes are completed and cleanup the locks.
                        dbEngine.FreeLocks();
                        dbEngine = null;
                        // The new file gets full control through PermissionController, the same
                        // call UpdateTableSchema makes after its schema changes.
                        pc = new PermissionController(dest);
                        pc.Allow(FileSystemRights.FullControl);
                    }
                    else
                    {
                        // Compacts into the temporary file, sets its permissions, then deletes the
                        // original and renames the copy. The delete must come first because
                        // File.Move fails when the target name exists.
                        dbEngine.CompactDatabase(dest, destTmp, System.Reflection.Missing.Value);
                        dbEngine = null;
                        pc = new PermissionController(destTmp);
                        pc.Allow(FileSystemRights.FullControl);
                        File.Delete(dest);
                        File.Move(destTmp, dest);
                    }
                }
                catch (Exception ex)
                {
                    // Any error is shown in a modal error box titled "Compact Database", and the
                    // method reports false. Register and Unregister bracket the box.
                    MessageBoxManager.Register();
                    MessageBox.Show(ex.Message, "Compact Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    return false;
                }
            }

            // Reached after either the create path or the compact path completes without an
            // exception.
            return true;
        }


        /// <summary>
        /// Rebuilds a unique "SecondaryKey" index as a non-unique index over the same fields. It
        /// does nothing when the index is already non-unique. The index is deleted and recreated
        /// because DAO does not let an appended index change its properties.
        /// </summary>
        public static void UpdateSecondaryKey(DeviceTable deviceTable, bool unique)
        {
            List<string> fieldNames = new List<string>();

            // Same per-device path as every other method.
            string dest = projectPath + deviceTable.Device.Project.Name + @"\" + deviceTable.Device.GUID + @"\Data.accdb";
            lock (locker)
            {
            DBEngine dbEngine = new DBEngine();
            Database db = null;

            try
            {
                // Opened exclusively and writable. If the file cannot be opened, the method
                // returns quietly and changes nothing.
                db = dbEngine.OpenDatabase(dest, true, false);
            }
            catch (Exception ex)
            {
                return;
            }

            try
            {
            // Both indexers throw when the table or index is missing. Those exceptions are not
            // caught here; they leave the method after the finally block closes the database.
            TableDef tableDef = db.TableDefs[deviceTable.Name];
            Index bindingKey = tableDef.Indexes["SecondaryKey"];

            if (bindingKey.Unique == true)
            {
                // The field names are copied out first because the index object and its Fields
                // collection are gone once the index is deleted.
                foreach (Field field in bindingKey.Fields)
                {
                    fieldNames.Add(field.Name);
                }

                try
                {
                    // Try to delete "SecondaryKey"
                    tableDef.Indexes.Delete("SecondaryKey");
                }
                catch (Exception ex)
                {

                }


                // Same settings as the SecondaryKey that UpdateTableSchema builds, except that
                // Unique is false.
                bindingKey = tableDef.CreateIndex("SecondaryKey");
                bindingKey.Name = "SecondaryKey";
                bindingKey.Primary = false;
                bindingKey.Required = true;
                bindingKey.IgnoreNulls = false;
                bindingKey.Unique = false;

                foreach (string name in fieldNames)
                {
                    // Inside an index, CreateField only names a column of the table; the column
                    // must already exist in tableDef.
                    bindingKey.Fields.Append(tableDef.CreateField(name));
                }

                // Append "SecondaryKey"
                tableDef.Indexes.Append(bindingKey);
            }
            }
            finally
            {
            // Runs whether or not the lookups above threw, so the exclusive open is always
            // released.
            db.Close();
            db = null;
            dbEngine = null;
            }
            }
        }


        /// <summary>
        /// Update table scheme.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool UpdateTableSchema(Device device)
        {
            // This path is used both to open or create the database and for the permission change
            // at the end.
            string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";

            // The whole schema sync runs under the lock. The permission step after the block runs
            // outside it.
            lock (locker)
            {
                // Create/Update the database
                DBEngine dbEngine = new DBEngine();
                Database db = null;

                try
                {
                    // A missing file is created with the same locale string as CompactAndRepair.
                    // An existing file is opened exclusively and writable.
                    if (!File.Exists(dest))
                    {
                        db = dbEngine.CreateDatabase(dest, ";LANGID=0x0409;CP=1252;COUNTRY=0", Type.Missing);
                    }
                    else
                    {
                        db = dbEngine.OpenDatabase(dest, true, false);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxManager.Register();
                    MessageBox.Show(ex.Message, "Open Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBoxManager.Unregister();
                    // On an open failure the method stops before touching any table or permission.
                    return false;
                }

                // Tables.
                try
                {
                // Each device table is synced on its own: the table and AutoID are ensured, then
                // columns are added or replaced, stale columns are dropped, and last the
                // SecondaryKey is checked or rebuilt.
                foreach (DeviceTable deviceTable in device.Tables)
                {
                    // Fields
                    List<DeviceField> deviceFieldList = deviceTable.fields.FindAll(p => p.Index == true);
                    // dbFieldList is the working view of the table's columns. It is filled from
                    // the TableDef and then kept in step as columns are created or deleted. The
                    // loops below use it instead of the live collection they delete from.
                    // deviceFieldList holds the fields flagged Index, which the SecondaryKey must
                    // cover exactly.
                    List<Field> dbFieldList = new List<Field>();


                    // bindingKey first holds the PrimaryKey index and is then reused for the
                    // SecondaryKey. Null means no SecondaryKey is present.
                    Index bindingKey = null;
                    TableDef tableDef = null;

                    try
                    {
                        // The TableDefs indexer throws for an unknown name, and the catch treats
                        // that as "table missing".
                        tableDef = db.TableDefs[deviceTable.Name];
                    }
                    catch (Exception ex)
                    {
                        // A new table is given its AutoID counter column before it is appended,
                        // because DAO refuses to append a TableDef that has no fields.
                        tableDef = db.CreateTableDef(deviceTable.Name);
                        Field field = tableDef.CreateField(primaryKeyName, DataTypeEnum.dbLong);
                        field.Attributes = (int)FieldAttributeEnum.dbAutoIncrField;
                        tableDef.Fields.Append(field);
                        db.TableDefs.Append(tableDef);
                    }



                    // Create a copy of the DBFields list.
                    foreach (Field field in tableDef.Fields)
                    {
                        // Snapshot of the existing Field objects, taken before any column is added
                        // or deleted.
                        dbFieldList.Add(field);
                    }


                    // Create AutoID, set as primaryKey 
                    if (dbFieldList.Find(p => p.Name == primaryKeyName) == null)
                    {
                        // An existing table without AutoID gets one. The new column is not put in
                        // dbFieldList, but the removal loop skips AutoID by name.
                        Field field = tableDef.CreateField(primaryKeyName, DataTypeEnum.dbLong);
                        field.Attributes = (int)FieldAttributeEnum.dbAutoIncrField;
                        tableDef.Fields.Append(field);
                    }

                    // Append PrimaryKey Index.
                    try
                    {
                        // The Indexes indexer throws when there is no "PrimaryKey", and the catch
                        // then creates it.
                        bindingKey = tableDef.Indexes["PrimaryKey"];
                    }
                    catch (Exception ex)
                    {
                        // Primary index over AutoID. UpdateTableData seeks through this index by
                        // name.
                        bindingKey = tableDef.CreateIndex("PrimaryKey");
                        bindingKey.Name = "PrimaryKey";
                        bindingKey.Required = true;
                        bindingKey.Primary = true;
                        bindingKey.IgnoreNulls = false;
                        bindingKey.Fields.Append(tableDef.CreateField(primaryKeyName));
                        tableDef.Indexes.Append(bindingKey);
                        dbFieldList.Add(tableDef.Fields[primaryKeyName]);
                    }


                    // Try to access the "secondaryKey".
                    try
                    {
                        // An existing SecondaryKey is kept in bindingKey so it can be dropped
                        // before any column it may cover is deleted. Jet will not delete a column
                        // that is part of an index.
                        bindingKey = tableDef.Indexes["SecondaryKey"];
                    }
                    catch (Exception ex)
                    {
                        bindingKey = null;
                    }


                    // Create missing Fields and refresh definitions.
                    DataTypeEnum dbType = DataTypeEnum.dbInteger;
                    // Maps each device field's IEC type to a DAO column type, a default, an
                    // optional size and optional validation. It then checks the existing column
                    // against that and creates the column if it is missing or was dropped.
                    foreach (DeviceField field in deviceTable.fields)
                    {
                        // Reset for each field, so a value set for one field never carries over to
                        // the next.
                        string validationText = null, validationRule = null;
                        int size = 0;
                        string defaultValue = null;
                        bool allowZeroLength = false;


                        // Defaults such as "Date()", "Now()" and "Time()" are Access expressions
                        // evaluated when a row is inserted. LINT, LWORD and ULINT are stored as
                        // text columns.
                        switch (field.DataTypeIEC)
                        {
                            case DataTypeIEC.BOOL:
                                defaultValue = "false";
                                dbType = DataTypeEnum.dbBoolean;
                                break;

                            case DataTypeIEC.BYTE:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbByte;
                                break;

                            case DataTypeIEC.DATE:
                                defaultValue = "Date()";
                                dbType = DataTypeEnum.dbDate;
                                size = 0;
                                break;

                            case DataTypeIEC.DINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbLong;
                                break;

                            case DataTypeIEC.DT:
                                defaultValue = "Now()";
                                dbType = DataTypeEnum.dbDate;
                                size = 50;
                                break;

                            case DataTypeIEC.DWORD:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbLong;
                                break;

                            case DataTypeIEC.INT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbInteger;
                                break;

                            case DataTypeIEC.LINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbText;
                                break;

                            case DataTypeIEC.LREAL:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbDouble;
                                break;

                            case DataTypeIEC.LWORD:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbText;
                                break;

                            case DataTypeIEC.REAL:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbSingle;
                                break;

                            case DataTypeIEC.SINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbInteger;
                                // Access checks the rule on insert and update and shows the text
                                // as its error message.
                                validationText = field.Ident + ": Number must be between -127 and 127";
                                validationRule = "BETWEEN -127 AND 127";
                                break;

                            case DataTypeIEC.STRING:
                                defaultValue = "";
                                allowZeroLength = true;
                                dbType = DataTypeEnum.dbText;
                                // Byte length minus one gives the character count. For example,
                                // Bits = 256 gives 256 / 8 - 1 = 31 characters, which is also
                                // written back to field.Size.
                                size = field.Bits / 8 - 1;
                                field.Size = size;
                                break;

                            case DataTypeIEC.WSTRING:
                                defaultValue = "";
                                allowZeroLength = true;
                                dbType = DataTypeEnum.dbText;
                                // Two bytes per wide character. For example, Bits = 512 gives 512
                                // / 16 - 1 = 31 characters.
                                size = field.Bits / 16 - 1;
                                field.Size = size;
                                break;

                            case DataTypeIEC.TIME:
                                defaultValue = "0";
                                size = 0;
                                dbType = DataTypeEnum.dbDouble;
                                break;

                            case DataTypeIEC.TOD:
                                defaultValue = "Time()";
                                size = 0;
                                dbType = DataTypeEnum.dbDate;
                                break;

                            case DataTypeIEC.UDINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbDouble;
                                break;

                            case DataTypeIEC.UINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbLong;
                                validationText = field.Ident + ": Number must be between 0 and 65536";
                                validationRule = "BETWEEN 0 AND 65536";
                                break;

                            case DataTypeIEC.ULINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbText;
                                break;

                            case DataTypeIEC.USINT:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbByte;
                                break;

                            case DataTypeIEC.WEIGHT:
                                defaultValue = "0";
                                // dbComplexText only marks a weight here and is never used as a
                                // column type. Creation turns it into a Double column plus
                                // "_unit", "_raw" and "_kg" columns.
                                dbType = DataTypeEnum.dbComplexText;
                                break;

                            case DataTypeIEC.WORD:
                                defaultValue = "0";
                                dbType = DataTypeEnum.dbLong;
                                validationText = field.Ident + ": Number must be between 0 and 65536";
                                break;
                        }


                        // Columns are matched to device fields by name without regard to case.
                        Field dbField = dbFieldList.Find(p => p.Name.ToLower() == field.Ident.ToLower());


                        // Check if derivation of DataType changed.
                        if (dbField != null)
                        {
                            // Check if changed to dataTypeIEC.WEIGHT
                            if (dbType == DataTypeEnum.dbComplexText)
                            {
                                // A stored weight counts as intact only if its main column is
                                // Double and a "_kg" column exists. Otherwise the main column and
                                // any of its "_unit", "_raw" and "_kg" columns are dropped and
                                // built again below.
                                if (dbField.Type != (int)DataTypeEnum.dbDouble || dbFieldList.Find(p => p.Name.ToLower() == field.Ident.ToLower() + "_kg") == null)
                                {
                                    // Remove broken indexes
                                    if (bindingKey != null)
                                    {
                                        // The SecondaryKey is dropped before any column is
                                        // deleted. If it is still needed, it is rebuilt at the end
                                        // of this table.
                                        tableDef.Indexes.Delete(bindingKey.Name);
                                        bindingKey = null;
                                    }

                                    // The name is copied into a local that the lookup lambdas
                                    // capture.
                                    string fldName = field.Ident;

                                    Field kg = dbFieldList.Find(p => p.Name.ToLower() == fldName.ToLower() + "_kg");
                                    Field unit = dbFieldList.Find(p => p.Name.ToLower() == fldName.ToLower() + "_unit");
                                    Field raw = dbFieldList.Find(p => p.Name.ToLower() == fldName.ToLower() + "_raw");

                                    tableDef.Fields.Delete(fldName);
                                    // dbFieldList is updated along with each delete, so the
                                    // removal loop later does not try to delete these columns
                                    // again.
                                    dbFieldList.Remove(dbField);

                                    // A field that was no weight has no child "weight" fields yet.
                                    if (unit != null)
                                    {
                                        tableDef.Fields.Delete(fldName + "_unit");
                                        dbFieldList.Remove(unit);
                                    }

                                    if (raw != null)
                                    {
                                        tableDef.Fields.Delete(fldName + "_raw");
                                        dbFieldList.Remove(raw);
                                    }

                                    if (kg != null)
                                    {
                                        tableDef.Fields.Delete(fldName + "_kg");
                                        dbFieldList.Remove(kg);
                                    }

                                    dbField = null;
                                }
                            }
                            else // Default;
                            {
                                // Any change of stored type drops the column together with its
                                // data. For example, INT changed to DINT compares dbInteger with
                                // dbLong, and the column is recreated as Long.
                                if (dbField.Type != (int)dbType)
                                {
                                    // Remove broken indexes
                                    if (bindingKey != null)
                                    {
                                        tableDef.Indexes.Delete(bindingKey.Name);
                                        bindingKey = null;
                                    }

                                    // dbField is set to null so the creation step below builds the
                                    // column fresh.
                                    dbFieldList.Remove(dbField);
                                    tableDef.Fields.Delete(field.Ident);
                                    dbField = null;
                                }
                            }
                        }


                        // Create a new dbField.
                        if (dbField == null)
                        {
                            if (dbType == DataTypeEnum.dbComplexText)
                            {
                                // The main weight column is a Double. It is added to dbFieldList
                                // at the end of this block, not here.
                                dbField = tableDef.CreateField(field.Ident, DataTypeEnum.dbDouble);
                                tableDef.Fields.Append(dbField);

                                // Unit text of up to 3 characters with a default of "kg". Each
                                // child column is tagged with its own DataTypeIEC value so the
                                // three can be told apart.
                                dbField = tableDef.CreateField(field.Ident + "_unit", DataTypeEnum.dbText, 3);
                                dbField.DefaultValue = "kg";
                                dbField.AllowZeroLength = true;
                                dbFieldList.Add(dbField);
                                tableDef.Fields.Append(dbField);
                                dbField.Properties.Append(tableDef.CreateProperty("DataTypeIEC", DataTypeEnum.dbText, DataTypeIEC.WEIGHT_UNIT.ToString()));


                                // Memo column for the raw weight text, with a default of "*".
                                dbField = tableDef.CreateField(field.Ident + "_raw", DataTypeEnum.dbMemo);
                                dbField.DefaultValue = "*";
                                dbFieldList.Add(dbField);
                                tableDef.Fields.Append(dbField);
                                dbField.Properties.Append(tableDef.CreateProperty("DataTypeIEC", DataTypeEnum.dbText, DataTypeIEC.WEIGHT_RAW.ToString()));


                                // Weight in kilograms. SelectTableData filters weights on this
                                // column. After it, dbField is pointed back at the main column, so
                                // the settings below apply to that column.
                                dbField = tableDef.CreateField(field.Ident + "_kg", DataTypeEnum.dbDouble);
                                dbField.DefaultValue = "0";
                                dbFieldList.Add(dbField);
                                tableDef.Fields.Append(dbField);
                                dbField.Properties.Append(tableDef.CreateProperty("DataTypeIEC", DataTypeEnum.dbText, DataTypeIEC.WEIGHT_KG.ToString()));

                                // Assure added field will not be deleted.
                                dbField = tableDef.Fields[field.Ident];
                            }
                            else
                            {
                                // The size is 0 for types that don't set one, and DAO then uses
                                // the type's default size.
                                dbField = tableDef.CreateField(field.Ident, dbType, size);
                                tableDef.Fields.Append(dbField);
                            }


                            // An empty default is skipped, so STRING and WSTRING columns get no
                            // DefaultValue and rely on AllowZeroLength.
                            if (!string.IsNullOrEmpty(defaultValue))
                            {
                                dbField.DefaultValue = defaultValue;
                            }

                            if (!string.IsNullOrEmpty(validationText))
                            {
                                dbField.ValidationText = validationText;
                            }

                            if (!string.IsNullOrEmpty(validationRule))
                            {
                                dbField.ValidationRule = validationRule;
                            }

                            if (allowZeroLength)
                            {
                                dbField.AllowZeroLength = true;
                            }

                            // Every created main column gets a custom text property "DataTypeIEC"
                            // holding the name of its IEC type.
                            dbField.Properties.Append(tableDef.CreateProperty("DataTypeIEC", DataTypeEnum.dbText, field.DataTypeIEC.ToString()));

                            // Add this field in list
                            dbFieldList.Add(dbField);
                        }
                    }


                    // Find and remove deleted fields.
                    foreach (Field field in dbFieldList)
                    {

                        // Skip Primary and Wght DataType.
                        if (field.Name == primaryKeyName ||
                            field.Name.EndsWith("_unit") ||
                            field.Name.EndsWith("_raw") ||
                            field.Name.EndsWith("_kg"))
                        {
                            // Columns are skipped by name suffix alone, so weight child columns
                            // are only removed together with their parent below.
                            continue;
                        }


                        // Remove deleted field.
                        if (deviceTable.fields.Find(p => p.Ident.ToLower() == field.Name.ToLower()) == null)
                        {
                            // Remove broken indexes
                            if (bindingKey != null)
                            {
                                // The SecondaryKey is dropped before the column goes, for the same
                                // indexing reason as above.
                                tableDef.Indexes.Delete(bindingKey.Name);
                                bindingKey = null;
                            }

                            // Child weight columns are deleted before their parent. Each check
                            // uses dbFieldList, which was built before this loop.
                            if (dbFieldList.Find(p => p.Name.ToLower() == field.Name.ToLower() + "_unit") != null)
                            {
                                // Remove child "weight" field
                                tableDef.Fields.Delete(field.Name + "_unit");
                            }

                            if (dbFieldList.Find(p => p.Name.ToLower() == field.Name.ToLower() + "_raw") != null)
                            {
                                // Remove child "weight" field
                                tableDef.Fields.Delete(field.Name + "_raw");
                            }

                            // After the children, the stale column itself is deleted.
                            if (dbFieldList.Find(p => p.Name.ToLower() == field.Name.ToLower() + "_kg") != null)
                            {
                                // Remove child "weight" field
                                tableDef.Fields.Delete(field.Name + "_kg");
                            }

                            // Assure last action.
                            tableDef.Fields.Delete(field.Name);
                        }
                    }

                    // Check if "secondaryKey" is broken.
                    if (bindingKey != null)
                    {
                        // Get included field names.
                        bool containsBrokenFields = false;
                        // First check: every flagged field must be in the existing key. The Fields
                        // indexer throws for a name the index lacks.
                        foreach (DeviceField field in deviceFieldList)
                        {
                            try
                            {
                                object item = bindingKey.Fields[field.Ident];
                            }
                            catch (Exception ex)
                            {
                                containsBrokenFields = true;
                                break;
                            }
                        }


                        // Make sure
                        foreach (Field item in bindingKey.Fields)
                        {
                            // Second check: every key field must still be flagged. Together the
                            // two checks keep the key only when it covers exactly the flagged set.
                            // For example, a key on A and B with A, B and C now flagged fails the
                            // first check, so the key is rebuilt over A, B and C.
                            if (deviceFieldList.Find(p => p.Ident.ToLower() == item.Name.ToLower()) == null)
                            {
                                containsBrokenFields = true;
                                break;
                            }
                        }


                        // Delete any broken keys.
                        if (containsBrokenFields)
                        {
                            // A mismatched key is dropped here and recreated by the next step.
                            tableDef.Indexes.Delete(bindingKey.Name);
                            bindingKey = null;
                        }
                    }


                    // Create a "secondaryKey" for this table.
                    if (bindingKey == null && deviceFieldList.Count > 0)
                    {
                        // A key is built only when none survived and at least one field is
                        // flagged. A table with no flagged fields ends up with no SecondaryKey.
                        bindingKey = tableDef.CreateIndex("SecondaryKey");
                        bindingKey.Name = "SecondaryKey";
                        bindingKey.Primary = false;
                        bindingKey.Required = true;
                        bindingKey.IgnoreNulls = false;
                        // A key kept from before is not touched here. So a key that
                        // UpdateSecondaryKey made non-unique stays non-unique as long as its
                        // fields still match the flagged set.
                        bindingKey.Unique = true; // Required.

                        foreach (DeviceField field in deviceFieldList)
                        {
                            // The key's columns follow the order of the device's field list.
                            bindingKey.Fields.Append(tableDef.CreateField(field.Ident));
                        }

                        tableDef.Indexes.Append(bindingKey);
                    }
                }
                }
                finally
                {
                // We're done, close the database.
                db.Close();
                // Closing in the finally block releases the exclusive open even if a table step
                // throws. The exception then leaves the method.
                db = null;
                dbEngine = null;
                }
            }


            // Set FileSystemAccessRights.
            PermissionController pc = new PermissionController(dest);
            // Runs after every successful sync, whether the file was new or already existed.
            pc.Allow(FileSystemRights.FullControl);

            return true;
        }


        /// <summary>
        /// Get the structure of a table in the current db
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static DataColumnCollection GetTableColumns(Device device, string tableName)
        {
            // Reads column metadata only; no rows are loaded.
            lock (locker)
            {
                string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";

                // SELECT * with the table name in brackets, through the ACE OLE DB provider.
                OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [" + tableName + "]", "Provider=Microsoft.ACE.OLEDB.12.0;data source=" + dest);
                DataTable tb = new DataTable();
                tb.Locale = CultureInfo.InvariantCulture;
                // FillSchema with SchemaType.Source takes column types and keys from the source.
                // The adapter opens and closes its own connection.
                da.FillSchema(tb, SchemaType.Source);
                tb.TableName = tableName;
                da.Dispose();
                // Only the column collection is returned; the DataTable is reachable through it.
                return tb.Columns;
            }
        }


        /// <summary>
        /// Retrieve an empty datatable by "Where AutoId = -1".
        /// </summary>
        /// <param name="deviceTable"></param>
        /// <returns></returns>
        public static DataTable GetDataTable(DeviceTable deviceTable)
        {

            // Returns null on any failure, so callers must check for null.
            lock (locker)
            {
                string filename = projectPath + deviceTable.Device.Project.Name + @"\" + deviceTable.Device.GUID + @"\Data.accdb";

                OleDbConnection myConnection = null;
                try
                {
                    myConnection = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;data source=" + filename);
                    myConnection.Open();

                    var adapter = new OleDbDataAdapter();
                    var mySelectQuery = new OleDbCommand();

                    // Auto-increment columns in Access start at 1 by default, so AutoID = -1
                    // matches no row. The result has the stored table's columns but no rows.
                    var sql = "Select * From [" + deviceTable.Name + "] Where " +
                              primaryKeyName + "=-1";

                    mySelectQuery.CommandText = sql;
                    mySelectQuery.Connection = myConnection;
                    adapter.SelectCommand = mySelectQuery;

                    DataTable dataTable = new DataTable();
                    dataTable.Locale = CultureInfo.InvariantCulture;
                    // Fill runs the query on the already open connection and leaves it open; it is
                    // closed explicitly below.
                    adapter.Fill(dataTable);
                    adapter.Dispose();

                    myConnection.Close();

                    dataTable.TableName = deviceTable.Name;

                    return dataTable;
                }
                catch (Exception ex)
                {
                    // The connection is closed before null is returned.
                    if (myConnection != null)
                    {
                        myConnection.Close();
                    }
                    return null;
                }
            }
        }

        public static DataTable SelectTableData(DeviceTable deviceTable)
        {

            lock (locker)
            {
                string dest = projectPath + deviceTable.Device.Project.Name + @"\" + deviceTable.Device.GUID + @"\Data.accdb";

                OleDbConnection myConnection = null;
                try
                {
                    myConnection = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;data source=" + dest);
                    myConnection.Open();

                    var adapter = new OleDbDataAdapter();
                    var mySelectQuery = new OleDbCommand();

                    // Only fields whose ConditionType is not NONE add a term to the WHERE clause.
                    int conditionCount = deviceTable.fields.FindAll(p => p.ConditionType != ConditionType.NONE).Count;
                    string selectQuery = "Select * From [" + deviceTable.Name + "]";
                    if (conditionCount > 0)
                    {
                        selectQuery += " WHERE";
                        foreach (DeviceField field in deviceTable.fields)
                        {
                            if (field.ConditionType != ConditionType.NONE)
                            {
                                if (field.DataTypeIEC == DataTypeIEC.WEIGHT)
                                {
                                    // A weight condition is applied to the "_kg" column and
                                    // compared with the value's ValueKg.
                                    selectQuery += string.Format(" [{0}_kg] {1} ? AND", field.Ident, field.ConditionType.GetAttributeOfType<DescriptionAttribute>().Description);
                                    mySelectQuery.Parameters.AddWithValue(field.Ident + "_kg", ((Weight)field.ConditionValue).ValueKg);
                                }
                                else
                                {
                                    // The operator text is the Description attribute of the
                                    // ConditionType value. Values go in as positional "?"
                                    // parameters, so they are added in the same order as the
                                    // terms.
                                    selectQuery += string.Format(" [{0}] {1} ? AND", field.Ident, field.ConditionType.GetAttributeOfType<DescriptionAttribute>().Description);
                                    mySelectQuery.Parameters.AddWithValue(field.Ident, field.ConditionValue);
                                }
                            }
                        }
                        // Removes the trailing "AND". For example, A with ">" and B with "=" gives
                        // "Select * From [T] WHERE [A] > ? AND [B] = ? AND", which becomes "...
                        // [B] = ? " with two parameters.
                        selectQuery = selectQuery.Substring(0, selectQuery.Length - 3);
                    }

                    // Access SQL writes "not equal" as "<>", so any "!=" from a description is
                    // rewritten.
                    mySelectQuery.CommandText = selectQuery.Replace("!=", "<>");
                    mySelectQuery.Connection = myConnection;
                    adapter.SelectCommand = mySelectQuery;

                    DataTable dataTable = new DataTable();
                    dataTable.Locale = CultureInfo.InvariantCulture;
                    adapter.Fill(dataTable);
                    adapter.Dispose();

                    myConnection.Close();

                    dataTable.TableName = deviceTable.Name;

                    return dataTable;
                }
                catch (Exception ex)
                {
                    // On any failure the connection is closed and null is returned.
                    if (myConnection != null)
                    {
                        myConnection.Close();
                    }
                    return null;
                }
            }
        }


        /// <summary>
        /// Updates the database service with changes in the RecordSet.
        /// Supports Add, Edit and Delete.
        /// </summary>
        /// <param name="table"></param>
        public static int UpdateTableData(Device device, DataTable table, bool sourceAutoUpload = false)
        {

            // The whole write, including the transaction, runs under the lock.
            lock (locker)
            {
                string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";

                // GetChanges returns null when no row is in that state, which is why each block
                // checks for null.
                DataTable added = table.GetChanges(DataRowState.Added);
                DataTable deleted = table.GetChanges(DataRowState.Deleted);
                DataTable modified = table.GetChanges(DataRowState.Modified);

                DBEngine dbEngine = new DBEngine();
                var db = dbEngine.OpenDatabase(dest, Type.Missing, Type.Missing);
                // Opening a local table by name gives a table-type recordset, the kind that
                // supports Index and Seek.
                var recordset = db.OpenRecordset(table.TableName, Type.Missing, Type.Missing, Type.Missing);
                // Seek matches against AutoID through this index, and column 0 of the DataTable is
                // taken as that key.
                recordset.Index = "PrimaryKey";
                // Maps each DataTable column position to the stored field with the same ordinal.
                // Only the names are read later, so the DataTable columns must be in stored order.
                var fields = new Field[table.Columns.Count];
                for (var i = 0; i < table.Columns.Count; i++)
                {
                    fields[i] = recordset.Fields[i];
                }

                try
                {
                    // Deletes, updates and inserts below either all commit or are all rolled back.
                    dbEngine.BeginTrans();

                    // Delete
                    if (deleted != null)
                    {
                        for (var i = 0; i < deleted.Rows.Count; i++)
                        {
                            // A deleted row has no current version, so its original key is used. A
                            // key that is not found is skipped without error.
                            recordset.Seek("=", deleted.Rows[i][0, DataRowVersion.Original]);
                            if (recordset.NoMatch == false)
                            {
                                recordset.Delete();
                            }
                        }
                    }

                    // Update
                    if (modified != null)
                    {
                        for (var i = 0; i < modified.Rows.Count; i++)
                        {
                            var row = modified.Rows[i].ItemArray;

                            // A modified row is found by the current value of its first column.
                            // Rows that no longer exist are skipped.
                            recordset.Seek("=", row[0]);
                            if (recordset.NoMatch == false)
                            {
                                recordset.Edit();
                                // Starts at 1 so AutoID is never written; Jet owns that value.
                                for (var j = 1; j < row.Length; j++)
                                {
                                    recordset.Fields[fields[j].Name].Value = row[j];
                                }
                                // Writes the edited record to the table.
                                recordset.Update((int)UpdateTypeEnum.dbUpdateRegular, false);
                            }
                        }
                    }

                    // Create
                    if (added != null)
                    {
                        for (var i = 0; i < added.Rows.Count; i++)
                        {
                            var row = added.Rows[i].ItemArray;
                            // AutoID for the new record comes from the counter, and the DataTable
                            // row does not learn the assigned value.
                            recordset.AddNew();
                            for (var j = 1; j < row.Length; j++)
                            {
                                recordset.Fields[fields[j].Name].Value = row[j];
                            }
                            recordset.Update((int)UpdateTypeEnum.dbUpdateRegular, false);
                        }
                    }

                    // Commit, then release the recordset and database; the method returns 0 below.
                    dbEngine.CommitTrans(0);
                    recordset.Close();
                    recordset = null;
                    db.Close();
                    db = null;
                    dbEngine = null;

                }
                catch (Exception ex)
                {

                    // A failure without a DAO error returns its HResult, never 0 (success).
                    int returnValue = ex.HResult;
                    // The number of the first DAO error, if there is one, replaces the HResult.
                    var errors = dbEngine.Errors;
                    foreach (Error item in errors)
                    {
                        returnValue = item.Number;
                        break;
                    }

                    // Rollback undoes every change made since BeginTrans.
                    dbEngine.Rollback();
                    recordset.Close();
                    recordset = null;
                    db.Close();
                    db = null;
                    dbEngine = null;

                    return returnValue;
                }


                // 0 means every change was written and committed.
                return 0;
            }
        }

        /// <summary>
        /// Delete a table.
        /// </summary>
        /// <param name="tableIdent"></param>
        public static void DeleteTable(Device device, string tableIdent)
        {
            // Drops the named table. Any failure to delete it is ignored.
            lock (locker)
            {
                string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";
                DBEngine dbEngine = new DBEngine();
                // Opened exclusively and writable, as in the schema methods.
                Database db = dbEngine.OpenDatabase(dest, true, false);
                try
                {
                    db.TableDefs.Delete(tableIdent);
                }
                catch (Exception ex)
                {
                }

                db.Close();
                db = null;
                dbEngine = null;
            }
        }


        public static void ClearTable(Device device, string tableName)
        {
            lock (locker)
            {
                string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";
                DBEngine dbEngine = new DBEngine();
                // Removes all rows but keeps the table and its columns. Errors are ignored.
                Database db = dbEngine.OpenDatabase(dest);
                try
                {
                    // Every "]" is removed from the name before it is wrapped in brackets.
                    db.Execute("Delete * from [" + tableName.Replace("]", "") + "]");
                }
                catch (Exception ex)
                {
                }

                db.Close();
                db = null;
                dbEngine = null;
            }
        }


        /// <summary>
        /// Reports whether the named table exists in the device's database.
        /// </summary>
        public static bool TableExists(Device device, string tableName)
        {
            lock (locker)
            {
                string dest = projectPath + device.Project.Name + @"\" + device.GUID + @"\Data.accdb";
                DBEngine dbEngine = new DBEngine();
                Database db = dbEngine.OpenDatabase(dest);
                bool returnValue = false;
                try
                {
                    // The TableDefs indexer throws for an unknown name, so a missing table leaves
                    // returnValue false.
                    TableDef test = db.TableDefs[tableName];
                    if (test != null)
                    {
                        returnValue = true;
                    }
                }
                catch (Exception ex)
                {
                }

                db.Close();
                db = null;
                dbEngine = null;
                return returnValue;
            }
        }


        /// <summary>
        /// Returns the name of the key column, "AutoID", that every table is built with.
        /// </summary>
        public static string GetPrimaryKey()
        {
            return primaryKeyName;
        }
    }
}
