/*
 * Declares the DAO Index as a COM interface for reading and setting an index's name and its
 * unique, primary, required and ignore-nulls flags, and for reaching the fields the index covers.
 */
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    [ComImport]
    [TypeIdentifier]
    [Guid("00000059-0000-0010-8000-00AA006D2EA4")]
    public interface Index : _DAO
    {
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        bool Unique
        {
            get;
            [param: In]
            set;
        }

        bool Primary
        {
            get;
            [param: In]
            set;
        }

        bool Required
        {
            get;
            [param: In]
            set;
        }

        bool IgnoreNulls
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// DispId 0 makes Fields the index's default member, and with no setter the collection
        /// itself cannot be swapped.
        /// </summary>
        Microsoft.Office.Interop.Access.Dao.Fields Fields
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
