// Part of the DAO engine stand-in (see DBEngine.cs): the Fields collection.
using System;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoFields : DaoCollection<Field>, Fields
    {
        internal DaoFields(DBEngine engine, Action<Field> appending = null, Action<Field> deleting = null)
            : base(engine, f => f.Name, appending, deleting)
        {
        }
    }
}
