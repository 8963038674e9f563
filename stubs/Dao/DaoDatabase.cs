// Part of the DAO engine stand-in (see DBEngine.cs): an open database file (an SQLite connection).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoDatabase : Database
    {
        private readonly SqliteConnection connection;

        internal DaoDatabase(DBEngine engine, SqliteConnection connection)
        {
            Engine = engine;
            this.connection = connection;
        }

        internal DBEngine Engine { get; private set; }

        public TableDefs TableDefs
        {
            get
            {
                return Engine.Run(() =>
                {
                    DaoTableDefs tableDefs = new DaoTableDefs(Engine,
                        t => ((DaoTableDef)t).Create(),
                        t => Command("DROP TABLE " + DBEngine.Quote(((DaoTableDef)t).Name)).ExecuteNonQuery());
                    foreach (object[] table in Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!'"))
                    {
                        tableDefs.Load(new DaoTableDef(this, (string)table[0], true));
                    }
                    return tableDefs;
                });
            }
        }

        public void Close()
        {
            connection.Close();
            Engine.Closed(this);
        }

        public void Execute(string Query, object Options)
        {
            // Access SQL's "Delete * from" is SQLite's "DELETE FROM".
            Engine.Run(() => Command(Regex.Replace(Query, @"^\s*delete\s+\*\s+from\b", "DELETE FROM", RegexOptions.IgnoreCase)).ExecuteNonQuery());
        }

        public TableDef CreateTableDef(object Name, object Attributes, object SourceTableName, object Connect)
        {
            return new DaoTableDef(this, Name as string, false);
        }

        /// <summary>
        /// Type, Options and LockEdit are ignored and Name must be a table: DAO also opens a query
        /// or an SQL statement, which here fails with error 3265.
        /// </summary>
        public Recordset OpenRecordset(string Name, object Type, object Options, object LockEdit)
        {
            return Engine.Run(() => new DaoRecordset(this, (DaoTableDef)TableDefs[Name]));
        }

        /// <summary>
        /// A command whose ? parameters take the values in order.
        /// </summary>
        internal SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, connection);
            foreach (object value in values)
            {
                command.Parameters.Add(new SqliteParameter { Value = value });
            }
            return command;
        }

        internal List<object[]> Query(string sql, params object[] values)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteDataReader reader = Command(sql, values).ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
