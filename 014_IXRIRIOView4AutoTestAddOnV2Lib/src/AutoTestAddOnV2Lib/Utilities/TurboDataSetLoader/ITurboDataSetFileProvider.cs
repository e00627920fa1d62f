/*
 * Reads and writes table-based data files by reflection: each file type exposes table properties
 * marked with row or rows attributes, and the methods below load, save, clone and compare those
 * properties together. IterateTurboDataSetTables finds the marked properties once, caches them on
 * the file, and every other method walks that list. Loading opens the dataset, then fills each
 * property from the table named in its attribute. Saving writes a header table first, then each
 * table in turn, into a fresh dataset that is written out as XML. Equality stops at the first
 * mismatch, while Differences collects every mismatch.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;
using IXRIRIO.TurboDataSet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

public static class ITurboDataSetFileProvider
{
    public static readonly string META_HEADER_TABLE_NAME = "_HEADER";
    public static readonly Version SAVE_FORMAT_VERSION = new Version(0, 0, 1);
    /// <summary>
    /// Creates a new FileType and fills it, so values set by its constructor stay in place wherever
    /// an optional table is absent.
    /// </summary>
    public static FileType LoadFromFile<FileType>(string a_FileName) where FileType : ITurboDataSetFile, new()
    {
        FileType fileObject = new FileType();
        LoadFromFile(fileObject, a_FileName);
        return fileObject;
    }

    /// <summary>
    /// Throws FileNotFoundException before anything is loaded, so LoadedDataSet is only replaced
    /// for a path that exists.
    /// </summary>
    public static void LoadFromFile(this ITurboDataSetFile file, string a_FileName)
    {
        if (!System.IO.Path.Exists(a_FileName))
        {
            throw new System.IO.FileNotFoundException($"File {a_FileName} does not exist");
        }

        file.LoadedDataSet = CTurboDataSet.createFromFile(a_FileName);
        foreach (ITurboDataSetFile.TableInstanceInfo propertyInfo in file.IterateTurboDataSetTables(true))
        {
            // A table whose attribute is not Required is passed to the loaders as optional.
            bool bOptionalTable = !propertyInfo.Attribute.Required;
            object value;
            if (propertyInfo.IsList)
            {
                // For a rows property the row type is the first generic argument of the property
                // type, so a List<X> property loads rows of X.
                var rowType = propertyInfo.PropertyInfo.PropertyType.GetGenericArguments().First();
                value = ITurboDataSetTableProvider.LoadRows(file.LoadedDataSet, rowType, propertyInfo.Attribute.TableName, bOptionalTable);
            }
            else
            {
                // A single-table property is filled from row 0 only, and any further rows in that
                // table are ignored.
                value = ITurboDataSetTableProvider.LoadRow(file.LoadedDataSet, propertyInfo.PropertyInfo.PropertyType, propertyInfo.Attribute.TableName, 0, bOptionalTable);
            }

            // When an optional table yields null and the property already holds a value, that
            // value is kept instead of being overwritten with null.
            if (bOptionalTable && value == null && propertyInfo.PropertyInfo.GetValue(file) != null)
            {
                continue;
            }

            propertyInfo.PropertyInfo.SetValue(file, value);
        }
    }

    /// <summary>
    /// Table properties receive copies made by each table's Clone, while LoadedDataSet and
    /// SavedDataSet are assigned to the new instance as they are. A property whose source value is
    /// null, or of a non-matching type, is left as T's constructor set it.
    /// </summary>
    public static object Clone<T>(this ITurboDataSetFile file) where T : ITurboDataSetFile, new()
    {
        T other = new T();
        other.LoadedDataSet = file.LoadedDataSet;
        other.SavedDataSet = file.SavedDataSet;
        foreach (ITurboDataSetFile.TableInstanceInfo propertyInfo in file.IterateTurboDataSetTables())
        {
            if (propertyInfo.IsList)
            {
                // The new list has the same runtime type as the property type, created through its
                // parameterless constructor.
                IList listCopy = Activator.CreateInstance(propertyInfo.PropertyInfo.PropertyType) as IList;
                if (propertyInfo.PropertyInfo.GetValue(file) is IEnumerable<ITurboDataSetTable> oldList)
                {
                    foreach (var oldTable in oldList)
                    {
                        // Null entries are dropped, so the copied list can be shorter than the
                        // source list.
                        if (oldTable != null)
                        {
                            var tableCopy = (ITurboDataSetTable)oldTable.Clone();
                            listCopy.Add(tableCopy);
                        }
                    }

                    propertyInfo.PropertyInfo.SetValue(other, listCopy);
                }
            }
            else
            {
                if (propertyInfo.PropertyInfo.GetValue(file) is ITurboDataSetTable oldTable)
                {
                    ITurboDataSetTable tableCopy = (ITurboDataSetTable)oldTable.Clone();
                    propertyInfo.PropertyInfo.SetValue(other, tableCopy);
                }
            }
        }

        return other;
    }


    /// <summary>
    /// Only the cached path honours a_bSorted and orders by table name; the first call on a file
    /// yields properties in the order GetProperties returns them.
    /// </summary>
    public static IEnumerable<ITurboDataSetFile.TableInstanceInfo> IterateTurboDataSetTables(this ITurboDataSetFile file, bool a_bSorted = true)
    {
        // Any non-null cache, including an empty one, is reused as it is, without scanning the
        // properties again.
        if (file.CachedTableInstanceInfo != null ||
            file.CachedTableInstanceInfo?.Count == 0)
        {
            IEnumerable<ITurboDataSetFile.TableInstanceInfo> sortedProperties = a_bSorted
              ? file.CachedTableInstanceInfo.OrderBy(t => t.Attribute.TableName)
              : file.CachedTableInstanceInfo;

            foreach (var prop in sortedProperties)
            {
                yield return prop;
            }
        }
        else
        {
            // The cache is filled completely before any entry is yielded, so a run stopped early
            // still leaves a full cache for later calls.
            List<ITurboDataSetFile.TableInstanceInfo> tableInstanceInfos = new List<ITurboDataSetFile.TableInstanceInfo>();

            foreach (var prop in file.GetType().GetProperties())
            {
                // Only the first attribute of the row-attribute kind is used on each property;
                // properties without one are not tables and are skipped.
                if (prop.GetCustomAttributes().FirstOrDefault(attr => attr is CTurboDataSetTableRowAttribute) is CTurboDataSetTableRowAttribute attribute)
                {
                    // A property counts as a list only when its attribute is exactly
                    // CTurboDataSetTableRowsAttribute; any other row attribute makes it a single
                    // table.
                    bool bIsList = attribute.GetType() == typeof(CTurboDataSetTableRowsAttribute);
                    ITurboDataSetFile.TableInstanceInfo tableInstanceInfo = new ITurboDataSetFile.TableInstanceInfo(prop, attribute, bIsList);
                    tableInstanceInfos.Add(tableInstanceInfo);
                }
            }

            file.CachedTableInstanceInfo = tableInstanceInfos;
            foreach (var tableInstanceInfo in tableInstanceInfos)
            {
                yield return tableInstanceInfo;
            }
        }
    }

    /// <summary>
    /// Header table written ahead of the data tables, recording the file's runtime type, save
    /// format and save time under META_HEADER_TABLE_NAME.
    /// </summary>
    public class CMetaHeaderTable : ITurboDataSetTable
    {
        public string TableName { get; init; }

        public CMetaHeaderTable()
        {
            this.TableName = META_HEADER_TABLE_NAME;
        }

        [CTurboDataSetColumn("InstanceType", Required = true)]
        public string InstanceType { get; set; }

        [CTurboDataSetColumn("SaveFormat", Required = true)]
        public Version SaveFormat { get; set; }

        [CDateTimeColumn("SaveAt", Required = true)]
        public DateTime SaveAt { get; set; }

        public string InstanceTableName { get; set; }

        public List<RLoadingError> LoadingErrors { get; init; } = new List<RLoadingError>();
        public string LoadingError { get; set; }
        public List<ITurboDataSetTable.ColumnInfo> CachedColumnInfos { get; set; }
        public Dictionary<int, int> CachedTableNameRowIndex { get; set; } = new();

        public object Clone()
        {
            return this.Clone<CMetaHeaderTable>();
        }
    }

    /// <summary>
    /// The header holds the assembly-qualified name of the file's runtime type, SAVE_FORMAT_VERSION
    /// and the local time at which it was created.
    /// </summary>
    public static CMetaHeaderTable CreateMetaFileHeader(this ITurboDataSetFile file)
    {
        string? instanceType = file.GetType().AssemblyQualifiedName;
        if (instanceType == null) throw new NullReferenceException($"Type is generic for instance {file}");

        return new ITurboDataSetFileProvider.CMetaHeaderTable
        {
            InstanceType = instanceType
            ,
            SaveFormat = SAVE_FORMAT_VERSION
            ,
            SaveAt = DateTime.Now
        };
    }

    /// <summary>
    /// Returns false and writes nothing when the file exists and overwriting is not allowed.
    /// Otherwise SavedDataSet is replaced by a new dataset on every call before being saved as XML.
    /// </summary>
    public static bool SaveToFile(this ITurboDataSetFile file, string a_FileName, bool a_OverwriteExisting = false)
    {
        if (!a_OverwriteExisting && System.IO.Path.Exists(a_FileName))
        {
            return false;
        }

        file.SavedDataSet = new CTurboDataSet();
        file.WriteToDataset(file.SavedDataSet);
        file.SavedDataSet.saveXml(a_FileName);
        return true;
    }

    public static void WriteToDataset(this ITurboDataSetFile file, CTurboDataSet a_Ds)
    {
        CMetaHeaderTable metaFileHeader = file.CreateMetaFileHeader();
        // The header is serialized before any data table, so it comes first in the dataset.
        metaFileHeader.SerializeTable(a_Ds, metaFileHeader.GetInstanceTableName());
        foreach (var tableInstanceInfo in file.IterateTurboDataSetTables())
        {
            if (tableInstanceInfo.IsList)
            {
                if (tableInstanceInfo.PropertyInfo.GetValue(file) is IEnumerable<ITurboDataSetTable> list)
                {
                    foreach (var entry in list)
                    {
                        // Every entry of a rows property is serialized under the same table name
                        // from the attribute.
                        entry.SerializeTable(a_Ds, tableInstanceInfo.Attribute.TableName);
                    }
                }
            }
            else
            {
                if (tableInstanceInfo.PropertyInfo.GetValue(file) is ITurboDataSetTable table)
                {
                    table.SerializeTable(a_Ds, tableInstanceInfo.Attribute.TableName);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when the other file is null or at the first table or list that differs; both
    /// files are read through the properties found on this file.
    /// </summary>
    public static bool IsEqual(this ITurboDataSetFile file, ITurboDataSetFile a_OtherTurboDataSetFile, bool a_CompareTableNames = false, bool a_CompareLoadingErrors = false)
    {
        if (a_OtherTurboDataSetFile == null) return false;

        foreach (var tableInstanceInfo in file.IterateTurboDataSetTables())
        {
            var left = tableInstanceInfo.PropertyInfo.GetValue(file) as ITurboDataSetTable;
            var right = tableInstanceInfo.PropertyInfo.GetValue(a_OtherTurboDataSetFile) as ITurboDataSetTable;
            // Both values being null as single tables means either the property is a list or both
            // single tables are null, so the list checks decide.
            if (left == null && right == null)
            {
                var leftList = tableInstanceInfo.PropertyInfo.GetValue(file) as IList;
                var rightList = tableInstanceInfo.PropertyInfo.GetValue(a_OtherTurboDataSetFile) as IList;

                if (leftList != null && rightList != null)
                {
                    // Lists only match when their runtime types and counts match, and entries are
                    // then compared pairwise by index.
                    if (leftList.GetType() == rightList.GetType())
                    {
                        if (leftList.Count == rightList.Count)
                        {
                            for (int i = 0; i < leftList.Count; i++)
                            {
                                var leftTable = leftList[i] as ITurboDataSetTable;
                                var rightTable = rightList[i] as ITurboDataSetTable;
                                if (leftTable != null && rightTable == null)
                                {
                                    return false;
                                }
                                else if (leftTable == null && rightTable != null)
                                {
                                    return false;
                                }
                                else if (!leftTable.IsEqual(rightTable, a_CompareTableNames, a_CompareLoadingErrors))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Two null values on a property count as equal and move on to the next
                    // property.
                    if (leftList == null && rightList == null)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (left != null && right == null)
            {
                return false;
            }
            else if (left == null && right != null)
            {
                return false;
            }
            else if (!left.IsEqual(right, a_CompareTableNames, a_CompareLoadingErrors))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Collects differences across all tables instead of stopping at the first. Results are chained
    /// with Concat, and the initial empty list only starts the chain.
    /// </summary>
    public static IEnumerable<TestData.SaveDataDiff> Differences(this ITurboDataSetFile file, ITurboDataSetFile a_OtherTurboDataSetFile, bool a_CompareTableNames = false, bool a_CompareLoadingErrors = false)
    {
        IEnumerable<TestData.SaveDataDiff> allDifferences = new List<TestData.SaveDataDiff>();
        foreach (var tableInstanceInfo in file.IterateTurboDataSetTables())
        {
            var left = tableInstanceInfo.PropertyInfo.GetValue(file) as ITurboDataSetTable;
            var right = tableInstanceInfo.PropertyInfo.GetValue(a_OtherTurboDataSetFile) as ITurboDataSetTable;
            if (left == null && right == null)
            {
                var leftList = tableInstanceInfo.PropertyInfo.GetValue(file) as IList;
                var rightList = tableInstanceInfo.PropertyInfo.GetValue(a_OtherTurboDataSetFile) as IList;

                if (leftList != null && rightList != null)
                {
                    if (leftList.GetType() == rightList.GetType())
                    {
                        if (leftList.Count == rightList.Count)
                        {
                            for (int i = 0; i < leftList.Count; i++)
                            {
                                var leftTable = leftList[i] as ITurboDataSetTable;
                                var rightTable = rightList[i] as ITurboDataSetTable;
                                if (leftTable != null && rightTable != null)
                                {
                                    // Each list entry is compared under a path built from the
                                    // table name and index; for table name T at index 2 the path
                                    // is "T[2]".
                                    allDifferences = allDifferences.Concat(leftTable.Differences(rightTable, tableInstanceInfo.Attribute.TableName + "[" + i + "]", a_CompareTableNames, a_CompareLoadingErrors));
                                }
                            }
                        }
                        else
                        {
                            List<TestData.SaveDataDiff> differences = new List<TestData.SaveDataDiff>();
                            // For lists of 3 and 2 entries this adds one entry named after the
                            // property plus ".Count", holding 3 and 2, and compares no entries.
                            differences.Add(new TestData.SaveDataDiff(tableInstanceInfo.PropertyInfo.Name + ".Count", leftList?.Count, rightList?.Count));

                            allDifferences = allDifferences.Concat(differences);
                        }
                    }
                    else
                    {
                        List<TestData.SaveDataDiff> differences = new List<TestData.SaveDataDiff>();

                        differences.Add(new TestData.SaveDataDiff(tableInstanceInfo.PropertyInfo.Name + " table types different", leftList.GetType().ToString(), rightList.GetType().ToString()));

                        allDifferences = allDifferences.Concat(differences);
                    }
                }
                else if (leftList != null || rightList != null)
                {
                    // Reached when only one side has a list, and reported as unsupported.
                    List<TestData.SaveDataDiff> differences = new List<TestData.SaveDataDiff>();

                    differences.Add(new TestData.SaveDataDiff(tableInstanceInfo.PropertyInfo.Name + " not supported typ", "", ""));

                    allDifferences = allDifferences.Concat(differences);
                }
            }
            else if (left != null && right != null)
            {
                // A single table that is present on only one side adds no entry here; only pairs
                // where both sides are present are compared.
                allDifferences = allDifferences.Concat(left.Differences(right, tableInstanceInfo.Attribute.TableName, a_CompareTableNames, a_CompareLoadingErrors));
            }
        }

        return allDifferences;
    }
}
