/*
 * Declares a DAO collection COM interface that extends _Collection and adds no members.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("000000A2-0000-0010-8000-00AA006D2EA4")]
    public interface _DynaCollection : _Collection
    {
    }
}
