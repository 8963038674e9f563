// Part of the DAO engine stand-in (see DBEngine.cs): a table definition; once appended to
// TableDefs (or read from the file), appending or deleting its fields and indexes alters the
// SQLite table at once.
using System;
using System.Linq;
using System.Reflection;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoTableDef : TableDef
    {
        private readonly DaoDatabase database;
        private readonly DaoFields fields;
        private readonly DaoIndexes indexes;
        private bool created;

        internal DaoTableDef(DaoDatabase database, string name, bool created)
        {
            this.database = database;
            this.created = created;
            Name = name;
            fields = new DaoFields(database.Engine,
                f => Alter("ALTER TABLE " + DBEngine.Quote(Name) + " ADD COLUMN " + ((DaoField)f).ColumnDefinition()),
                f => Alter("ALTER TABLE " + DBEngine.Quote(Name) + " DROP COLUMN " + DBEngine.Quote(f.Name)));
            indexes = new DaoIndexes(database.Engine,
                i => Alter(IndexDefinition(i)),
                i => Alter("DROP INDEX " + DBEngine.Quote(Name + "$" + i.Name)));

            if (created)
            {
                foreach (object[] column in database.Query("PRAGMA table_info(" + DBEngine.Quote(Name) + ")"))
                {
                    // table_info: cid, name, type, notnull, dflt_value, pk
                    bool autoID = Convert.ToInt32(column[5]) == 1 && string.Equals((string)column[2], "INTEGER", StringComparison.OrdinalIgnoreCase);
                    fields.Load(new DaoField(database.Engine, (string)column[1], DaoField.TypeOf((string)column[2]), 0, autoID ? (int)FieldAttributeEnum.dbAutoIncrField : 0));
                }
                foreach (object[] index in database.Query("PRAGMA index_list(" + DBEngine.Quote(Name) + ")"))
                {
                    // index_list: seq, name, unique, origin, partial
                    string indexName = (string)index[1];
                    if (!indexName.StartsWith(Name + "$", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Only the name, Unique and fields of an index read back from the file are
                    // restored; Primary, Required and IgnoreNulls stay false, unlike DAO, which
                    // reports them as stored.
                    DaoIndex daoIndex = new DaoIndex(database.Engine, indexName.Substring(Name.Length + 1));
                    daoIndex.Unique = Convert.ToInt32(index[2]) == 1;
                    foreach (object[] column in database.Query("PRAGMA index_info(" + DBEngine.Quote(indexName) + ")"))
                    {
                        // index_info: seqno, cid, name
                        ((DaoFields)daoIndex.Fields).Load(new DaoField(database.Engine, (string)column[2], 0, 0, 0));
                    }
                    indexes.Load(daoIndex);
                }
            }
        }

        internal string Name { get; private set; }

        public Fields Fields
        {
            get { return fields; }
        }

        public Indexes Indexes
        {
            get { return indexes; }
        }

        public Field CreateField(object Name, object Type, object Size)
        {
            return new DaoField(database.Engine, Name as string, Type == null || Type is Missing ? (short)0 : Convert.ToInt16(Type), Size == null || Size is Missing ? 0 : Convert.ToInt32(Size), 0);
        }

        public Index CreateIndex(object Name)
        {
            return new DaoIndex(database.Engine, Name as string);
        }

        public Property CreateProperty(object Name, object Type, object Value, object DDL)
        {
            return new DaoProperty(Name as string, Value);
        }

        /// <summary>
        /// Creates the table with its fields and indexes (TableDefs.Append).
        /// </summary>
        internal void Create()
        {
            database.Command("CREATE TABLE " + DBEngine.Quote(Name) + " (" + string.Join(", ", fields.Cast<DaoField>().Select(f => f.ColumnDefinition())) + ")").ExecuteNonQuery();
            created = true;
            foreach (Index index in indexes)
            {
                Alter(IndexDefinition(index));
            }
        }

        private string IndexDefinition(Index index)
        {
            // A Primary index becomes only a unique index here, not the table's primary key as in
            // DAO.
            return "CREATE " + (index.Unique || index.Primary ? "UNIQUE " : "") + "INDEX " + DBEngine.Quote(Name + "$" + index.Name)
                + " ON " + DBEngine.Quote(Name) + " (" + string.Join(", ", index.Fields.Cast<Field>().Select(f => DBEngine.Quote(f.Name))) + ")";
        }

        private void Alter(string sql)
        {
            if (created)
            {
                database.Command(sql).ExecuteNonQuery();
            }
        }
    }
}
