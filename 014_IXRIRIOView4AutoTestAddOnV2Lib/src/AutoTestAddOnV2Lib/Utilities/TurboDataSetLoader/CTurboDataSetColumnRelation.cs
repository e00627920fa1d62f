using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

/// <summary>
/// Custom column type for loading tables which refer to other tables.
/// This type will create a new instance of <see cref="T"/> and load its data
/// from the table it's referring to (see <see cref="TableName"/>).
/// At the cell, expects an integer, referring to the index of the row in the other table. If multiple indices are specified
/// and the property type is an IEnumerable, then it will load the table the specified amount of times.
/// If the property is not an IEnumerable, then it will assign to it the first element only.
/// </summary>
/// <typeparam name="T"></typeparam>
[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetColumnRelation<T> : CTurboDataSetColumn where T : class, ITurboDataSetTable, new() {
    /// <inheritdoc />
    public override bool IsRelation {
        get => true;
    }

    /// <summary>
    /// Name of the table to load data from.
    /// </summary>
    public string TableName { get; init; }
    
    /// <summary>
    /// Construct a relation where the column contains indices to rows in a table.
    /// </summary>
    /// <param name="columnName">Name of the column</param>
    /// <param name="tableName">Table which the column links to</param>
    public CTurboDataSetColumnRelation(string columnName, string tableName) : base(columnName) {
        TableName = tableName;
    }

    /// <summary>
    /// Method for loading the table that the column links to.
    /// </summary>
    /// <param name="ds">The <see cref="CTurboDataSet"/> that contains all of the other tables.</param>
    /// <param name="indices">The indices to load from the other table</param>
    /// <param name="a_Table">The table which rows are being read from</param>
    /// <returns>A list of loaded rows from the table, type determined by <see cref="T"/>.</returns>
    public virtual IEnumerable<T> LoadTable(CTurboDataSet ds, IEnumerable<int> indices, CTurboDataTable? a_Table) {
        // One instance is shared as the template for every row read in the loop.
        var a = new T();
        if (a_Table is { } && a_Table.rowCount > 0) {
            // Empty or missing tables return an empty list instead of throwing.
            var entries = new List<T>(indices.Count());
            
            foreach (var index in indices) {
                var entry = ITurboDataSetTableProvider.ReadLineFromTurboDataTable<T>(a, index, ds, a_Table);
                entries.Add(entry);
            }
            return entries;
        }

        return new List<T>();
    }

    /// <inheritdoc />
    public override void LoadColumnData(int a_line, CTurboDataSet a_Ds, ITurboDataSetTable? a_TableInstance, CTurboDataTable? a_Table, PropertyInfo a_Prop) {

        string? column = GetColumnString(a_line, a_Ds, a_TableInstance, a_Table, a_Prop);
        
        if (column == Empty && !(Default is DefaultNotSet)) {
            setDefaultValue(a_TableInstance, a_Prop);
            return;
        }
        
        column ??= "";
        // Each listed value must parse as an int, so a malformed cell throws FormatException.
        var subIndices = getValueListFromColumn(this, column).Select(int.Parse);

        var table = a_Ds.getTable(TableName);
        
        // A missing target table leaves the property unchanged, including any existing default or
        // list contents.
        if (table == null)
            return;
        
        // An existing list is appended to instead of being replaced, so items the constructor put
        // there stay in front of the loaded ones.
        var enumerable = a_Prop.GetValue(a_TableInstance) as IList;

        var entries = LoadTable(a_Ds, subIndices, table);
        
        if (entries == null || entries.Count() == 0)
            return;
        
        // Any generic type implementing IEnumerable<> counts as a list here. Otherwise only the
        // first loaded entry is stored.
        if (propertyIsList(a_Prop)) {
            if (enumerable != null) {
                foreach (var entry in entries) {
                    enumerable.Add(entry);
                }
                a_Prop.SetValue(a_TableInstance, enumerable);
            } else {
                
                // Without an existing instance, the List<T> from LoadTable is assigned directly,
                // so the property type must accept List<T>.
                a_Prop.SetValue(a_TableInstance, entries);
            }
            return;
        }
        
        a_Prop.SetValue(a_TableInstance, entries.FirstOrDefault());
    }

    /// <summary>
    /// Checks whether the enumerable property is an ObservableCollection.
    /// </summary>
    /// <param name="a_TableInstance">The table which has the enumerable value</param>
    /// <param name="a_Entries">The entries to set the enumerable to</param>
    /// <param name="a_Prop">The property containing the enumerable</param>
    protected void setEnumerableValues(ITurboDataSetTable a_TableInstance, IEnumerable<T> a_Entries, PropertyInfo a_Prop) {
        var isObservableCollection =
            a_Prop.PropertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>);
    }

    /// <summary>
    /// Creates rows inside the specified table name in a dataset.
    /// This method expects to iterate through each elemeent of a_SaveData and treat
    /// them as being the same type, i.e. expecting them to have the same properties and work for the
    /// same table name.
    ///
    /// If a relation column whose type is <see cref="CTurboDataSetColumnAnyRelation{T}"/> is used,
    /// it is expected that you will customize how the data is saved in a specific row.
    /// Currently the implementation for that type only handles links to other turbo data sets.
    /// </summary>
    /// <param name="a_SaveData"></param>
    /// <param name="a_Ds"></param>
    /// <param name="a_TableName"></param>
    /// <returns></returns>
    protected List<int> WriteRelationsToDataSet(IEnumerable<ITurboDataSetTable> a_SaveData, CTurboDataSet a_Ds, string a_TableName) {
        var indices = new List<int>();
        if (a_SaveData.Count() == 0)
            return indices;
        
        
        foreach (var saveData in a_SaveData) {
            // When the column is nullable, empty rows are skipped. Their indices are missing from
            // the result, so it can be shorter than the input.
            if (IsNullable && saveData.IsEmpty())
                continue;
            
            var index = ITurboDataSetTableProvider.SerializeTable(saveData, a_Ds, a_TableName);
            indices.Add(index);
        }
        return indices;
    }

    /// <inheritdoc />
    public override string SerializeColumn(ITurboDataSetTable a_SaveData, CTurboDataSet a_Ds, PropertyInfo a_Prop, string a_TableName) {
        var value = a_Prop.GetValue(a_SaveData);

        if (value == null) {
            return SerializeFunction(value);
        }
        string str;
        if(isEnumerable(value)) {
            // The property's table is used, so the a_TableName argument has no effect here.
            var indices = WriteRelationsToDataSet((IEnumerable<ITurboDataSetTable>)value, a_Ds, this.TableName);
            str = String.Join(ListSeparator, indices);
        } else {
            var indices = ITurboDataSetTableProvider.SerializeTable((ITurboDataSetTable)value, a_Ds, this.TableName);
            str = indices.ToString();
        }

        return str;
    }

    protected static bool isEnumerable(object? a_Value) {
        // Strings are excluded even though they are IEnumerable of char, so they are not treated
        // as collections.
        return a_Value is not null and not string and IEnumerable;
    }

    protected static bool propertyIsList(PropertyInfo a_Prop) {
        if (a_Prop.PropertyType.IsGenericType) {
            
            if (a_Prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                return true;

            return a_Prop.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
        }

        return false;
    }
}
