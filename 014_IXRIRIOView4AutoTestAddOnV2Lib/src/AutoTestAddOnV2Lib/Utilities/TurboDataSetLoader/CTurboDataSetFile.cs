using System.Reflection;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

/// <summary>
/// A collection of <see cref="CTurboDataSetTable"/>s.
///
/// Create a derived class for each turbo data set dll which you need to load from.
///
/// Usage Instructions:
/// For each <see cref="CTurboDataSetTable"/> you want to try and load from the dataset,
/// create a <see cref="PropertyInfo"/> in the derived class with the same type you're trying to load.
/// There is one exception: if you would like to load a list of a specific <see cref="CTurboDataSetTable"/>
/// then declare the type as a list.
/// 
/// For example:
/// To load a table with the type <see cref="CMyTable"/>
/// - Declare a property of type CMyType
/// 
/// To load a list of tables with the type <see cref="CMyOtherTable"/>
/// - Declare a property of type List{CMyOtherTable}
///
/// For each <see cref="PropertyInfo"/> where you would like to load a specific table, add an attribute <see cref="CTurboDataSetTableRowAttribute"/>
/// You will have peace of mind knowing that all dependencies are created before the tables which need those dependencies.
/// </summary>
public class CTurboDataSetFile : ICloneable{
    /// <summary>
    /// The dataset that the properties were loaded from.
    /// </summary>
    public CTurboDataSet LoadedDataSet { get; private set; }
    /// <summary>
    /// Serialized dataset for saving the current object
    /// </summary>
    public CTurboDataSet SavedDataSet { get; private set; }
    
    /// <summary>
    /// Default constructor for making a new turbo data set file.
    ///
    /// When calling SaveToFile, all defined properties with <see cref="CTurboDataSetTableRowAttribute"/> will be
    /// serialized and saved in the turbo data set.
    /// </summary>
    public CTurboDataSetFile() {
        LoadedDataSet = new CTurboDataSet();
    }
    
    /// <summary>
    /// Loads a file from the given name, creating properties defined in a derived type which hold loaded
    /// turbo data sets.
    /// </summary>
    /// <param name="a_FileName">The location of the file to load</param>
    /// <exception cref="FileNotFoundException">Thrown when the given file is not found.</exception>
    public CTurboDataSetFile(string a_FileName) {
        if (!Path.Exists(a_FileName))
            throw new FileNotFoundException("File "+a_FileName+" does not exist");

        // Properties are filled in reflection order. Any dependency order comes from the table
        // loaders, not from this loop.
        LoadedDataSet = CTurboDataSet.createFromFile(a_FileName);

        foreach (var (prop, attribute) in IterateTurboDataSetTables()) {
            object? obj;
            // Only List<> itself gets multi-row loading. Other collection types are passed to the
            // single-row Load.
            if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>)) {
                var t = prop.PropertyType.GetGenericArguments().First();
                obj = CTurboDataSetTable.LoadRows(LoadedDataSet, t, attribute.TableName, true);
            } else {
                obj = CTurboDataSetTable.Load(LoadedDataSet, prop.PropertyType, attribute.TableName, true);
            }
            
            
            prop.SetValue(this, obj);
        }
    }

    /// <summary>
    /// Iterates over the properties of this class and returns those with the
    /// <see cref="CTurboDataSetTableRowAttribute"/> attached to their declaration.
    /// </summary>
    /// <returns>An enumerable collection of all loadable tables throughout this instance.</returns>
    public IEnumerable<(PropertyInfo, CTurboDataSetTableRowAttribute)> IterateTurboDataSetTables() {
        var properties = GetType().GetProperties();
        foreach (var prop in properties) {
            // A property qualifies if its type derives from CTurboDataSetTable or any direct
            // generic argument does, such as List<CMyTable>. The attribute check below still
            // applies.
            if (!prop.PropertyType.IsSubclassOf(typeof(CTurboDataSetTable)) && !prop.PropertyType.GenericTypeArguments.Any(t => t.IsSubclassOf(typeof(CTurboDataSetTable))) )
                continue;
            var attribute = Attribute.GetCustomAttributes(prop).FirstOrDefault(attr => {
                var a = attr.GetType();
                var b = typeof(CTurboDataSetTableRowAttribute);
                // Derived attribute types are accepted too, and only the first matching one is
                // used.
                return a == b || a.IsSubclassOf(b);
            }) as CTurboDataSetTableRowAttribute;
            if (attribute != null) {
                yield return (prop, attribute);
            }
        }
    }
    
    
    /// <summary>
    /// Serializes tables and saves the turbo data set file to disk.
    /// </summary>
    /// <param name="a_FileName">Path to write the file to</param>
    /// <param name="a_OverwriteExisting">If true, will overwrite any existing files. Default, false.</param>
    /// <returns></returns>
    public bool SaveToFile(string a_FileName, bool a_OverwriteExisting = false) {
        // Returns false without writing when the file exists and overwrite is off. SavedDataSet
        // then keeps its previous value.
        if (!a_OverwriteExisting && Path.Exists(a_FileName))
            return false;
        // A fresh dataset per save keeps rows from earlier saves out of this one.
        SavedDataSet = new CTurboDataSet();
        foreach (var (prop, attribute) in IterateTurboDataSetTables()) {
            if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>)) {
                if (prop.GetValue(this) is IEnumerable<CTurboDataSetTable> values) {
                    foreach (var v in values) {
                        CTurboDataSetTable.WriteToDataSet(v, SavedDataSet, attribute.TableName);
                    }
                }
                
            } else {
                var table = (prop.GetValue(this) as CTurboDataSetTable);
                if (table != null)
                    CTurboDataSetTable.WriteToDataSet(table, SavedDataSet, attribute.TableName);
            }
        }
        
        SavedDataSet.saveXml(a_FileName);
        return true;
    }

    /// <summary>
    /// Clone method, may be overridden to use derived types.
    /// In order to use this on a derived type you will also have to overwrite this method.
    /// </summary>
    /// <returns></returns>
    /// <exception cref="NotSupportedException">Thrown when the method is not overridden.</exception>
    public virtual object Clone() {
        throw new NotSupportedException();
    }
    
    /// <summary>
    /// Clones from the current type to the generic type provided. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public object Clone<T>() where T : CTurboDataSetFile, new() {
        var t = new T();

        // The datasets are shared by reference with the source, not copied.
        t.LoadedDataSet = LoadedDataSet;
        t.SavedDataSet = SavedDataSet;

        foreach (var (prop, attribute) in IterateTurboDataSetTables()) {
            // Only single-table properties are cloned. List properties fail this type test and
            // keep whatever the new T constructor set.
            if (prop.GetValue(this) is CTurboDataSetTable tValue) {
                var clone = (CTurboDataSetTable)tValue.Clone();

                prop.SetValue(t, clone);
            }

        }

        return t;
    }
    /// <summary>
    /// Tests equality between this object and another type based on the equality of their properties.
    /// </summary>
    /// <param name="a_OtherTurboDataSetFile">The object being compared</param>
    /// <param name="a_CompareTableNames">Whether to compare table names</param>
    /// <param name="a_CompareLoadingErrors">Whether to compare loading errors</param>
    /// <returns>True if objects are equal, false</returns>
    public bool IsEqual(CTurboDataSetFile? a_OtherTurboDataSetFile, bool a_CompareTableNames = false, bool a_CompareLoadingErrors = false) {
        if (a_OtherTurboDataSetFile == null)
            return false;

        foreach (var (prop, attribute) in IterateTurboDataSetTables()) {
            var table1 = prop.GetValue(this) as CTurboDataSetTable;
            var table2 = prop.GetValue(a_OtherTurboDataSetFile) as CTurboDataSetTable;
            // Properties that are null on both sides count as equal. List properties read as null
            // through the cast, so lists are never compared.
            if (table1 != null || table2 != null) {
                if (table1 != null && table2 == null)
                    return false;
                if (table1 == null && table2 != null)
                    return false;
                
                if (!table1.IsEqual(table2, a_CompareTableNames, a_CompareLoadingErrors)) {
                    return false;
                }
                
            }
        }

        return true;
    }
    
    /// <summary>
    /// Enumerates the differences between this instance and the given instance.
    /// Only compares data loaded in both this instance and the other instance,
    /// i.e. any leftover tables in either table will be ignored.
    /// </summary>
    /// <param name="a_OtherTurboDataSetFile"></param>
    /// <param name="a_CompareTableNames"></param>
    /// <param name="a_CompareLoadingErrors"></param>
    /// <returns></returns>
    public IEnumerable<SaveDataDiff> Differences(CTurboDataSetFile a_OtherTurboDataSetFile, bool a_CompareTableNames = false, bool a_CompareLoadingErrors = false) {
        IEnumerable<SaveDataDiff> enumerable = new List<SaveDataDiff>();
        foreach (var (prop, attribute) in IterateTurboDataSetTables()) {
            var table1 = prop.GetValue(this) as CTurboDataSetTable;
            var table2 = prop.GetValue(a_OtherTurboDataSetFile) as CTurboDataSetTable;
            // Tables present on only one side produce no diff, which can differ from IsEqual
            // returning false for the same pair.
            if (table1 != null && table2 != null) {
                enumerable = enumerable.Concat(table1.Differences(table2, attribute.TableName, a_CompareTableNames, a_CompareLoadingErrors));
            }
        }
        return enumerable;
    }
}
