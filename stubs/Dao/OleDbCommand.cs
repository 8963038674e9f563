// Stand-in for System.Data.OleDb's OleDbCommand (see OleDbConnection.cs): an SQLite command,
// whose ? parameters bind by position as OLE DB's do.
using Mono.Data.Sqlite;

namespace Plugin.Common
{
    public class OleDbCommand
    {
        private OleDbConnection connection;

        public OleDbCommand()
        {
            Command = new SqliteCommand();
        }

        internal SqliteCommand Command { get; private set; }

        public string CommandText
        {
            get { return Command.CommandText; }
            set { Command.CommandText = value; }
        }

        public OleDbConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                Command.Connection = value.Connection;
            }
        }

        public SqliteParameterCollection Parameters
        {
            get { return Command.Parameters; }
        }
    }
}
