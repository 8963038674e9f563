// Stand-in for System.Data.OleDb's OleDbDataAdapter (see OleDbConnection.cs): fills a DataTable,
// or its schema, from an SQLite query.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace Plugin.Common
{
    /// <summary>
    /// Hands Fill, FillSchema and Dispose to an inner SQLite adapter whose SelectCommand follows
    /// this one's; unlike OleDbDataAdapter, setting SelectCommand to null throws.
    /// </summary>
    public class OleDbDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter adapter = new SqliteDataAdapter();
        private OleDbCommand selectCommand;

        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new OleDbCommand { CommandText = selectCommandText, Connection = new OleDbConnection(selectConnectionString) };
        }

        public OleDbCommand SelectCommand
        {
            get { return selectCommand; }
            set
            {
                selectCommand = value;
                adapter.SelectCommand = value.Command;
            }
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }

        public DataTable FillSchema(DataTable dataTable, SchemaType schemaType)
        {
            return adapter.FillSchema(dataTable, schemaType);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
