// Stand-in for System.Data.OleDb's OleDbConnection with the Access (ACE) provider, which is not
// on this machine: it opens the "data source" file of the connection string with SQLite through
// Mono.Data.Sqlite (see stubs/Dao/DBEngine.cs). Declared in Plugin.Common, it binds in
// DatabaseFactory before System.Data.OleDb. Only the members DatabaseFactory calls.
using System.Data.Common;
using Microsoft.Office.Interop.Access.Dao;
using Mono.Data.Sqlite;

namespace Plugin.Common
{
    public class OleDbConnection
    {
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Connection = DBEngine.Connection((string)builder["data source"], false);
        }

        internal SqliteConnection Connection { get; private set; }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }
    }
}
