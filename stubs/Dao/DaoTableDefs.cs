// Part of the DAO engine stand-in (see DBEngine.cs): the TableDefs collection.
using System;

namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoTableDefs : DaoCollection<TableDef>, TableDefs
    {
        internal DaoTableDefs(DBEngine engine, Action<TableDef> appending = null, Action<TableDef> deleting = null)
            : base(engine, t => ((DaoTableDef)t).Name, appending, deleting)
        {
        }
    }
}
