// Part of the DAO engine stand-in (see DBEngine.cs): the Indexes collection.
using System;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoIndexes : DaoCollection<Index>, Indexes
    {
        internal DaoIndexes(DBEngine engine, Action<Index> appending = null, Action<Index> deleting = null)
            : base(engine, i => i.Name, appending, deleting)
        {
        }
    }
}
