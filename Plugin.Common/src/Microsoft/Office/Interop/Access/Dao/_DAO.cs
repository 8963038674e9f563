/*
 * Base COM interface of the DAO objects here, extended by Field, Index and Property.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("0000000A-0000-0010-8000-00AA006D2EA4")]
    public interface _DAO
    {
    }
}
