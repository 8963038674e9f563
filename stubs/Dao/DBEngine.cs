// Stand-in for the Access database engine (DAO's DBEngine), which is not on this machine: it
// creates, opens and compacts a device's database file, which is an SQLite file here, through
// Mono's Mono.Data.Sqlite. Only the members DatabaseFactory calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace Microsoft.Office.Interop.Access.Dao
{
    public class DBEngine : _DBEngine
    {
        // Error numbers the callers read from Errors (3022 is the duplicate key they look for).
        internal const int OtherFailure = 3000;
        internal const int UpdateWithoutEdit = 3020;
        internal const int NoCurrentRecord = 3021;
        internal const int DuplicateKey = 3022;
        internal const int FileNotFound = 3024;
        internal const int DatabaseExists = 3204;
        internal const int ItemNotFound = 3265;

        private readonly List<DaoDatabase> databases = new List<DaoDatabase>();
        private DaoErrors errors;

        public DBEngine()
        {
            errors = new DaoErrors(this);
        }

        public Errors Errors
        {
            get { return errors; }
        }

        public void CompactDatabase(string SrcName, string DstName, [Optional] object DstLocale, [Optional] object Options, [Optional] object SrcLocale)
        {
            Run(() =>
            {
                if (File.Exists(FilePath(DstName)))
                {
                    throw Fail(DatabaseExists, "Database already exists.");
                }
                if (!File.Exists(FilePath(SrcName)))
                {
                    throw Fail(FileNotFound, "Could not find file '" + SrcName + "'.");
                }

                using (SqliteConnection connection = Connection(SrcName, false))
                {
                    connection.Open();
                    SqliteCommand command = new SqliteCommand("VACUUM INTO ?", connection);
                    command.Parameters.Add(new SqliteParameter { Value = FilePath(DstName) });
                    command.ExecuteNonQuery();
                }
            });
        }

        public Database OpenDatabase(string Name, [Optional] object Options, [Optional] object ReadOnly, [Optional] object Connect)
        {
            return Run(() =>
            {
                if (!File.Exists(FilePath(Name)))
                {
                    throw Fail(FileNotFound, "Could not find file '" + Name + "'.");
                }
                return Open(Name, false);
            });
        }

        public Database CreateDatabase(string Name, string Locale, [Optional] object Option)
        {
            return Run(() =>
            {
                if (File.Exists(FilePath(Name)))
                {
                    throw Fail(DatabaseExists, "Database already exists.");
                }
                return Open(Name, true);
            });
        }

        public void FreeLocks()
        {
            // SQLite holds no read locks between statements outside a transaction: nothing to free.
        }

        public void BeginTrans()
        {
            Run(() => databases.ForEach(db => db.Command("BEGIN").ExecuteNonQuery()));
        }

        public void CommitTrans(int Option = 0)
        {
            Run(() => databases.ForEach(db => db.Command("COMMIT").ExecuteNonQuery()));
        }

        public void Rollback()
        {
            Run(() => databases.ForEach(db => db.Command("ROLLBACK").ExecuteNonQuery()));
        }

        private Database Open(string name, bool create)
        {
            SqliteConnection connection = Connection(name, create);
            connection.Open();
            DaoDatabase db = new DaoDatabase(this, connection);
            databases.Add(db);
            return db;
        }

        internal void Closed(DaoDatabase db)
        {
            databases.Remove(db);
        }

        /// <summary>
        /// The SQLite connection of a file named with the code's Windows path.
        /// </summary>
        internal static SqliteConnection Connection(string name, bool create)
        {
            return new SqliteConnection("Data Source=" + FilePath(name) + (create ? "" : ";FailIfMissing=True"));
        }

        /// <summary>
        /// The native SQLite library sees no MONO_IOMAP: hand it the path with this system's separator.
        /// </summary>
        internal static string FilePath(string name)
        {
            return name.Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        internal void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>
        /// Runs one DAO call: a failure replaces Errors and arrives as a COMException, as from DAO.
        /// </summary>
        internal T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (COMException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SqliteException sqlite = ex as SqliteException;
                bool duplicate = sqlite != null && sqlite.ErrorCode == SQLiteErrorCode.Constraint && sqlite.Message.Contains("UNIQUE");
                throw Fail(duplicate ? DuplicateKey : OtherFailure, ex.Message);
            }
        }

        internal COMException Fail(int number, string message)
        {
            errors = new DaoErrors(this);
            errors.Load(new DaoError(number));
            return new COMException(message, unchecked((int)0x800A0000) | number);
        }
    }
}
