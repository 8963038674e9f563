/*
 * Declares the COM interface of a DAO table definition, so managed code can read a table's fields
 * and indexes and create new fields, indexes and properties on the COM object behind it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Access.Dao
{
    /// <summary>
    /// ComImport with TypeIdentifier makes this an embedded interop type, which the runtime matches
    /// to the library's interface by its Guid, so the Guid must not change.
    /// </summary>
    [ComImport]
    [DefaultMember("Fields")]
    [TypeIdentifier]
    [Guid("00000049-0000-0010-8000-00AA006D2EA4")]
    public interface _TableDef : _DAO
    {
        Microsoft.Office.Interop.Access.Dao.Fields Fields
        {
            // DispId 0 is the COM default member, which agrees with the DefaultMember attribute on
            // the interface.
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        Microsoft.Office.Interop.Access.Dao.Indexes Indexes
        {
            [DispId(1610809361)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Each optional object argument is marshalled as a VARIANT, and an omitted one is passed
        /// as Missing so the COM method applies its own default.
        /// </summary>
        [DispId(1610809364)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Access.Dao.Field CreateField(
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Name,
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Type,
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Size);

        [DispId(1610809365)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Access.Dao.Index CreateIndex(
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Name);

        [DispId(1610809366)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Access.Dao.Property CreateProperty(
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Name,
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Type,
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Value,
            [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object DDL);
    }
}
