/*
 * Declares the DAO TableDef COM interface, adding no members to _TableDef.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("00000049-0000-0010-8000-00AA006D2EA4")]
    public interface TableDef : _TableDef
    {
    }
}
