/*
 * Maps objects implementing ITurboDataSetTable to rows of a CTurboDataSet and back, using
 * reflection over public properties that carry CTurboDataSetColumn attributes. IterateColumns
 * finds those properties once per instance and caches them, and Initialize, Clone, IsEqual and
 * Differences all walk that cached list. Loading runs from LoadRow or LoadRows into
 * ReadLineFromTurboDataTable, which lets each column attribute fill its own property, records
 * failures in LoadingErrors and then calls AfterInitialize. Writing runs from Copy or CopyTables
 * through WriteToDataSet to SerializeTable, which creates the target table's columns on first use
 * and appends one row per object. SerializeTable remembers the row index per table name and data
 * set, so repeated writes of the same object return the earlier row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

public static class ITurboDataSetTableProvider
{
    private static Dictionary<int, Dictionary<int, Dictionary<string, int>>> CachedObjects =
        new Dictionary<int, Dictionary<int, Dictionary<string, int>>>();

    /// <summary>
    /// Prefers the name the instance was loaded or saved under and falls back to the TableName
    /// property when none was set. Clone, IsEqual, Differences and ToString all read the name
    /// through this method.
    /// </summary>
    public static string GetInstanceTableName(this ITurboDataSetTable table)
    {
        if (table.InstanceTableName == null)
        {
            return table.TableName;
        }

        return table.InstanceTableName;
    }

    /// <summary>
    /// Checks if a TurboDataSetTable has errors while loading itself
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    public static bool HasLoadingErrors(this ITurboDataSetTable table)
    {
        // Either a single LoadingError or any entry in LoadingErrors counts as an error.
        // ReadLineFromTurboDataTable adds one entry to the list for each column whose loader
        // throws.
        return table.LoadingError != null || table.LoadingErrors.Count > 0;
    }

    /// <summary>
    /// Yields one ColumnInfo for each CTurboDataSetColumn attribute (subclasses included, through
    /// the `is` test) found on a public property. A property with two such attributes yields two
    /// entries.
    /// </summary>
    public static IEnumerable<ITurboDataSetTable.ColumnInfo> IterateColumns(this ITurboDataSetTable table)
    {
        // Later enumerations replay the list stored on the instance and skip reflection. The cache
        // belongs to each object, not to its type.
        if (table.CachedColumnInfos != null)
        {
            foreach (var columnInfo in table.CachedColumnInfos)
            {
                yield return columnInfo;
            }
        }
        else
        {
            // The empty list is stored before the first yield, so any enumeration that starts
            // afterwards takes the cached branch.
            table.CachedColumnInfos = new List<ITurboDataSetTable.ColumnInfo>();
            foreach (PropertyInfo prop in table.GetType().GetProperties())
            {
                foreach (Attribute attr in prop.GetCustomAttributes())
                {
                    if (attr is CTurboDataSetColumn ca)
                    {
                        var columnInfo = new ITurboDataSetTable.ColumnInfo(prop, ca);
                        table.CachedColumnInfos.Add(columnInfo);
                        yield return columnInfo;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each column's declared Default into its property. Columns whose default is the
    /// DefaultNotSet marker keep whatever the constructor set.
    /// </summary>
    public static void Initialize(this ITurboDataSetTable table)
    {
        foreach (var nfo in IterateColumns(table))
        {
            var def = nfo.ColumnAttribute.Default;
            if (def is not CTurboDataSetColumn.DefaultNotSet)
            {
                try
                {
                    // SetValue throws ArgumentException when the default's type does not fit the
                    // property, for example a string default on an int property. The message is
                    // printed and the exception rethrown, so initialization stops at that column.
                    nfo.PropertyInfo.SetValue(table, def);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                    throw;
                }
            }
        }
    }

    /// <summary>Creates a new TurboDataSetTable with the same properties and values</summary>
    /// <returns></returns>
    public static T Clone<T>(this ITurboDataSetTable table) where T : ITurboDataSetTable, new()
    {
        // Needs a public parameterless constructor. The fresh object is filled by the overload
        // below.
        var clone = new T();
        return Clone(table, clone);
    }

    /// <summary>Creates a new TurboDataSetTable with the same properties and values</summary>
    /// <returns></returns>
    public static T Clone<T>(this ITurboDataSetTable table, T a_EmptyInstance) where T : ITurboDataSetTable
    {
        // The name is copied only when the target already has a non-null InstanceTableName. A
        // target whose name is null keeps null.
        if (a_EmptyInstance.InstanceTableName != null)
        {
            a_EmptyInstance.InstanceTableName = table.GetInstanceTableName();
        }

        // Error entries are appended to the target's existing list rather than replacing it, so a
        // target that already holds errors ends up with both sets.
        a_EmptyInstance.LoadingError = table.LoadingError;
        foreach (RLoadingError error in table.LoadingErrors)
        {
            a_EmptyInstance.LoadingErrors.Add(error);
        }

        // Each column value is handled by kind. Null stays null, ICloneable values are cloned,
        // relation collections are rebuilt element by element, and arrays are copied into a new
        // array. Any other value is assigned as is, so a mutable object of that kind ends up
        // shared by both instances.
        foreach (var columnInfo in table.IterateColumns())
        {
            var val = columnInfo.PropertyInfo.GetValue(table);
            if (val != null)
            {
                if (val is ICloneable cloneable)
                {
                    val = cloneable.Clone();
                }
                else if (columnInfo.ColumnAttribute.IsRelation)
                {
                    if (columnInfo.PropertyInfo.PropertyType.IsSubclassOf(typeof(ITurboDataSetTable)))
                    {
                        val = ((ICloneable)val).Clone();
                    }
                    else if (val is IEnumerable<ITurboDataSetTable> turboRel)
                    {
                        // The new collection is created from the property's declared type. That
                        // type must be a concrete class with a parameterless constructor that
                        // implements IList, such as List<T>, or CreateInstance or the cast throws.
                        var list = (IList)Activator.CreateInstance(columnInfo.PropertyInfo.PropertyType)!;
                        foreach (ITurboDataSetTable subTable in turboRel)
                        {
                            // Each element is replaced by the result of its own Clone(), so the
                            // new list holds copies rather than the source's sub-tables.
                            list.Add(subTable.Clone());
                        }

                        val = list;
                    }
                }
                else if (val.GetType().IsArray)
                {
                    if (val is Array valArray)
                    {
                        // The element type comes from the declared property type. An int[] of
                        // length 3 becomes a new int[3], and since Int32 is not ICloneable the
                        // values are copied directly; elements that are ICloneable are cloned one
                        // by one.
                        var arr = Array.CreateInstance(columnInfo.PropertyInfo.PropertyType.GetElementType()!,
                            valArray.Length);
                        for (int i = 0; i < valArray.Length; i++)
                        {
                            var item = valArray.GetValue(i);
                            if (item is ICloneable cl)
                            {
                                item = cl.Clone();
                            }

                            arr.SetValue(item, i);
                        }

                        val = arr;
                    }
                }
            }

            // This runs for null values too, so a null in the source overwrites whatever default
            // the target held.
            columnInfo.PropertyInfo.SetValue(a_EmptyInstance, val);
        }

        return a_EmptyInstance;
    }

    /// <summary>
    /// With instance-call syntax, C# binds to object.Equals(object), because instance methods take
    /// precedence over extensions. Called as a static method, this forwards to IsEqual with default
    /// flags, and an argument that is not a table becomes null and yields false.
    /// </summary>
    public static bool Equals(this ITurboDataSetTable table, object obj)
    {
        return table.IsEqual(obj as ITurboDataSetTable);
    }

    /// <summary>
    /// Checks if 2 ITurboDataSetTables are equal.
    /// It compares all values except those with the Index or DoNotCompare CTurboDataSetColumn Attributes
    /// </summary>
    /// <param name="a_OtherTurboDataSetTable"></param>
    /// <returns></returns>
    public static bool IsEqual(
        this ITurboDataSetTable table,
        ITurboDataSetTable? a_OtherTurboDataSetTable,
        bool a_CompareTableName = false,
        bool a_CompareLoadingErrors = false)
    {
        // A null other table is never equal, even when this table's values are all null.
        if (a_OtherTurboDataSetTable == null)
        {
            return false;
        }

        if (a_CompareTableName && table.GetInstanceTableName() != a_OtherTurboDataSetTable.GetInstanceTableName())
        {
            return false;
        }

        if (a_CompareLoadingErrors)
        {
            // Compared with the != operator of the declared LoadingError type.
            if (table.LoadingError != a_OtherTurboDataSetTable.LoadingError)
            {
                return false;
            }

            // The full count and element check runs once when either table has errors, so the
            // result depends only on the two lists.
            if (table.LoadingErrors.Count > 0 || a_OtherTurboDataSetTable.LoadingErrors.Count > 0)
            {
                var loadingErrorsSelf = table.LoadingErrors;
                var loadingErrorsOther = a_OtherTurboDataSetTable.LoadingErrors;
                if (loadingErrorsSelf.Count != loadingErrorsOther.Count)
                {
                    return false;
                }

                for (int i = 0; i < loadingErrorsSelf.Count; i++)
                {
                    // `!x?.Equals(y)` is null when the own element is null, and null == true is
                    // false. A null element on this side therefore never counts as a mismatch.
                    if (!loadingErrorsSelf.ElementAt(i)?.Equals(loadingErrorsOther.ElementAt(i)) == true)
                    {
                        return false;
                    }
                }
            }
        }

        // Columns marked Index or DoNotCompare are skipped entirely, so two tables differing only
        // in their row index compare equal.
        foreach (var columnInfo in table.IterateColumns())
        {
            if (!columnInfo.ColumnAttribute.Index && !columnInfo.ColumnAttribute.DoNotCompare)
            {
                var selfVal = columnInfo.PropertyInfo.GetValue(table);
                var otherVal = columnInfo.PropertyInfo.GetValue(a_OtherTurboDataSetTable);
                // A column's own IsEqualFunction has the final say, including when one or both
                // values are null; the null checks below are not applied to it.
                if (columnInfo.ColumnAttribute.IsEqualFunction != null)
                {
                    if (columnInfo.ColumnAttribute.IsEqualFunction.Invoke(selfVal, otherVal))
                    {
                        continue;
                    }

                    return false;
                }

                // Both null counts as equal; exactly one null counts as different.
                if (!(selfVal == null && otherVal == null))
                {
                    if (selfVal == null && otherVal != null || selfVal != null && otherVal == null)
                    {
                        return false;
                    }
#pragma warning restore CS8604 // Possible null reference argument.
                    if (columnInfo.ColumnAttribute.IsRelation)
                    {
                        // A single related table is compared recursively, passing the same name
                        // and error flags down.
                        if (selfVal is ITurboDataSetTable selfDs)
                        {
                            var otherDs = (ITurboDataSetTable)otherVal;
                            if (selfDs.IsEqual(otherDs, a_CompareTableName, a_CompareLoadingErrors))
                            {
                                continue;
                            }

                            return false;
                        }

                        // Any other relation value must be an IEnumerable<ITurboDataSetTable>. If
                        // it is not, selfList is null and the column counts as different. Count()
                        // enumerates each sequence once here.
                        var selfList = selfVal as System.Collections.Generic.IEnumerable<ITurboDataSetTable>;
                        var otherList = otherVal as System.Collections.Generic.IEnumerable<ITurboDataSetTable>;
                        if (selfList?.Count() != otherList?.Count() || selfList == null || otherVal == null)
                        {
                            return false;
                        }
#pragma warning disable CS8604 // Possible null reference argument.
                        // Zip pairs elements by position, so the same tables in a different order
                        // are unequal.
                        foreach (var tuple in selfList.Zip(otherList))
                        {
                            if (!tuple.Item1.IsEqual(tuple.Item2, a_CompareTableName, a_CompareLoadingErrors))
                            {
                                return false;
                            }
                        }
                    }
                    else if (selfVal is Array selfArr && otherVal is Array otherArr)
                    {
                        if (selfArr.Length != otherArr.Length)
                        {
                            return false;
                        }

                        for (int i = 0; i < selfArr.Length; i++)
                        {
                            // As with the errors above, a null element on this side gives null
                            // rather than false and never causes a mismatch.
                            if (selfArr.GetValue(i)?.Equals(otherArr.GetValue(i)) == false)
                            {
                                return false;
                            }
                        }
                    }
                    else if (!selfVal.Equals(otherVal))
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Compares 2 ITurboDataSetTables and returns a list of differences of all values except those with the Index or DoNotCompare CTurboDataSetColumn Attributes
    /// </summary>
    /// <param name="table"></param>
    /// <param name="a_OtherTable"></param>
    /// <returns></returns>
    public static List<SaveDataDiff> Differences(this ITurboDataSetTable table, ITurboDataSetTable a_OtherTable,
        string a_NamePrefix = "",
        bool a_CompareTableNames = false,
        bool a_CompareLoadingErrors = false)
    {
        // Walks the same checks as IsEqual, but records a SaveDataDiff instead of returning at the
        // first difference. Most entries pass the other table's value before this table's.
        List<SaveDataDiff> resultList = new List<SaveDataDiff>();
        if (a_CompareTableNames && table.GetInstanceTableName() != a_OtherTable.GetInstanceTableName())
        {
            // The name entry uses the prefix, so differences in nested tables can be told apart.
            resultList.Add(new SaveDataDiff(a_NamePrefix + "InstanceTableName", a_OtherTable.GetInstanceTableName(),
                table.GetInstanceTableName()));
        }

        if (a_CompareLoadingErrors)
        {
            if (table.LoadingError != a_OtherTable.LoadingError)
            {
                // This entry carries no prefix. Null errors are shown as the text "null" so the
                // diff never holds a null here.
                resultList.Add(new SaveDataDiff("LoadingError", a_OtherTable.LoadingError ?? "null",
                    table.LoadingError ?? "null"));
            }

            if (table.LoadingErrors.Count > 0 || a_OtherTable.LoadingErrors.Count > 0)
            {
                var loadingErrorsSelf = table.LoadingErrors;
                var loadingErrorsOther = a_OtherTable.LoadingErrors;
                // A count mismatch produces one entry and skips the per-element check, since
                // positions would not line up.
                if (loadingErrorsSelf.Count != loadingErrorsOther.Count)
                {
                    resultList.Add(new SaveDataDiff(a_NamePrefix + " LoadingErrors.Count()", loadingErrorsOther.Count,
                        loadingErrorsSelf.Count));
                }
                else
                {
                    for (int i = 0; i < loadingErrorsSelf.Count; i++)
                    {
                        // As in IsEqual, a null element on this side is never reported.
                        if (!loadingErrorsSelf.ElementAt(i)?.Equals(loadingErrorsOther.ElementAt(i)) == true)
                        {
                            resultList.Add(new SaveDataDiff(a_NamePrefix + $" LoadingErrors[{i}]",
                                loadingErrorsOther.ElementAt(i), loadingErrorsSelf.ElementAt(i)));
                        }
                    }
                }
            }
        }

        foreach (var columnInfo in table.IterateColumns())
        {
            var attr = columnInfo.ColumnAttribute;
            var info = columnInfo.PropertyInfo;
            if (!attr.Index && !attr.DoNotCompare)
            {
                var selfVal = info.GetValue(table);
                var otherVal = info.GetValue(a_OtherTable);
                if (attr.IsEqualFunction != null)
                {
                    // When a custom equality function exists, only its verdict is used and the
                    // generic null, relation and array checks are skipped.
                    if (!attr.IsEqualFunction.Invoke(selfVal, otherVal))
                    {
                        resultList.Add(new SaveDataDiff(a_NamePrefix + " - " + info.Name, otherVal, selfVal));
                    }
                }
                else if (!(selfVal == null && otherVal == null))
                {
                    if (selfVal == null && otherVal != null || selfVal != null && otherVal == null)
                    {
                        resultList.Add(new SaveDataDiff(a_NamePrefix + " - " + info.Name, otherVal, selfVal));
                    }
                    else if (attr.IsRelation)
                    {
                        if (selfVal is ITurboDataSetTable selfDs)
                        {
                            var otherDs = (ITurboDataSetTable)otherVal;
                            // Builds a dotted path for nested tables. With an empty prefix and
                            // property Child, the recursion gets "Child."; a nested property Sub
                            // under that prefix ends with "." and so becomes "Child. - Sub". Leaf
                            // entries inside Child are named like "Child. - Value", and a
                            // non-empty prefix without a trailing dot, such as "Root", gives
                            // "Root.Child".
                            var namePref = a_NamePrefix != "" ? a_NamePrefix.EndsWith(".") ? a_NamePrefix + " - " + info.Name : a_NamePrefix + "." + info.Name : info.Name;
                            resultList.AddRange(Differences(selfDs, otherDs, namePref + ".", a_CompareTableNames,
                                a_CompareLoadingErrors));
                        }
                        else
                        {
                            var selfList = selfVal as IEnumerable<ITurboDataSetTable>;
                            var otherList = otherVal as IEnumerable<ITurboDataSetTable>;
                            // Differing counts, or a value that is not a table sequence, produce a
                            // single Count() entry and no per-item entries.
                            if (selfList?.Count() != otherList?.Count() || selfList == null || otherVal == null)
                            {
                                resultList.Add(new SaveDataDiff(a_NamePrefix + " - " + info.Name + ".Count()",
                                    selfList?.Count(), otherList?.Count()));
                            }
                            else
                            {
                                int i = 0;
                                foreach (var tuple in selfList.Zip(otherList))
                                {
                                    // Item prefixes are the outer prefix plus the position, such
                                    // as "[0]." for an empty prefix; the property name is not part
                                    // of them.
                                    resultList.AddRange(Differences(tuple.Item1, tuple.Item2, $"{a_NamePrefix}[{i}].",
                                        a_CompareTableNames, a_CompareLoadingErrors));
                                    i++;
                                }
                            }
                        }
                    }
                    else if (selfVal is Array selfArr && otherVal is Array otherArr)
                    {
                        if (selfArr.Length != otherArr.Length)
                        {
                            // The length entry is named from the prefix alone, without the
                            // property name.
                            resultList.Add(new SaveDataDiff(a_NamePrefix + $"[Length]", otherArr.Length,
                                selfArr.Length));
                        }
                        else
                        {
                            for (int i = 0; i < selfArr.Length; i++)
                            {
                                if (selfArr.GetValue(i)?.Equals(otherArr.GetValue(i)) == false)
                                {
                                    resultList.Add(new SaveDataDiff($"{a_NamePrefix} {info.Name}[{i}]",
                                        otherArr.GetValue(i), selfArr.GetValue(i)));
                                    // Only the first differing element is reported, so [1,2,3]
                                    // against [9,9,9] yields a single entry for index 0.
                                    break;
                                }
                            }
                        }
                    }
                    else if (!selfVal.Equals(otherVal))
                    {
                        resultList.Add(new SaveDataDiff(a_NamePrefix + " - " + info.Name, otherVal, selfVal));
                    }
                }
            }
        }

        return resultList;
    }

    /// <summary>
    /// Fills a_Table in place from row a_rowIndex. Any value LoadRow returns is discarded, so a
    /// missing table leaves a_Table with its name set and its values unchanged.
    /// </summary>
    public static void Load<TableType>(this ITurboDataSetTable a_Table,
        CTurboDataSet a_Ds,
        string a_TableName,
        int a_rowIndex = 0,
        bool a_ignoreMissingTable = true) where TableType : ITurboDataSetTable, new()
    {
        LoadRow(a_Ds, a_Table, a_TableName, a_rowIndex, a_ignoreMissingTable);
    }

    /// <summary>
    /// Loads a TurboDataSetTable by Type's value from a TurboDataSet
    /// </summary>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableType"></param>
    /// <param name="a_TableName"></param>
    /// <param name="a_rowIndex"></param>
    /// <param name="a_ignoreMissingTable"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static object? LoadRow(
        CTurboDataSet a_Ds,
        Type a_TableType,
        string a_TableName,
        int a_rowIndex = 0,
        bool a_ignoreMissingTable = true)
    {
        // Needs a public parameterless constructor. A type that does not implement
        // ITurboDataSetTable gives null through `as`, which is reported as an exception.
        var obj = Activator.CreateInstance(a_TableType) as ITurboDataSetTable;
        if (obj == null)
        {
            throw new ArgumentNullException($"Constructor for Type {a_TableType} returned null");
        }

        return LoadRow(a_Ds, obj, a_TableName, a_rowIndex, a_ignoreMissingTable);
    }

    /// <summary>
    /// Loads a TurboDataSetTable by Type's value from a TurboDataSet
    /// </summary>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableName"></param>
    /// <param name="a_rowIndex"></param>
    /// <param name="a_ignoreMissingTable"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static T LoadRow<T>(CTurboDataSet a_Ds,
        string a_TableName,
        int a_rowIndex = 0,
        bool a_ignoreMissingTable = true) where T : ITurboDataSetTable, new()
    {
        // The cast assumes a result. When the table is missing and ignored, LoadRow returns null
        // and the cast yields a default T.
        var nTable = new T();
        return (T)LoadRow(a_Ds, nTable, a_TableName, a_rowIndex, a_ignoreMissingTable);
    }

    /// <summary>
    /// Loads a TurboDataSetTable by Type's value from a TurboDataSet
    /// </summary>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableInstance"></param>
    /// <param name="a_TableName"></param>
    /// <param name="a_rowIndex"></param>
    /// <param name="a_ignoreMissingTable"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static ITurboDataSetTable? LoadRow(CTurboDataSet a_Ds,
        ITurboDataSetTable a_TableInstance,
        string a_TableName,
        int a_rowIndex = 0,
        bool a_ignoreMissingTable = true)
    {
        // The name is set before the lookup, so the instance carries it even when the table is
        // missing or empty.
        a_TableInstance.InstanceTableName = a_TableName;
        var dataTable = a_Ds.getTable(a_TableName);
        if (dataTable != null && dataTable.rowCount > 0)
        {
            // Extra rows only produce a console message; the requested row index is still read.
            // The index is not range-checked here and is handed on to each column loader.
            if (dataTable.rowCount > 1)
            {
                Console.WriteLine("Table '" + a_TableName + "' has more than 1 column");
            }

            // The same instance is passed both as receiver and as target, so the values land in
            // a_TableInstance.
            return a_TableInstance.ReadLineFromTurboDataTable(a_rowIndex, a_Ds, a_TableInstance, dataTable);
        }

        // A missing table throws only when a_ignoreMissingTable is false and otherwise yields
        // null. An existing table with zero rows skips both branches and returns the instance
        // untouched apart from its name.
        if (dataTable == null && !a_ignoreMissingTable)
        {
            throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);
        }

        if (dataTable == null && a_ignoreMissingTable)
        {
            return null;
        }

        return a_TableInstance;
    }

    /// <summary>
    /// Returns a List of the runtime type as a plain IEnumerable: one element per row, an empty
    /// list for a table with no rows, and null for a missing table when that is ignored.
    /// </summary>
    public static IEnumerable LoadRows(CTurboDataSet a_Ds,
        Type a_TableType,
        string a_TableName,
        bool a_ignoreMissingTable = true)
    {
        var obj = Activator.CreateInstance(a_TableType) as ITurboDataSetTable;
        var collectionType = Activator.CreateInstance(typeof(List<>).MakeGenericType(a_TableType)) as IList;
        if (obj == null || collectionType == null)
        {
            throw new ArgumentNullException($"ITurboDataSetTable for Type {a_TableType} is null");
        }

        obj.InstanceTableName = a_TableName;
        var dataTable = a_Ds.getTable(a_TableName);
        if (dataTable != null && dataTable.rowCount > 0)
        {
            for (int i = 0; i < dataTable.rowCount; i++)
            {
                // Each row is read into a fresh Clone() of the prototype, so rows do not share one
                // object.
                var inst = (ITurboDataSetTable)obj.Clone();
                collectionType.Add(inst.ReadLineFromTurboDataTable(i, a_Ds, inst, dataTable));
            }

            return collectionType;
        }

        if (dataTable == null && !a_ignoreMissingTable)
        {
            throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);
        }

        if (dataTable == null && a_ignoreMissingTable)
        {
            return null;
        }

        return collectionType;
    }

    /// <summary>
    /// Loads all paramters of a TurboDataSetTable with the given name from the dataset
    /// </summary>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableName"></param>
    /// <param name="a_ignoreMissingTable"></param>
    /// <typeparam name="TableType"></typeparam>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IEnumerable<TableType> LoadRows<TableType>(
        this ITurboDataSetTable table,
        CTurboDataSet a_Ds,
        string a_TableName,
        bool a_ignoreMissingTable = true) where TableType : ITurboDataSetTable, new()
    {
        // Forwards to the static overload. The receiver is only used to allow extension-call
        // syntax.
        return LoadRows<TableType>(a_Ds, a_TableName, a_ignoreMissingTable);
    }
    
    /// <summary>
    /// Loads all paramters of a TurboDataSetTable with the given name from the dataset
    /// </summary>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableName"></param>
    /// <param name="a_ignoreMissingTable"></param>
    /// <typeparam name="TableType"></typeparam>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IEnumerable<TableType> LoadRows<TableType>(
        CTurboDataSet a_Ds,
        string a_TableName,
        bool a_ignoreMissingTable = true) where TableType : ITurboDataSetTable, new()
    {
        // Unlike the Type-based overload, a missing table that is ignored yields an empty list
        // rather than null.
        var tableInstance = new TableType();
        tableInstance.InstanceTableName = a_TableName;
        var dataTable = a_Ds.getTable(a_TableName);
        if (dataTable != null && dataTable.rowCount > 0)
        {
            var list = new List<TableType>(dataTable.rowCount);
            for (int i = 0; i < dataTable.rowCount; i++)
            {
                // No target instance is passed, so the generic overload creates a new TableType
                // for every row.
                list.Add(tableInstance.ReadLineFromTurboDataTable<TableType>(i, a_Ds, dataTable));
            }

            return list;
        }

        if (!a_ignoreMissingTable && dataTable == null)
        {
            throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);
        }

        return new List<TableType>();
    }

    /// <summary>
    /// Loads all paramters of a TurboDataSetTable from a certain line from a DataTable
    /// </summary>
    /// <param name="a_line"></param>
    /// <param name="a_Ds"></param>
    /// <param name="a_Table"></param>
    /// <typeparam name="TableType"></typeparam>
    /// <returns></returns>
    public static TableType ReadLineFromTurboDataTable<TableType>(
        int a_line,
        CTurboDataSet a_Ds,
        CTurboDataTable a_Table,
        TableType a_TableInstance = default(TableType))
        where TableType : ITurboDataSetTable, new()
    {
        // When no target is supplied, the default value is null and a new instance is made.
        ITurboDataSetTable instance = a_TableInstance ?? new TableType();
        return (TableType)ReadLineFromTurboDataTable(instance, a_line, a_Ds, instance, a_Table);
    }

    /// <summary>
    /// Loads all paramters of a TurboDataSetTable from a certain line from a DataTable
    /// </summary>
    /// <param name="table"></param>
    /// <param name="a_line"></param>
    /// <param name="a_Ds"></param>
    /// <param name="a_Table"></param>
    /// <typeparam name="TableType"></typeparam>
    /// <returns></returns>
    public static TableType ReadLineFromTurboDataTable<TableType>(
        this ITurboDataSetTable table,
        int a_line,
        CTurboDataSet a_Ds,
        CTurboDataTable a_Table,
        TableType a_TableInstance = default(TableType))
        where TableType : ITurboDataSetTable, new()
    {
        // The values are read into a_TableInstance, or into a new object when none is given, not
        // into the receiver `table`.
        TableType instance = a_TableInstance ?? new TableType();
        return (TableType)ReadLineFromTurboDataTable(table, a_line, a_Ds, instance, a_Table);
    }

    /// <summary>
    /// Loads all paramters of a TurboDataSetTable from a certain line from a DataTable
    /// </summary>
    /// <param name="table"></param>
    /// <param name="a_line"></param>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableInstance"></param>
    /// <param name="a_Table"></param>
    /// <returns></returns>
    public static ITurboDataSetTable ReadLineFromTurboDataTable(this ITurboDataSetTable table,
        int a_line,
        CTurboDataSet a_Ds,
        ITurboDataSetTable a_TableInstance,
        CTurboDataTable a_Table)
    {
        // Each column attribute loads its own property through LoadColumnData.
        foreach (PropertyInfo pi in a_TableInstance.GetType().GetProperties())
        {
            foreach (Attribute a in pi.GetCustomAttributes())
            {
                Type t = a.GetType();

                if (t == typeof(CTurboDataSetColumn) || t.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    CTurboDataSetColumn tdsc = (CTurboDataSetColumn)a;

                    try
                    {
                        tdsc.LoadColumnData(a_line, a_Ds, a_TableInstance, a_Table, pi);
                    }
                    catch (Exception e)
                    {
                        // A failing column is recorded with its ColumnName and the exception
                        // message, and loading continues with the remaining columns.
                        a_TableInstance.LoadingErrors.Add(new RLoadingError(tdsc.ColumnName, e.Message));
                    }
                }
            }
        }

        // Runs once after every column has been attempted, including when some columns failed.
        a_TableInstance.AfterInitialize();

        return a_TableInstance;
    }

    /// <summary>
    /// Serializes this object into a new, empty data set and returns that set as JSON text. The
    /// table name defaults to the type's TableName.
    /// </summary>
    public static string Copy(this ITurboDataSetTable table, string? a_TableName = null)
    {
        using TextWriter textWriter = new StringWriter();
        CTurboDataSet ds = new CTurboDataSet();
        table.WriteToDataSet(a_TableName ?? table.TableName, ds);
        ds.writeJSON(textWriter);
        return textWriter.ToString() ?? "";
    }

    /// <summary>
    /// All objects go into one data set. Objects sharing a TableName become successive rows of the
    /// same table.
    /// </summary>
    public static string CopyTables(IEnumerable<ITurboDataSetTable> a_Tables)
    {
        using TextWriter textWriter = new StringWriter();
        CTurboDataSet ds = new CTurboDataSet();
        foreach (var table in a_Tables)
        {
            table.WriteToDataSet(table.TableName, ds);
        }

        ds.writeJSON(textWriter);
        return textWriter.ToString() ?? "";
    }

    /// <summary>
    /// Returns the index of the row written for this object.
    /// </summary>
    public static int WriteToDataSet(this ITurboDataSetTable table, string a_TableName, CTurboDataSet a_Ds)
    {
        return SerializeTable(table, a_Ds, a_TableName);
    }

    public static int SerializeTable(ITurboDataSetTable a_SaveData, CTurboDataSet a_Ds, string a_TableName)
    {
        // The cache key combines the table name and data set hashes. A second call for the same
        // table and data set returns the stored row index without adding another row.
        if (a_SaveData.CachedTableNameRowIndex.TryGetValue(a_TableName.GetHashCode() ^ a_Ds.GetHashCode(),
                out var cachedRowIndex))
        {
            return cachedRowIndex;
        }

        // -1 means the type has no Index column.
        int tRowIndexColumn = -1;

        CTurboDataTable tTable = a_SaveData.CreateOrGetTable(a_Ds, a_TableName);
        List<string> tRow =
            new List<string>(a_SaveData.GetType().GetProperties().Count()); // streamline adding row values

        // Values are added in the same property and attribute order that CreateDataSetTable uses
        // for columns, because rows are stored by position.
        foreach (PropertyInfo pi in a_SaveData.GetType().GetProperties())
        {
            foreach (Attribute attr in pi.GetCustomAttributes(true))
            {
                var attrType = attr.GetType();

                if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    CTurboDataSetColumn tdsc = (CTurboDataSetColumn)attr;
                    if (tdsc.Index)
                    {
                        tRowIndexColumn = tRow.Count;
                        // The current row count is only a placeholder; it is replaced after all
                        // columns have been serialized.
                        tRow.Add(tTable.rowCount.ToString());
                        continue;
                    }

                    string serializedValue = tdsc.SerializeColumn(a_SaveData, a_Ds, pi, a_TableName);
                    tRow.Add(serializedValue);
                }
            }
        }

        int thisRowCount = tTable.rowCount;
        if (tRowIndexColumn != -1)
        {
            // The row count is read again because SerializeColumn is handed the data set and table
            // name. If it added rows to this table meanwhile, say one nested row to an empty
            // table, the placeholder "0" becomes "1" and matches the position the row is added at.
            tRow[tRowIndexColumn] = thisRowCount.ToString();
        }

        tTable.addRow(tRow.ToArray());
        // The cache entry is written only after addRow succeeds. An exception while serializing a
        // column leaves neither a row nor a cache entry.
        a_SaveData.CachedTableNameRowIndex.Add(a_TableName.GetHashCode() ^ a_Ds.GetHashCode(), thisRowCount);
        return thisRowCount;
    }

    /// <summary>
    /// Creates one column per CTurboDataSetColumn attribute, in property order.
    /// </summary>
    public static CTurboDataTable CreateDataSetTable(this ITurboDataSetTable t, string a_TableName)
    {
        var retTable = new CTurboDataTable(a_TableName);
        foreach (PropertyInfo pi in t.GetType().GetProperties())
        {
            foreach (Attribute attr in pi.GetCustomAttributes(true))
            {
                var attrType = attr.GetType();
                if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    CTurboDataSetColumn tdsc = (CTurboDataSetColumn)attr;
                    // Two attributes with the same ColumnName, even on different properties, cause
                    // an ArgumentException naming the table type.
                    if (retTable.containsColumn(tdsc.ColumnName))
                    {
                        throw new ArgumentException("Duplicate Column " + tdsc.ColumnName + " in table " +
                                                    t.TableName);
                    }

                    retTable.addColumn(tdsc.ColumnName);
                }
            }
        }

        return retTable;
    }

    public static CTurboDataTable CreateOrGetTable(this ITurboDataSetTable t, CTurboDataSet a_Ds, string a_TableName)
    {
        CTurboDataTable tTable;
        // An existing table is reused with its columns as they are. Rows appended to it by
        // SerializeTable rely on those columns being in this type's order.
        if (a_Ds.getTable(a_TableName) == null)
        {
            tTable = t.CreateDataSetTable(a_TableName);
            a_Ds.addTable(tTable);
        }
        else
        {
            tTable = a_Ds.getTable(a_TableName)!;
        }

        return tTable;
    }

    /// <summary>
    /// Instance-call syntax binds to object.ToString, so this runs only when called as a static
    /// method. For TableName Cfg with no instance name, it produces text like "Cfg (Cfg): Id: '3';
    /// Name: 'null'; ".
    /// </summary>
    public static string ToString(this ITurboDataSetTable table)
    {
        var columnInfoBuilder = new System.Text.StringBuilder();
        foreach (var prop in table.GetType().GetProperties())
        {
            foreach (var attr in prop.GetCustomAttributes())
            {
                var t = attr.GetType();
                if (t == typeof(CTurboDataSetColumn) || t.IsSubclassOf(typeof(CTurboDataSetColumn)))
                {
                    columnInfoBuilder.Append(((CTurboDataSetColumn)attr).ColumnName);
                    columnInfoBuilder.Append(": '");
                    columnInfoBuilder.Append(prop.GetValue(table)?.ToString() ?? "null");
                    columnInfoBuilder.Append("'; ");
                }
            }
        }

        return $"{table.TableName} ({table.GetInstanceTableName()}): {columnInfoBuilder}";
    }
}
