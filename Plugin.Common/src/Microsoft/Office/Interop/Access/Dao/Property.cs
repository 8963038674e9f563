/*
 * Declares the DAO Property COM interface, with no members beyond _DAO.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("00000027-0000-0010-8000-00AA006D2EA4")]
    public interface Property : _DAO
    {
    }
}
