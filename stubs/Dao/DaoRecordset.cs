// Part of the DAO engine stand-in (see DBEngine.cs): a table-type recordset that seeks a record
// by an index's key and adds, edits and deletes records of one table.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoRecordset : Recordset
    {
        private readonly DaoDatabase database;
        private readonly DaoTableDef tableDef;
        private readonly DaoFields fields;
        private string index;
        private object current;
        private bool editing, adding;

        internal DaoRecordset(DaoDatabase database, DaoTableDef tableDef)
        {
            this.database = database;
            this.tableDef = tableDef;
            fields = new DaoFields(database.Engine);
            foreach (DaoField field in tableDef.Fields)
            {
                fields.Load(new DaoField(database.Engine, field.Name, field.Type, 0, field.Attributes));
            }
        }

        public string Index
        {
            get { return index; }
            set
            {
                object exists = tableDef.Indexes[value];
                index = value;
            }
        }

        public bool NoMatch { get; private set; }

        public Fields Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Fields start as null rather than their DefaultValue, as in DAO, and since no column gets
        /// a DEFAULT, a DefaultValue never reaches the new record.
        /// </summary>
        public void AddNew()
        {
            foreach (DaoField field in fields)
            {
                field.Load(null);
            }
            adding = true;
            editing = false;
        }

        public void Close()
        {
            current = null;
            adding = editing = false;
        }

        public void Delete()
        {
            database.Engine.Run(() =>
            {
                CheckCurrent();
                database.Command("DELETE FROM " + DBEngine.Quote(tableDef.Name) + " WHERE rowid = ?", current).ExecuteNonQuery();
                current = null;
            });
        }

        public void Edit()
        {
            database.Engine.Run(() =>
            {
                CheckCurrent();
                foreach (DaoField field in fields)
                {
                    field.Changed = false;
                }
                editing = true;
                adding = false;
            });
        }

        public void Seek(string Comparison, object Key1, object Key2, object Key3, object Key4, object Key5, object Key6, object Key7, object Key8, object Key9, object Key10, object Key11, object Key12, object Key13)
        {
            database.Engine.Run(() =>
            {
                // DAO's Seek also takes "<", "<=", ">=" and ">"; this stub fails on them with
                // error 3000.
                if (Comparison != "=")
                {
                    throw database.Engine.Fail(DBEngine.OtherFailure, "Seek supports the comparison \"=\" only.");
                }

                object[] keys = new[] { Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9, Key10, Key11, Key12, Key13 }.TakeWhile(k => !(k is Missing)).ToArray();
                List<Field> keyFields = tableDef.Indexes[index].Fields.Cast<Field>().Take(keys.Length).ToList();
                List<object[]> rows = database.Query("SELECT rowid, * FROM " + DBEngine.Quote(tableDef.Name) + " WHERE "
                    + string.Join(" AND ", keyFields.Select(f => DBEngine.Quote(f.Name) + " = ?")) + " LIMIT 1", keys);

                adding = editing = false;
                NoMatch = rows.Count == 0;
                current = NoMatch ? null : rows[0][0];
                int i = 1;
                foreach (DaoField field in fields)
                {
                    field.Load(NoMatch ? null : rows[0][i++]);
                }
            });
        }

        public void Update(int UpdateType = 1, bool Force = false)
        {
            database.Engine.Run(() =>
            {
                if (!adding && !editing)
                {
                    throw database.Engine.Fail(DBEngine.UpdateWithoutEdit, "Update without AddNew or Edit.");
                }

                List<DaoField> changed = fields.Cast<DaoField>().Where(f => f.Changed).ToList();
                string table = DBEngine.Quote(tableDef.Name);
                if (adding)
                {
                    database.Command(changed.Count == 0
                        ? "INSERT INTO " + table + " DEFAULT VALUES"
                        : "INSERT INTO " + table + " (" + string.Join(", ", changed.Select(f => DBEngine.Quote(f.Name))) + ") VALUES ("
                          + string.Join(", ", changed.Select(f => "?")) + ")",
                        changed.Select(f => f.Value).ToArray()).ExecuteNonQuery();
                }
                else if (changed.Count > 0)
                {
                    database.Command("UPDATE " + table + " SET " + string.Join(", ", changed.Select(f => DBEngine.Quote(f.Name) + " = ?")) + " WHERE rowid = ?",
                        changed.Select(f => f.Value).Concat(new[] { current }).ToArray()).ExecuteNonQuery();
                }
                adding = editing = false;
            });
        }

        private void CheckCurrent()
        {
            if (current == null)
            {
                throw database.Engine.Fail(DBEngine.NoCurrentRecord, "No current record.");
            }
        }
    }
}
