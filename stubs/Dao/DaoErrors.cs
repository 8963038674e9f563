// Part of the DAO engine stand-in (see DBEngine.cs): the errors of the last failing call.
namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoErrors : DaoCollection<Error>, Errors
    {
        internal DaoErrors(DBEngine engine)
            : base(engine, e => null, null, null)
        {
        }
    }
}
