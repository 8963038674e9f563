// Part of the DAO engine stand-in (see DBEngine.cs): one error of a failing call.
namespace Microsoft.Office.Interop.Access.Dao
{
    internal class DaoError : Error
    {
        internal DaoError(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }
}
