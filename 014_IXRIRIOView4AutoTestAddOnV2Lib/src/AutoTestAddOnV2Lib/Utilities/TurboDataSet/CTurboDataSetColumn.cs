/*
 * Declares the attribute that maps a model property to a named dataset column, plus two relation
 * attributes and a file loader. CTurboDataSetColumnRelation loads rows of one managed table type
 * by index. CTurboDataSetColumnAnyRelation goes through a junction table whose rows name a subtype
 * table and a row inside it, building instances from constructors cached per junction table.
 * CTurboDataSetFile opens a dataset file and fills its table-typed properties, single objects or
 * Lists, through CManagedTurboDataTable.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;

[AttributeUsage(AttributeTargets.All)]
public partial class CTurboDataSetColumn(string columnName) : Attribute
{
    /// <summary>
    /// DefaultNotSet is a sentinel so that null can still be configured as a real default;
    /// GetDefault turns the sentinel back into null.
    /// </summary>
    public virtual object Default { get; init; } = default(DefaultNotSet);
    public virtual string Empty { get; init; } = "";
    public virtual string ListSeparator { get; init; } = ",";
    public virtual Func<object?, string> SerializeFunction { get; init; } = o => o?.ToString() ?? "";
    public virtual bool Index { get; init; } = false;
    public virtual string ColumnName { get; init; } = columnName;
    public virtual bool Required { get; init; } = false;
    public object? GetDefault => Default is DefaultNotSet ? null : Default;
    public virtual List<string>? LegacyColumnNames { get; init; } = null;
    public virtual Func<string, string>? LegacyConversion { get; init; } = null;
    public virtual Func<string, object>? SetterFunction { get; init; } = null;
    public virtual bool DoNotCompare { get; init; } = false;
    public virtual Func<object?, object?, bool>? IsEqualFunction { get; init; } = null;
}

[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetColumnRelation<T>(string columnName) : CTurboDataSetColumn(columnName)
    where T : CManagedTurboDataTable, new()
{
    /// <summary> Takes a dataset and a list of line indices to load. Returns the list of read types at those indices</summary>
    public static IEnumerable<T> LoadAsList(CTurboDataSet ds, IEnumerable<int> indices)
    {
        var table = new T();
        var tableName = table.TableName;
        var turboDataTable = ds.getTable(tableName);
        // A missing or row-less table gives an empty list regardless of the requested indices.
        if (turboDataTable is null || turboDataTable.rowCount <= 0) return new List<T>();

        var retList = new List<T>(indices.Count());
        foreach (int index in indices)
        {
            // default(T) is null for this class type, so no existing instance is passed in to be
            // filled.
            var addInstance = CManagedTurboDataTable.ReadLineFromTurboDataTable(index, ds, turboDataTable, default(T));
            retList.Add(addInstance);
        }
        return retList;
    }
}

[AttributeUsage(AttributeTargets.Property)]
public class CTurboDataSetColumnAnyRelation<T>(string columnName, string? tableName = null) : CTurboDataSetColumn(columnName)
    where T : CManagedTurboDataTable, new()
{

    /// <summary>
    /// In the junction table layout, RelatedTable holds the table name of the concrete subtype and
    /// DataIndex holds the row number inside that table.
    /// </summary>
    private static readonly string RELATION_TABLE_COLUMN_NAME = "RelatedTable";
    private static readonly string DATA_INDEX_COLUMN_NAME = "DataIndex";

    /// <summary>
    /// This field is static, so it is shared by all attribute instances with the same T. It is
    /// keyed by JunctionTableName, and each entry maps a subtype's TableName to a compiled
    /// parameterless constructor.
    /// </summary>
    private static Dictionary<string, Dictionary<string, Func<T>>> cachedSubtypes = new();

    private CTurboDataTable CreateDataSetJunctionTable()
    {
        var table = new CTurboDataTable(JunctionTableName);
        table.addColumn(RELATION_TABLE_COLUMN_NAME);
        table.addColumn(DATA_INDEX_COLUMN_NAME);
        return table;
    }

    /// <summary>
    /// When no table exists under JunctionTableName, a new junction table with the two columns is
    /// added to the dataset; otherwise the existing one is returned.
    /// </summary>
    public CTurboDataTable CreateOrGetJunctionTable(CTurboDataSet ds)
    {
        CTurboDataTable retTable;
        if (ds.getTable(JunctionTableName) is null)
        {
            retTable = CreateDataSetJunctionTable();
            ds.addTable(retTable);
        }
        else retTable = ds.getTable(JunctionTableName);
        return retTable;
    }

    public required string JunctionTableName { get; init; }

    private Dictionary<string, Func<T>> getSubtypeConstructors()
    {
        string currentDataSetKey = JunctionTableName;

        if (cachedSubtypes.ContainsKey(currentDataSetKey))
            return cachedSubtypes[currentDataSetKey];

        var ret = new Dictionary<string, Func<T>>();

        // Only T's own assembly is scanned, for concrete subclasses of T with a public
        // parameterless constructor; T itself is not included.
        var types = typeof(T).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(T)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null).ToList();

        // evaluate anonymous constructors once and store them
        foreach (var t in types)
        {
            var constructor = System.Linq.Expressions.Expression.Lambda<Func<T>>(
                System.Linq.Expressions.Expression.New(t)).Compile();
            // Each constructor is run once to read its TableName key; two subtypes with the same
            // table name make Add throw.
            ret.Add(constructor().TableName, constructor);
        }

        cachedSubtypes.Add(currentDataSetKey, ret);
        return ret;
    }

    public IEnumerable<T> LoadAsList(CTurboDataSet ds, IEnumerable<int> indices)
    {
        var tableName = JunctionTableName;
        var junctionTable = ds.getTable(tableName);
        if (junctionTable is not null && junctionTable.rowCount > 0)
        {
            var retList = new List<T>(indices.Count());

            // evaluate anonymous constructors once rather than repeatedly inside the loop
            var constructorsDict = getSubtypeConstructors();

            // Example: junction row 3 holding RelatedTable "Foo" and DataIndex 7 builds the
            // subtype whose TableName is "Foo" and fills it from row 7 of table "Foo".
            foreach (int refIndex in indices)
            {
                var relationType = junctionTable.getItem(RELATION_TABLE_COLUMN_NAME, refIndex);
                var inheritedTypeConstructor = constructorsDict.GetValueOrDefault(relationType);
                // A table name with no matching subtype stops the whole load with an exception.
                if (inheritedTypeConstructor is null)
                    throw new NullReferenceException("Error retrieving the constructor for related table " + relationType);

                var instance = inheritedTypeConstructor();
                var relationTableName = instance.TableName;
                var relationTable = ds.getTable(relationTableName);
                var dataIndex = int.Parse(junctionTable.getItem(DATA_INDEX_COLUMN_NAME, refIndex));
                // If the related table is missing or empty, that reference is skipped, so the
                // result can be shorter than indices.
                if (relationTable is not null && relationTable.rowCount > 0)
                {
                    var addInstance = CManagedTurboDataTable.ReadLineFromTurboDataTable(dataIndex, ds, relationTable, instance);
                    retList.Add(addInstance);
                }
            }
            return retList;
        }
        else return new List<T>();
    }
}

public class CTurboDataSetFile
{
    public CTurboDataSet DataSet { get; private set; }
    public CTurboDataSetFile(string a_FileName)
    {
        //explicit throw if the file does not exist, this func is supposed to be thrown upwards cascadingly
        if (!Path.IsPathRooted(a_FileName))
        {
            // Relative file names are resolved against the directory of the executing assembly,
            // not the working directory.
            var libPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (libPath is not null)
                a_FileName = Path.Combine(libPath, a_FileName);
        }

        if (!Path.Exists(a_FileName))
            throw new FileNotFoundException("File " + a_FileName + " does not exist");

        DataSet = CTurboDataSet.createFromFile(a_FileName);
        // GetType() returns the runtime type, so properties declared by a derived class are
        // filled. Properties whose type neither derives from CManagedTurboDataTable nor has such a
        // generic argument are left untouched.
        foreach (var property in GetType().GetProperties())
        {
            object? loadList;
            if (!property.PropertyType.IsSubclassOf(typeof(CManagedTurboDataTable)) &&
               !property.PropertyType.GenericTypeArguments.Any(t => t.IsSubclassOf(typeof(CManagedTurboDataTable))))
                continue;

            // List<X> properties receive the rows of X's table; any other qualifying type is
            // loaded as a single object through Load.
            if (property.PropertyType is { IsGenericType: true } && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var argType = property.PropertyType.GetGenericArguments().First();
                loadList = CManagedTurboDataTable.LoadAsList(DataSet, argType, true);
            }
            else
            {
                loadList = CManagedTurboDataTable.Load(DataSet, property.PropertyType);
            }
            property.SetValue(this, loadList);
        }
    }
}
