/*
 * Declares the DAO base collection COM interface, here with no members.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("000000A0-0000-0010-8000-00AA006D2EA4")]
    public interface _Collection
    {
    }
}
