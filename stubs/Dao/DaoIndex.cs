// Part of the DAO engine stand-in (see DBEngine.cs): an index of a table, an SQLite index named
// "<table>$<index>" (SQLite's index names are per database, DAO's per table).
namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoIndex : Index
    {
        internal DaoIndex(DBEngine engine, string name)
        {
            Name = name;
            Fields = new DaoFields(engine);
        }

        public string Name { get; set; }

        public bool Unique { get; set; }

        public bool Primary { get; set; }

        public bool Required { get; set; }

        public bool IgnoreNulls { get; set; }

        public Fields Fields { get; private set; }
    }
}
