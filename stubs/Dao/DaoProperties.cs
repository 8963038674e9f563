// Part of the DAO engine stand-in (see DBEngine.cs): the Properties collection.
using System;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoProperties : DaoCollection<Property>, Properties
    {
        internal DaoProperties(DBEngine engine, Action<Property> appending = null, Action<Property> deleting = null)
            : base(engine, p => ((DaoProperty)p).Name, appending, deleting)
        {
        }
    }
}
