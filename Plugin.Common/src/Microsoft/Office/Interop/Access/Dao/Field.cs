/*
 * Declares the DAO Field as a COM interface for reading a column's name and type and for reading
 * and setting its value, default value, validation text and rule, zero-length rule and attribute
 * flags. Name and Type have only getters. The runtime matches it to the library's Field type by
 * its GUID and name.
 */
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    /// <summary>
    /// Member order fixes which COM slot each accessor calls, so members must not be reordered or
    /// inserted.
    /// </summary>
    [ComImport]
    [DefaultMember("Value")]
    [TypeIdentifier]
    [Guid("00000051-0000-0010-8000-00AA006D2EA4")]
    public interface Field : _DAO
    {
        Microsoft.Office.Interop.Access.Dao.Properties Properties
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        object Value
        {
            // DispId 0 makes Value the default member, matching DefaultMember, and Struct marshals
            // it as a VARIANT.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        int Attributes
        {
            get;
            [param: In]
            set;
        }

        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        short Type
        {
            get;
        }

        bool AllowZeroLength
        {
            get;
            [param: In]
            set;
        }

        string ValidationText
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string ValidationRule
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        object DefaultValue
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
