/*
 * Declares the DAO COM types used to create, open, query, edit and compact Access database files,
 * together with the enum of field data types. Each interface is a COM import that is matched by
 * its GUID to the DAO type of the same identity, and the DAO engine carries out its members. A
 * typical path starts at the engine, which opens or creates a Database. The Database holds table
 * definitions, runs SQL and opens Recordsets, whose Fields are changed between AddNew or Edit and
 * Update.
 */
namespace Microsoft.Office.Interop.Access.Dao {
  using System.Runtime.InteropServices;
  using System;
  
  
  /// <summary>
  /// DataType.
  /// </summary>
  [System.Runtime.InteropServices.TypeIdentifier(@"4ac9e1da-5bad-4ac7-86e3-24f4cdceca28", "Microsoft.Office.Interop.Access.Dao.DataTypeEnum")]
  [System.Runtime.InteropServices.GuidAttribute("A692012E-5124-3B74-8929-14ECB6AA5D57")]
  public enum DataTypeEnum {
    
    /// <summary>
    /// The values are plain ints, so casting an int that has no name here, such as 13 or 24, still
    /// compiles and runs but matches none of these members; this first one is the Yes/No type.
    /// </summary>
    dbBoolean = 1,
    
    /// <summary>
    /// Unsigned 8-bit whole number, 0 to 255.
    /// </summary>
    dbByte = 2,
    
    /// <summary>
    /// Signed 16-bit whole number, -32,768 to 32,767, which is narrower than a .NET int despite the
    /// name.
    /// </summary>
    dbInteger = 3,
    
    /// <summary>
    /// Signed 32-bit whole number, the same range as a .NET int.
    /// </summary>
    dbLong = 4,
    
    /// <summary>
    /// Money value held as fixed-point with four decimal places, so sums avoid the rounding drift
    /// of the floating types that follow.
    /// </summary>
    dbCurrency = 5,
    
    /// <summary>
    /// 32-bit floating point, like a .NET float.
    /// </summary>
    dbSingle = 6,
    
    /// <summary>
    /// 64-bit floating point, like a .NET double.
    /// </summary>
    dbDouble = 7,
    
    /// <summary>
    /// Date and time value, which the engine keeps as a floating-point day count.
    /// </summary>
    dbDate = 8,
    
    /// <summary>
    /// Binary data of limited length, unlike the long binary type below.
    /// </summary>
    dbBinary = 9,
    
    /// <summary>
    /// Variable-length text holding at most 255 characters in an Access table.
    /// </summary>
    dbText = 10,
    
    /// <summary>
    /// Large binary data, such as an OLE object, with no short length limit.
    /// </summary>
    dbLongBinary = 11,
    
    /// <summary>
    /// Long text for values longer than the 255 characters that the text type allows.
    /// </summary>
    dbMemo = 12,
    
    /// <summary>
    /// Sixteen-byte globally unique identifier; codes 13 and 14 are skipped, so these values do not
    /// form one unbroken range.
    /// </summary>
    dbGUID = 15,
    
    /// <summary>
    /// Signed 64-bit whole number, the same range as a .NET long.
    /// </summary>
    dbBigInt = 16,
    
    /// <summary>
    /// Variable-length binary data.
    /// </summary>
    dbVarBinary = 17,
    
    /// <summary>
    /// Fixed-length text.
    /// </summary>
    dbChar = 18,
    
    /// <summary>
    /// Exact numeric value with a set precision and scale.
    /// </summary>
    dbNumeric = 19,
    
    /// <summary>
    /// Exact decimal value with a set precision and scale, the counterpart of a .NET decimal.
    /// </summary>
    dbDecimal = 20,
    
    /// <summary>
    /// Floating-point number.
    /// </summary>
    dbFloat = 21,
    
    /// <summary>
    /// Time-of-day value.
    /// </summary>
    dbTime = 22,
    
    /// <summary>
    /// Combined date and time; no code follows until 101, so 24 to 100 have no name.
    /// </summary>
    dbTimeStamp = 23,
    
    /// <summary>
    /// Attachment field that stores files inside the record; this code and the complex codes below
    /// exist only in the newer .accdb file format.
    /// </summary>
    dbAttachment = 101,
    
    /// <summary>
    /// From here on, each complex code is a multivalued field whose elements have the matching
    /// scalar type; a field of this type holds several bytes in one row.
    /// </summary>
    dbComplexByte = 102,
    
    /// <summary>
    /// Multivalued field of 16-bit integers.
    /// </summary>
    dbComplexInteger = 103,
    
    /// <summary>
    /// Multivalued field of 32-bit integers.
    /// </summary>
    dbComplexLong = 104,
    
    /// <summary>
    /// A complex code is not its scalar code plus 100: dbComplexByte 102 pairs with dbByte 2, but
    /// this 105 pairs with dbSingle 6.
    /// </summary>
    dbComplexSingle = 105,
    
    /// <summary>
    /// Multivalued field of doubles, paired with dbDouble 7.
    /// </summary>
    dbComplexDouble = 106,
    
    /// <summary>
    /// Multivalued field of GUIDs, paired with dbGUID 15.
    /// </summary>
    dbComplexGUID = 107,
    
    /// <summary>
    /// Multivalued field of exact decimals, paired with dbDecimal 20.
    /// </summary>
    dbComplexDecimal = 108,
    
    /// <summary>
    /// Multivalued field of text values, paired with dbText 10.
    /// </summary>
    dbComplexText = 109,
  }
  
  /// <summary>
  /// Database.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Reflection.DefaultMemberAttribute("TableDefs")]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000071-0000-0010-8000-00AA006D2EA4")]
  public interface Database : Microsoft.Office.Interop.Access.Dao._DAO {
    /// <summary>
    /// Database.TableDefs.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.TableDefs TableDefs {
      // Dispatch id 0 makes this the default value of a Database, which matches its DefaultMember
      // attribute; a definition made with CreateTableDef becomes a real table only once it is
      // appended to this collection.
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    
    /// <summary>
    /// Database.Close.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809358)]
    void Close();
    
    /// <summary>
    /// Database.Execute.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809359)]
    void Execute([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Query, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Options);
    
    /// <summary>
    /// Database.CreateTableDef.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809363)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.Office.Interop.Access.Dao.TableDef CreateTableDef([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Attributes, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object SourceTableName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Connect);
    
    /// <summary>
    /// Database.OpenRecordset.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809383)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.Office.Interop.Access.Dao.Recordset OpenRecordset([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Type, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Options, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object LockEdit);
  }
  
  /// <summary>
  /// Error.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Reflection.DefaultMemberAttribute("Description")]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000023-0000-0010-8000-00AA006D2EA4")]
  public interface Error {
    /// <summary>
    /// Error.Number.
    /// </summary>
    int Number {
      // Numeric code of one DAO error; the engine's Errors list holds one such entry for each
      // error raised by the most recent failing DAO call, and in .NET that failure itself arrives
      // as a COMException.
      [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
      get;
    }
  }
  
  /// <summary>
  /// Errors.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Reflection.DefaultMemberAttribute("Item")]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000025-0000-0010-8000-00AA006D2EA4")]
  public interface Errors : Microsoft.Office.Interop.Access.Dao._Collection, System.Collections.IEnumerable {
    /// <summary>
    /// Errors.GetEnumerator.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(-4)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    new System.Collections.IEnumerator GetEnumerator();
  }
  
  /// <summary>
  /// Fields.
  /// </summary>
  /// <remarks>
  /// Note that access to the following member(s) is limited:
  /// Fields.Item
  /// The access type is get; it cannot be changed.
  /// </remarks>
  [System.Runtime.InteropServices.ComImport()]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000053-0000-0010-8000-00AA006D2EA4")]
  public interface Fields : Microsoft.Office.Interop.Access.Dao._DynaCollection, Microsoft.Office.Interop.Access.Dao._Collection, System.Collections.IEnumerable {
    /// <summary>
    /// Fields.GetEnumerator.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(-4)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    new System.Collections.IEnumerator GetEnumerator();
    
    /// <summary>
    /// Fields.Append.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
    void Append([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.InteropServices.InAttribute()] object Object);
    
    /// <summary>
    /// Fields.Delete.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809345)]
    void Delete([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name);
    
    /// <summary>
    /// Fields.Item.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.Field this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] object Item] {
      // The key is passed as a VARIANT, so a field can be found by name or by zero-based position,
      // and an unknown name makes DAO raise an error. Fields appended to a table definition become
      // part of the table only when that definition is itself appended.
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
  }
  
  /// <summary>
  /// Indexes.
  /// </summary>
  /// <remarks>
  /// Note that access to the following member(s) is limited:
  /// Indexes.Item
  /// The access type is get; it cannot be changed.
  /// </remarks>
  [System.Runtime.InteropServices.ComImport()]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("0000005B-0000-0010-8000-00AA006D2EA4")]
  public interface Indexes : Microsoft.Office.Interop.Access.Dao._DynaCollection, Microsoft.Office.Interop.Access.Dao._Collection, System.Collections.IEnumerable {
    /// <summary>
    /// Indexes.Append.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
    void Append([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.InteropServices.InAttribute()] object Object);
    
    /// <summary>
    /// Indexes.Delete.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809345)]
    void Delete([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name);
    
    /// <summary>
    /// Indexes.Item.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.Index this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] object Item] {
      // Looks up an index by name or by position, as the field collection does; an index must
      // exist here before a Recordset's Index property can choose it for Seek.
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
  }
  
  /// <summary>
  /// Properties.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Reflection.DefaultMemberAttribute("Item")]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000029-0000-0010-8000-00AA006D2EA4")]
  public interface Properties : Microsoft.Office.Interop.Access.Dao._DynaCollection, Microsoft.Office.Interop.Access.Dao._Collection, System.Collections.IEnumerable {
    /// <summary>
    /// Properties.Append.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
    void Append([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.InteropServices.InAttribute()] object Object);
  }
  
  /// <summary>
  /// Recordset.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Reflection.DefaultMemberAttribute("Fields")]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000031-0000-0010-8000-00AA006D2EA4")]
  public interface Recordset : Microsoft.Office.Interop.Access.Dao._DAO {
    /// <summary>
    /// Recordset.Index.
    /// </summary>
    string Index {
      // Name of the index that Seek searches. It applies only to table-type recordsets and must be
      // set before Seek, because Seek compares its keys with this index's fields in order.
      [System.Runtime.InteropServices.DispIdAttribute(107)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
      get;
      // Setting a name that is not in the table's Indexes collection makes DAO raise an error at
      // this point, not at the later Seek.
      [System.Runtime.InteropServices.DispIdAttribute(107)]
      [param: System.Runtime.InteropServices.InAttribute()]
      [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
      set;
    }
    
    /// <summary>
    /// Recordset.NoMatch.
    /// </summary>
    bool NoMatch {
      // True after a Seek that found no record, and the current record is then undefined, so check
      // this before reading Fields; for example, Seek("=", 42) on an index with no key 42 sets it
      // to true.
      [System.Runtime.InteropServices.DispIdAttribute(112)]
      get;
    }
    
    /// <summary>
    /// Recordset.Fields.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.Fields Fields {
      // Default member of the recordset, giving the current record's fields. Values may be written
      // only between AddNew or Edit and Update; moving off the record or closing before Update
      // throws the change away.
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    
    /// <summary>
    /// Recordset.AddNew.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(132)]
    void AddNew();
    
    /// <summary>
    /// Recordset.Close.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(133)]
    void Close();
    
    /// <summary>
    /// Recordset.Delete.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(135)]
    void Delete();
    
    /// <summary>
    /// Recordset.Edit.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(136)]
    void Edit();
    
    /// <summary>
    /// Recordset.Seek.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(145)]
    void Seek([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Comparison, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] object Key1, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key2, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key3, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key4, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key5, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key6, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key7, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key8, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key9, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key10, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key11, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key12, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Key13);
    
    /// <summary>
    /// Recordset.Update.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(168)]
    void Update([System.Runtime.InteropServices.InAttribute()] int UpdateType = 1, [System.Runtime.InteropServices.InAttribute()] bool Force = false);
  }
  
  /// <summary>
  /// TableDefs.
  /// </summary>
  /// <remarks>
  /// Note that access to the following member(s) is limited:
  /// TableDefs.Item
  /// The access type is get; it cannot be changed.
  /// </remarks>
  [System.Runtime.InteropServices.ComImport()]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("0000004B-0000-0010-8000-00AA006D2EA4")]
  public interface TableDefs : Microsoft.Office.Interop.Access.Dao._DynaCollection, Microsoft.Office.Interop.Access.Dao._Collection, System.Collections.IEnumerable {
    /// <summary>
    /// TableDefs.Append.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
    void Append([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IDispatch)] [System.Runtime.InteropServices.InAttribute()] object Object);
    
    /// <summary>
    /// TableDefs.Delete.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809345)]
    void Delete([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name);
    
    /// <summary>
    /// TableDefs.Item.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.TableDef this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] object Item] {
      // Looks up a table definition by name or by zero-based position; Delete removes the table
      // with that name from the file, its data included.
      [System.Runtime.InteropServices.DispIdAttribute(0)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
  }
  
  /// <summary>
  /// _DBEngine.
  /// </summary>
  [System.Runtime.InteropServices.ComImport()]
  [System.Runtime.InteropServices.TypeIdentifier()]
  [System.Runtime.InteropServices.GuidAttribute("00000021-0000-0010-8000-00AA006D2EA4")]
  [System.Reflection.DefaultMemberAttribute("Workspaces")]
  public interface _DBEngine : Microsoft.Office.Interop.Access.Dao._DAO {
    /// <summary>
    /// _DBEngine.Errors.
    /// </summary>
    Microsoft.Office.Interop.Access.Dao.Errors Errors {
      // The list is replaced on each failing DAO call, so read it right after the failure; foreach
      // works over it because the custom marshaler on GetEnumerator wraps the COM enumerator found
      // under the standard dispatch id -4. BeginTrans, CommitTrans and Rollback below act on the
      // engine's default workspace, and Rollback undoes every change made since BeginTrans.
      // CompactDatabase writes a compacted copy to DstName, which must not exist yet, from a
      // source file that nobody has open.
      [System.Runtime.InteropServices.DispIdAttribute(1610809352)]
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    
    /// <summary>
    /// _DBEngine.CompactDatabase.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809354)]
    void CompactDatabase([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string SrcName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string DstName, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object DstLocale, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Options, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object SrcLocale);
    
    /// <summary>
    /// _DBEngine.OpenDatabase.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809358)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.Office.Interop.Access.Dao.Database OpenDatabase([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Options, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object ReadOnly, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Connect);
    
    /// <summary>
    /// _DBEngine.CreateDatabase.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809359)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    Microsoft.Office.Interop.Access.Dao.Database CreateDatabase([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Name, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string Locale, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object Option);
    
    /// <summary>
    /// _DBEngine.FreeLocks.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809360)]
    void FreeLocks();
    
    /// <summary>
    /// _DBEngine.BeginTrans.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809361)]
    void BeginTrans();
    
    /// <summary>
    /// _DBEngine.CommitTrans.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809362)]
    void CommitTrans([System.Runtime.InteropServices.InAttribute()] int Option = 0);
    
    /// <summary>
    /// _DBEngine.Rollback.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1610809363)]
    void Rollback();
  }
}
