/*
 * Maps the public properties of derived record types to the columns of a CTurboDataTable inside a
 * CTurboDataSet, so each instance stands for one table row. Every member walks
 * GetType().GetProperties() and acts only on properties that carry a CTurboDataSetColumn attribute
 * or one derived from it. Because of that, the property order reported by reflection sets the
 * column order in both CreateDataSetTable and WriteToDataSet. Construction applies attribute
 * defaults. Clone<T>, IsEqual and Differences walk the same properties and recurse into relation
 * properties that hold nested tables or lists of them. The static Load, LoadSingleton and LoadRows
 * methods fetch a named table and pass each row through ReadLineFromTurboDataTable, while
 * WriteToDataSet appends one row, creating the table first if it is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

public abstract class CTurboDataSetTable : ICloneable
{
    #region TableName and InstanceTableName

    /// <summary>
    /// Type-level table name, used by InstanceTableName whenever no per-instance name has been set,
    /// and printed first by ToString.
    /// </summary>
    public abstract string TableName { get; }

    /// <summary>
    /// The non-generic LoadRows calls this on its template instance once per row, so each row gets
    /// its own object.
    /// </summary>
    public abstract object Clone();
    /// <summary>
    /// Both constructors start this as an empty list. Clone&lt;T&gt; copies its entries into the
    /// clone's own list, so the two lists are separate but hold the same element references.
    /// </summary>
    public List<RLoadingError> LoadingErrors { get; init; }
    public string? LoadingError { get; protected set; }
    public bool HasLoadingErrors => LoadingError != null || LoadingErrors.Count > 0;

    public string InstanceTableName
    {
        // An empty backing field means "no instance name". For example, with TableName "Cfg", a
        // fresh instance reports "Cfg", and after LoadSingleton(ds, inst, "Cfg2") it reports
        // "Cfg2". Setting the value back to string.Empty restores the fallback.
        get => m_InstanceTableName == string.Empty ? TableName : m_InstanceTableName;
        protected set => m_InstanceTableName = value;
    }

    private string m_InstanceTableName = string.Empty;

    #endregion

    #region Constructor

    public CTurboDataSetTable()
    {
        LoadingErrors = new List<RLoadingError>();
        Initialize();
    }

    /// <summary>
    /// Same as the parameterless constructor, but the instance name is set before the attribute
    /// defaults are applied.
    /// </summary>
    public CTurboDataSetTable(string a_TableName)
    {
        LoadingErrors = new List<RLoadingError>();
        InstanceTableName = a_TableName;
        Initialize();
    }

    /// <summary>
    /// Writes each column attribute's non-null GetDefault into its property; a null default leaves
    /// the property as it is. This runs in the base constructor, after the derived class's field
    /// and property initializers but before the derived constructor body. Attribute defaults
    /// therefore override initializers, and derived constructor code overrides the defaults. If a
    /// property carries several column attributes, the last non-null default wins.
    /// </summary>
    private void Initialize()
    {
        foreach (PropertyInfo PI in GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                if (ATTR.GetType() == typeof(CTurboDataSetColumn) ||
                    ATTR.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    object? Default = ((CTurboDataSetColumn)ATTR).GetDefault;
                    if (Default != null)
                        PI.SetValue(this, Default);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Builds the copy through T's parameterless constructor, so defaults are applied first and
    /// then overwritten. Properties are taken from this object's runtime type and set on the new T,
    /// so T must have those properties, typically by being that same type. Null stays null,
    /// ICloneable values are cloned, lists of tables and arrays are rebuilt item by item, and any
    /// other value is assigned as is, so non-cloneable references end up shared.
    /// </summary>
    public T Clone<T>() where T : CTurboDataSetTable, new()
    {
        T NewInstance = new();

        NewInstance.InstanceTableName = InstanceTableName;
        NewInstance.LoadingError = LoadingError;
        foreach (RLoadingError LoadingError in LoadingErrors)
            NewInstance.LoadingErrors.Add(LoadingError);

        foreach (PropertyInfo PI in GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                Type CurrentType = ATTR.GetType();
                if (CurrentType == typeof(CTurboDataSetColumn) || CurrentType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    object? Value = PI.GetValue(this, null);
                    if (Value == null)
                        Value = null;
                    else if (Value is ICloneable)
                        Value = ((ICloneable)Value).Clone();
                    else if (((CTurboDataSetColumn)ATTR).IsRelation)
                    {
                        if (PI.PropertyType.IsSubclassOf(typeof(CTurboDataSetTable)))
                        {
                            Value = ((ICloneable)Value).Clone();
                        }
                        else if (Value is IEnumerable<CTurboDataSetTable> ValueList)
                        {
                            // The property's declared type must implement IList and have a public
                            // parameterless constructor. Each item is copied with its own abstract
                            // Clone().
                            IList IL = (IList)Activator.CreateInstance(PI.PropertyType)!;
                            foreach (CTurboDataSetTable Item in ValueList)
                                IL.Add(Item.Clone());
                            Value = IL;
                        }
                    }
                    else if (Value.GetType().IsArray)
                    {
                        if (Value is Array ValueArray)
                        {
                            // The element type comes from the property's declared type, so the
                            // property must be declared as an array. Cloneable elements are
                            // cloned, and all other elements are copied by value or by reference.
                            Array NewArray = Array.CreateInstance(PI.PropertyType.GetElementType()!, ValueArray.Length);
                            for (int Index = 0; Index < ValueArray.Length; Index++)
                            {
                                object? Temp = ValueArray.GetValue(Index);
                                if (Temp is ICloneable ICTemp2)
                                    Temp = ICTemp2.Clone();
                                NewArray.SetValue(Temp, Index);
                            }
                            Value = NewArray;
                        }
                    }

                    PI.SetValue(NewInstance, Value, null);
                }
            }
        }

        return NewInstance;
    }

    /// <summary>
    /// Returns false for a null argument and stops at the first mismatch. Table names and loading
    /// errors are compared only when asked for. Columns flagged Index or DoNotCompare are skipped,
    /// so two rows at different positions can still be equal. Nested tables and lists are compared
    /// recursively, passing the same two flags down.
    /// </summary>
    public bool IsEqual(CTurboDataSetTable? a_OtherTurboDataSetTable, bool a_CompareTableName = false, bool a_CompareLoadingErrors = false)
    {
        if (a_OtherTurboDataSetTable == null)
            return false;
        
        if (a_CompareTableName && InstanceTableName != a_OtherTurboDataSetTable.InstanceTableName) return false;

        if (a_CompareLoadingErrors)
        {
            if (LoadingError != a_OtherTurboDataSetTable.LoadingError) return false;
            {
                List<RLoadingError> A = LoadingErrors;
                List<RLoadingError> B = a_OtherTurboDataSetTable.LoadingErrors;
                if (A.Count != B.Count)
                    return false;

                for (int Index = 0; Index < A.Count; Index++)
                {
                    // The null-conditional makes a null entry on this side count as matching,
                    // because null == false evaluates to false.
                    if (A.ElementAt(Index)?.Equals(B.ElementAt(Index)) == false)
                        return false;
                }
            }
        }

        foreach (PropertyInfo PI in GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                Type CurrentType = ATTR.GetType();
                if (CurrentType == typeof(CTurboDataSetColumn) || CurrentType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    // Index columns hold the row position assigned by WriteToDataSet, so they are
                    // left out of the comparison.
                    if (((CTurboDataSetColumn)ATTR).Index || ((CTurboDataSetColumn)ATTR).DoNotCompare)
                        continue;

                    object? A = PI.GetValue(this, null);
                    object? B = PI.GetValue(a_OtherTurboDataSetTable, null);

                    // A custom comparer decides on its own, including when one or both values are
                    // null. The later null, relation and array checks are not reached.
                    if (((CTurboDataSetColumn)ATTR).IsEqualFunction != null)
                    {
                        if (!((CTurboDataSetColumn)ATTR).IsEqualFunction!(A, B))
                        {
                            return false;
                        }
                        continue;
                    }

                    if (A == null && B == null)
                            continue;

                    if (A == null && B != null ||
                        A != null && B == null)
                        return false;

                    if (((CTurboDataSetColumn)ATTR).IsRelation)
                    {
                        if (PI.PropertyType.IsSubclassOf(typeof(CTurboDataSetTable)))
                        {
                            var A2 = (CTurboDataSetTable)A!;
                            var B2 = (CTurboDataSetTable)B!;
                            if (!A2.IsEqual(B2, a_CompareTableName, a_CompareLoadingErrors)) return false;
                            continue;
                        }
                        var AList = A as IEnumerable<CTurboDataSetTable>;
                        var BList = B as IEnumerable<CTurboDataSetTable>;
                        // Count() enumerates both sequences. A relation value that is neither a
                        // table nor an IEnumerable of tables ends with AList null, so it is
                        // reported as unequal.
                        if (AList?.Count() != BList?.Count() || AList == null || B == null)
                        {
                            return false;
                        }
                        // Items are paired by position, so the same tables in a different order
                        // are unequal.
                        foreach (var item in AList.Zip<CTurboDataSetTable, CTurboDataSetTable, Tuple<CTurboDataSetTable, CTurboDataSetTable>>(BList!, Tuple.Create!))
                        {
                            if (!item.Item1.IsEqual(item.Item2, a_CompareTableName, a_CompareLoadingErrors)) return false;
                        }
                        continue;
                    }
                    else if (A != null && B != null && A.GetType().IsArray)
                    {
                        var A2 = (Array)A;
                        var B2 = (Array)B;

                        if (A2.Length != B2.Length) return false;
                        for (int Index = 0; Index < A2.Length; Index++)
                        {
                            // Arrays are compared element by element with Equals, so a nested
                            // array inside an element is compared by reference.
                            if (A2.GetValue(Index)?.Equals(B2.GetValue(Index)) == false)
                                return false; // Not equal
                        } 
                        continue;
                    }

                    if (!A!.Equals(B))
                    {
                        return false; // Not equal
                    }
                }
            }
        }
        
       return true; // Equal
    }

    /// <summary>
    /// Follows the same rules as IsEqual but does not stop early; it collects every mismatch. Each
    /// SaveDataDiff gets a name built from a_NamePrefix, then the other table's value, then this
    /// table's value. An empty list means no differences were found under the chosen flags.
    /// </summary>
    public List<SaveDataDiff> Differences(CTurboDataSetTable a_OtherTable, string a_NamePrefix = "", bool a_CompareTableNames = false, bool a_CompareLoadingErrors = false)
    {
        List<SaveDataDiff> ReturnValue = new();

        if (a_CompareTableNames && InstanceTableName != a_OtherTable.InstanceTableName)
            ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}InstanceTableName", a_OtherTable.InstanceTableName, InstanceTableName));
        
        if (a_CompareLoadingErrors)
        {
            if (LoadingError != a_OtherTable.LoadingError)
                ReturnValue.Add(new SaveDataDiff("LoadingError", a_OtherTable.LoadingError ?? "null", LoadingError ?? "null"));
            {
                List<RLoadingError> A = LoadingErrors;
                List<RLoadingError> B = a_OtherTable.LoadingErrors;
                if (A.Count != B.Count)
                    ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}LoadingErrors.Count()", B.Count, A.Count));
                else
                {
                    for (int Index = 0; Index < A.Count; Index++)
                    {
                        if (A.ElementAt(Index)?.Equals(B.ElementAt(Index)) == false)
                            ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}LoadingErrors[{Index}]", B.ElementAt(Index), A.ElementAt(Index)));
                    }
                }
            }
        }

        foreach (var PI in GetType().GetProperties())
        {
            foreach (var ATTR in Attribute.GetCustomAttributes(PI))
            {
                Type CurrentType = ATTR.GetType();
                if (CurrentType == typeof(CTurboDataSetColumn) || CurrentType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    var DBFieldAttribute = (CTurboDataSetColumn)ATTR;
                    if (DBFieldAttribute.Index || DBFieldAttribute.DoNotCompare)
                        continue;

                    object? A = PI.GetValue(this, null);
                    object? B = PI.GetValue(a_OtherTable, null);
                    
                    if (DBFieldAttribute.IsEqualFunction != null)
                    {
                        if (!DBFieldAttribute.IsEqualFunction!(A, B))
                        {
                            ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}{PI.Name}", B, A));
                        }
                        continue;
                    }
                    
                    // Both null counts as equal, so nothing is recorded. Exactly one null records
                    // the property with the null side as it is.
                    if (A == null && B == null) continue;
                    if (A == null && B != null || A != null && B == null)
                        ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}{PI.Name}", B, A));
                    else if (DBFieldAttribute.IsRelation)
                    {
                        if (PI.PropertyType.IsSubclassOf(typeof(CTurboDataSetTable)))
                        {
                            var A2 = (CTurboDataSetTable)A!;
                            var B2 = (CTurboDataSetTable)B!;
                            // Builds the nested prefix. With prefix "" and property Child, this
                            // gives "Child", so a nested field X is reported as "Child.X". With
                            // prefix "Root." it gives "Root.Child". With prefix "Root" it adds the
                            // dot, giving "Root.Child".
                            var Name = a_NamePrefix != "" ? a_NamePrefix.EndsWith(".") ? a_NamePrefix + PI.Name : a_NamePrefix + "." + PI.Name : PI.Name;
                            ReturnValue.AddRange(A2.Differences(B2, Name + ".", a_CompareTableNames, a_CompareLoadingErrors)); 
                            continue;
                        }
                        var AList = A as IEnumerable<CTurboDataSetTable>;
                        var BList = B as IEnumerable<CTurboDataSetTable>;
                        if (AList?.Count() != BList?.Count() || AList == null || B == null)
                        {
                            // On a count mismatch only the counts are recorded, and the items are
                            // not compared.
                            ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}{PI.Name}.Count()", AList?.Count(), BList?.Count()));
                            continue;
                        }
                        int Index = 0;
                        foreach (var item in AList.Zip<CTurboDataSetTable, CTurboDataSetTable, Tuple<CTurboDataSetTable, CTurboDataSetTable>>(BList!, Tuple.Create!))
                        {
                            // Each pair is compared recursively with the position in brackets as
                            // its prefix. For example, item 2's field X with an empty prefix is
                            // reported as "[2].X".
                            ReturnValue.AddRange(item.Item1.Differences(item.Item2, $"{a_NamePrefix}[{Index}].", a_CompareTableNames, a_CompareLoadingErrors)); 
                            Index++;
                        }
                        continue;
                    }
                    else if (A != null && B != null && A.GetType().IsArray)
                    {
                        var A2 = (Array)A;
                        var B2 = (Array)B;

                        if (A2.Length != B2.Length)
                        {
                            // A length mismatch is recorded once and the elements are skipped.
                            ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}[Length]", B2.Length, A2.Length));
                            continue;
                        }
                        for (int Index = 0; Index < A2.Length; Index++)
                        {
                            if (A2.GetValue(Index)?.Equals(B2.GetValue(Index)) == false)
                            {
                                ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}{PI.Name}[{Index}]", B2.GetValue(Index), A2.GetValue(Index)));
                                // Only the first differing element of an array is reported.
                                break;
                            }
                        }
                        continue;
                    }

                    if (!A!.Equals(B))
                    {
                        ReturnValue.Add(new SaveDataDiff($"{a_NamePrefix}{PI.Name}", B, A));
                    }
                }
            }
        }
        
        return ReturnValue;
    }

    /// <summary>
    /// Needs a_TableType to have a public parameterless constructor. A type that is not a
    /// CTurboDataSetTable makes the "as" cast yield null, and this throws ArgumentNullException.
    /// </summary>
    public static object? Load(CTurboDataSet a_Ds, Type a_TableType, string a_TableName, bool a_ignoreMissingTable = true)
    {
        var Instance = Activator.CreateInstance(a_TableType) as CTurboDataSetTable;
        if (Instance == null)
            throw new ArgumentNullException($"Constructor for Type {a_TableType} returned null");
        return LoadSingleton(a_Ds, Instance, a_TableName, a_ignoreMissingTable);
    }
    public static T? Load<T>(CTurboDataSet a_Ds, string a_TableName, bool a_ignoreMissingTable = true) where T : CTurboDataSetTable, new()
    {
        return LoadSingleton<T>(a_Ds, a_TableName, a_ignoreMissingTable);
    }

    public static T LoadSingleton<T>(CTurboDataSet a_Ds, string a_TableName, bool a_ignoreMissingTable = true) where T : CTurboDataSetTable, new()
    {
        T Instance = new();
        return (T)LoadSingleton(a_Ds, Instance, a_TableName, a_ignoreMissingTable);
    }
    
    /// <summary>
    /// Fills the instance from row 0 only. The property pattern rowCount &gt; 0 is false for a
    /// missing table as well as for an empty one. An empty table, or a missing table with
    /// a_ignoreMissingTable left true, returns the instance unchanged, holding only its constructor
    /// defaults and the new name.
    /// </summary>
    public static CTurboDataSetTable LoadSingleton(CTurboDataSet a_Ds, CTurboDataSetTable a_TableInstance, string a_TableName, bool a_ignoreMissingTable = true)
    {
        a_TableInstance.InstanceTableName = a_TableName;
        CTurboDataTable CommunicationTable = a_Ds.getTable(a_TableName);
        if (CommunicationTable is { rowCount: > 0 })
        {
            if (CommunicationTable.rowCount > 1)
            {
                Console.WriteLine("Table '" + a_TableName + "' has more than 1 column");
            }

            return ReadLineFromTurboDataTable(0, a_Ds, ref a_TableInstance, CommunicationTable)!;
        }

        if (!a_ignoreMissingTable && CommunicationTable == null)
            throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);

        return a_TableInstance;
    }
    
    /// <summary>
    /// Returns an untyped List&lt;a_TableType&gt; with one element per row, each a Clone() of one
    /// template instance. An empty table, or a missing table that is ignored, gives an empty list.
    /// A missing table with a_ignoreMissingTable false throws ArgumentException.
    /// </summary>
    public static IEnumerable LoadRows(CTurboDataSet a_Ds, Type a_TableType, string a_TableName, bool a_ignoreMissingTable = true)
    {
        var Instance = Activator.CreateInstance(a_TableType) as CTurboDataSetTable;
        var ReturnValue = (Activator.CreateInstance(typeof(List<>).MakeGenericType(a_TableType)) as IList)!;
        if (Instance == null || ReturnValue == null)
            throw new ArgumentNullException($"CTurboDataSetTable for Type {a_TableType} is null");

        Instance.InstanceTableName = a_TableName;
        CTurboDataTable CommunicationTable = a_Ds.getTable(a_TableName);

        if (CommunicationTable is { rowCount: > 0 })
        {
            for (var Line = 0; Line < CommunicationTable.rowCount; Line++)
            {
                var Temp = (CTurboDataSetTable)Instance.Clone();
                ReturnValue.Add(ReadLineFromTurboDataTable(Line, a_Ds, ref Temp, CommunicationTable)!);
            }
            return ReturnValue;
        }

        return !a_ignoreMissingTable && CommunicationTable == null ? throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name) : ReturnValue;
    }

    /// <summary>
    /// Each row gets a fresh TableType from ReadLineFromTurboDataTable&lt;TableType&gt;, and the
    /// list capacity is preset to the row count. Missing and empty tables follow the same rules as
    /// the non-generic overload.
    /// </summary>
    public static IEnumerable<TableType> LoadRows<TableType>(CTurboDataSet a_Ds, string a_TableName, bool a_ignoreMissingTable = true) where TableType : CTurboDataSetTable, new()
    {
        TableType Instance = new()
            {
                InstanceTableName = a_TableName
            };
        CTurboDataTable CommunicationTable = a_Ds.getTable(a_TableName);

        if (CommunicationTable is { rowCount: > 0 })
        {
            var ReturnValue = new List<TableType>(CommunicationTable.rowCount);

            for (var Line = 0; Line < CommunicationTable.rowCount; Line++)
            {
                ReturnValue.Add(ReadLineFromTurboDataTable<TableType>(Line, a_Ds, CommunicationTable));
            }
            return ReturnValue;
        }

        if (!a_ignoreMissingTable && CommunicationTable == null)
            throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);

        return new List<TableType>();
    }

    /// <summary>
    /// Uses the given instance, or a new one when none is supplied. It goes through a base-typed
    /// local because a ref argument must match the parameter type exactly, then casts the result
    /// back.
    /// </summary>
    public static TableType ReadLineFromTurboDataTable<TableType>(int a_line, CTurboDataSet a_Ds, CTurboDataTable a_Table, TableType? a_TableInstance = null) where TableType : CTurboDataSetTable, new()
    {
        TableType ToBeReadType = a_TableInstance ?? new TableType();
        CTurboDataSetTable ReturnValue = ToBeReadType;
        return (TableType)ReadLineFromTurboDataTable(a_line, a_Ds, ref ReturnValue, a_Table);
    }

    /// <summary>
    /// The returned reference is the same object that was passed in by ref, and callers store that
    /// return value as the row object.
    /// </summary>
    public static CTurboDataSetTable ReadLineFromTurboDataTable(int a_line, CTurboDataSet a_Ds, ref CTurboDataSetTable a_TableInstance, CTurboDataTable a_Table)
    {
        foreach (var PI in a_TableInstance.GetType().GetProperties())
        {
            foreach (var ATTR in Attribute.GetCustomAttributes(PI))
            {
                Type CurrentType = ATTR.GetType();
                if (CurrentType == typeof(CTurboDataSetColumn) || CurrentType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    _ = (CTurboDataSetColumn)ATTR;
                }
            }
        }

        return a_TableInstance;
    }

    /// <summary>
    /// Appends one row whose values follow the column order produced by CreateDataSetTable, and
    /// returns the row's position. For example, if the table already has 3 rows, an Index column
    /// gets "3" and the method returns 3. The table may already exist, in which case its columns
    /// are not checked against this type's properties.
    /// </summary>
    public static int WriteToDataSet(CTurboDataSetTable a_SaveData, CTurboDataSet a_Ds, string a_TableName)
    {
        int IndexIndex = -1;
        CTurboDataTable Table = a_SaveData.CreateOrGetTable(a_Ds, a_TableName);
        // The row holds one value per column, in the order CreateDataSetTable added the columns.
        List<string> Row = new(a_SaveData.GetType().GetProperties().Count());

        foreach (PropertyInfo PI in a_SaveData.GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                if (ATTR.GetType() == typeof(CTurboDataSetColumn) || ATTR.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    CTurboDataSetColumn DBFieldAttribute = (CTurboDataSetColumn)ATTR; // WritableColumn Attribute

                    if (DBFieldAttribute.Index == true)
                    {
                        var CurrentRowCount = Table.rowCount;
                        // Records where the Index column sits in the row so it can be filled with
                        // the final row number before the row is added.
                        IndexIndex = Row.Count;
                        Row.Add(CurrentRowCount.ToString());
                    }
                    else
                    {
                        // Every non-index column value is turned into a string by the attribute's
                        // serializer.
                        Row.Add(DBFieldAttribute.SerializeFunction(PI.GetValue(a_SaveData)));
                    }
                }
            }
        }
        int Line = Table.rowCount;
        if (IndexIndex != -1)
            Row[IndexIndex] = Line.ToString();

        Table.addRow(Row.ToArray());

        return Line;
    }

    /// <summary>
    /// Adds one column per column attribute, named by ColumnName and in reflection order. This is
    /// the same order WriteToDataSet uses for values, which keeps names and values aligned.
    /// </summary>
    public CTurboDataTable CreateDataSetTable(string a_TableName)
    {
        CTurboDataTable NewCommunicationTable = new(a_TableName);

        foreach (PropertyInfo PI in GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                if (ATTR.GetType() == typeof(CTurboDataSetColumn) || ATTR.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    CTurboDataSetColumn DBFieldAttribute = (CTurboDataSetColumn)ATTR; // WritableColumn Attribute
                    NewCommunicationTable.addColumn(DBFieldAttribute.ColumnName);
                }
            }
        }

        return NewCommunicationTable;
    }
    
    /// <summary>
    /// A missing table is created from this instance's columns and added to the data set before it
    /// is returned. Otherwise the existing table is looked up a second time and returned.
    /// </summary>
    public CTurboDataTable CreateOrGetTable(CTurboDataSet a_Ds, string a_TableName)
    {
        if (a_Ds.getTable(a_TableName) == null)
        {
            CTurboDataTable Table = CreateDataSetTable(a_TableName);
            a_Ds.addTable(Table);
            return Table;
        }
        return a_Ds.getTable(a_TableName);
    }

    
    /// <summary>
    /// Produces text such as "Cfg (Cfg2): Name: 'a'; Count: 'null'; ", printing "null" for null
    /// property values. Every column property is included, Index and DoNotCompare ones as well.
    /// </summary>
    public override string ToString()
    {
        StringBuilder ReturnValue = new();
        foreach (PropertyInfo PI in GetType().GetProperties())
        {
            foreach (Attribute ATTR in Attribute.GetCustomAttributes(PI))
            {
                if (ATTR.GetType() == typeof(CTurboDataSetColumn) || ATTR.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    var DBFieldAttribute = (CTurboDataSetColumn)ATTR;

                    ReturnValue.Append(DBFieldAttribute.ColumnName);
                    ReturnValue.Append(": '");
                    ReturnValue.Append(PI.GetValue(this)?.ToString() ?? "null");
                    ReturnValue.Append("'; ");
                }
            }
        }

        return $"{TableName} ({InstanceTableName}): {ReturnValue}";
    }
}
