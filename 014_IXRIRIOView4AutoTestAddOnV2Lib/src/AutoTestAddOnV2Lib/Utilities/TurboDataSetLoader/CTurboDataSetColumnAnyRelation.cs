using System.Linq.Expressions;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

/// <summary>
/// Manages the loading of subtypes from a supertype with <see cref="T"/>being the supertype.
/// </summary>
/// <typeparam name="T">The supertype to load from</typeparam>
[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetColumnAnyRelation<T> : CTurboDataSetColumnRelation<T> where T : class, ITurboDataSetTable, new() {
    /// <inheritdoc />
    public override bool IsRelation {
        get => true;
    }

    /// <summary>
    /// Name of the table consisting of links to subtypes.
    /// </summary>
    public string JunctionTableName { get; init; }
    
    /// <summary>
    /// Constructs a relation where the column contains indices to rows in a table.
    /// Instead of here being a generic table, this type can be a seemingly random number of subtypes which can be located in different tables.
    /// </summary>
    /// <param name="columnName">Name of the column</param>
    /// <param name="junctionTableName">Table which the column links to</param>
    public CTurboDataSetColumnAnyRelation(string columnName, string junctionTableName) : base(columnName, junctionTableName) {
        JunctionTableName = junctionTableName;
    }

    /// <summary>
    /// Cache shared by every attribute instance with the same T, keyed by junction table name. Each
    /// inner map goes from a subtype's TableName to its compiled parameterless constructor. A plain
    /// Dictionary, so concurrent first use is not synchronized.
    /// </summary>
    private static Dictionary<string, Dictionary<string, Func<T>>> cachedSubtypes = new();
    
    /// <summary>
    /// Gets a collection of constructors  for the different subtypes of <see cref="T"/>.
    /// Its type is dictionary, with the key being the table name of the subtype, and the value being a constructor method.
    /// </summary>
    /// <returns>Dictionary which maps the table name of the type to the constructor which builds it.</returns>
    protected Dictionary<string, Func<T>> getSubtypeConstructors() {
        var key = JunctionTableName;
        
        // A later attribute with the same junction table name gets the cached map, so subtypes are
        // scanned once per name.
        if (cachedSubtypes.ContainsKey(key))
            return cachedSubtypes[key];
        
        var dict = new Dictionary<string, Func<T>>();
        // Only subclasses in T's own assembly are found, and only concrete ones with a public
        // parameterless constructor, which Expression.New needs.
        foreach (var type in typeof(T).Assembly.GetTypes()
                     .Where(type => type.IsSubclassOf(typeof(T)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null).ToList()) {
            var newExpr = Expression.New(type);
            // Create a lambda expression for the constructor
            var lambdaExpr = Expression.Lambda<Func<T>>(newExpr);
            // Compile the lambda expression to get the constructor delegate
            var createConstructor = lambdaExpr.Compile();
            
            // One throwaway instance is built just to read TableName. Two subtypes with the same
            // TableName make Add throw, and in that case nothing is cached.
            dict.Add(createConstructor().TableName, createConstructor);
        }
        cachedSubtypes.Add(key, dict);
        return dict;
    }

    private static readonly string RELATION_TABLE_COLUMN_NAME = "RelatedTable";
    private static readonly string RELATION_TYPE_COLUMN_NAME = "RelatedType";
    private static readonly string DATA_INDEX_COLUMN_NAME = "DataIndex";
    
    /// <summary>
    /// Creates a new table for containing references to another related table.
    /// This table will have three columns:
    /// - One column containing the type the relation refers to
    /// - One column containing the name of the table to load rows from
    /// - One column containing the index for the row within the table.
    /// </summary>
    /// <returns></returns>
    protected CTurboDataTable CreateDataSetJunctionTable() {
        var table = new CTurboDataTable(JunctionTableName);
        table.addColumn(RELATION_TABLE_COLUMN_NAME);
        table.addColumn(RELATION_TYPE_COLUMN_NAME);
        table.addColumn(DATA_INDEX_COLUMN_NAME);
        return table;
    }
    
    /// <summary>
    /// Creates or gets the table with the expected name in the ds.
    /// </summary>
    /// <param name="ds">The dataset to create or get the junction table from</param>
    /// <returns></returns>
    public CTurboDataTable CreateOrGetJunctionTable(CTurboDataSet ds) {
        CTurboDataTable table;
        if (ds.getTable(JunctionTableName) == null) {
            table = CreateDataSetJunctionTable();
            ds.addTable(table);
        }
        else {
            table = ds.getTable(JunctionTableName);
        }

        return table;
    }
    
    /// <inheritdoc />
    public override IEnumerable<T> LoadTable(CTurboDataSet ds, IEnumerable<int> indices, CTurboDataTable? a_Table) {
        
        // Loads read subtypes through the junction table, so the passed indices are junction row
        // numbers, not rows in the subtype tables.
        var junctionTable = ds.getTable(JunctionTableName);
        if (junctionTable != null && junctionTable.rowCount > 0) {

            // Sizing the list enumerates indices once, and the loop enumerates them again.
            var entries = new List<T>(indices.Count());
            
            var constructors = getSubtypeConstructors();
            
            foreach (var index in indices) {
                // The RelatedType cell is matched against the constructor map keys, which are
                // TableName values. The write path stores GetType().Name here, so when no key
                // matches, the subtype whose class name matches is used.
                var relationType = junctionTable.getItem(RELATION_TYPE_COLUMN_NAME, index);
                var tableType = constructors.GetValueOrDefault(relationType)
                    ?? constructors.Values.FirstOrDefault(c => c().GetType().Name == relationType);
                if (!(tableType is { } tableConstructor)) {
                    throw new NullReferenceException($"Error retrieving the constructor for related type {relationType} at row index {index}");
                }
                var relatedTableInstance = tableConstructor();
                
                var relationTable = junctionTable.getItem(RELATION_TABLE_COLUMN_NAME, index);

                var table = ds.getTable(relationTable);
                
                // DataIndex must parse as an int, or int.Parse throws and the whole load stops.
                var relationIndex = int.Parse(junctionTable.getItem(DATA_INDEX_COLUMN_NAME, index));

                // a_Table is the caller's table, not the subtype table looked up above. When it is
                // null or empty, the entry is skipped and the result has fewer items than indices.
                if (a_Table is { } && a_Table.rowCount > 0) {
                    entries.Add(ITurboDataSetTableProvider.ReadLineFromTurboDataTable<T>(relatedTableInstance, relationIndex, ds, table, relatedTableInstance));
                }
            }
            
            return entries;
        }

        return new List<T>();
    }

    /// <inheritdoc />
    public override void LoadColumnData(int a_line, CTurboDataSet a_Ds, ITurboDataSetTable? a_TableInstance, CTurboDataTable? a_Table, PropertyInfo a_Prop) {
        string? column = GetColumnString(a_line, a_Ds, a_TableInstance, a_Table, a_Prop);
        
        // The configured default is used only for an empty cell with an explicit default.
        // Otherwise an empty cell falls through as "".
        if (column == Empty && !(Default is DefaultNotSet)) {
            setDefaultValue(a_TableInstance, a_Prop);
            return;
        }
        
        column ??= "";
        var subIndices = getValueListFromColumn(this, column).Select(int.Parse);
        // The result is assigned as-is, with no list or single-value handling as in the base
        // class, so the property type must accept the returned list.
        var entries = LoadTable(a_Ds, subIndices, a_Table);
        a_Prop.SetValue(a_TableInstance, entries);
    }

    /// <summary>
    /// Writes a list of <see cref="ITurboDataSetTable"/>s into the specified a_Ds and records a reference to each
    /// of them in the junction table.
    /// This method should be called inside SerializeColumn.
    /// </summary>
    /// <param name="a_SaveData">The list of entires to serialize</param>
    /// <param name="a_Ds">The dataset that the entries are going to be serialized under</param>
    /// <param name="a_TableName">The name of the table the column belongs to.</param>
    /// <returns>The indices of the written rows in the junction table.</returns>
    public List<int> WriteAnyRelationsToDataSet(IEnumerable<ITurboDataSetTable> a_SaveData, CTurboDataSet a_Ds, string a_TableName) {
        var indices = new List<int>();
        if (a_SaveData.Count() == 0)
            return indices;

        var junctionTable = CreateOrGetJunctionTable(a_Ds);

        // A one-element list is reused so the base writer, which takes a sequence, serializes
        // exactly one entry per pass.
        List<ITurboDataSetTable> ts = new List<ITurboDataSetTable>(1) { a_SaveData.ElementAt(0) };
        
        foreach (var saveData in a_SaveData) {
            
            ts[0] = saveData;

            if (ts[0] != null) {
                    
                // Each entry is written under its own TableName, not a_TableName, so different
                // subtypes land in their own tables.
                var newIndices = WriteRelationsToDataSet(ts, a_Ds, saveData.TableName);
                    
                //get index
                var index = newIndices.Count == 0 ? ITurboDataSetTableProvider.CreateOrGetTable(saveData, a_Ds, ITurboDataSetTableProvider.GetInstanceTableName(saveData)).rowCount - 1 : newIndices[0];

                //write me
                junctionTable.addRow(new[] { ITurboDataSetTableProvider.GetInstanceTableName(saveData), saveData.GetType().Name, index.ToString() });

                // The junction row index is returned, not the data row index. Example: two entries
                // written into an empty junction table yield "0" and "1" in the column.
                indices.Add(junctionTable.rowCount - 1);
            }
        }
        return indices;
    }

    /// <inheritdoc />
    public override string SerializeColumn(ITurboDataSetTable a_SaveData, CTurboDataSet a_Ds, PropertyInfo a_Prop, string a_TableName) {
        var value = a_Prop.GetValue(a_SaveData);

        if (value == null) {
            return SerializeFunction(value);
        }

        // The value is cast to a sequence of table rows, so a non-enumerable or differently typed
        // value throws InvalidCastException.
        var indices = WriteAnyRelationsToDataSet((IEnumerable<ITurboDataSetTable>)value, a_Ds, a_TableName);
        
        return String.Join(ListSeparator, indices);
    }
}
