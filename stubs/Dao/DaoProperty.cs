// Part of the DAO engine stand-in (see DBEngine.cs): a user-defined property of a field; SQLite
// has no place for it, so it is kept with the field object only (nothing reads it back).
namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoProperty : Property
    {
        internal DaoProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        internal string Name { get; private set; }

        internal object Value { get; private set; }
    }
}
