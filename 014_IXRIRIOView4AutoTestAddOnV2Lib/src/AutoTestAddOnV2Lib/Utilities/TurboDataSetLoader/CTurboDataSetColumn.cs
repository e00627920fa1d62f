/*
 * Maps a model property to a dataset column. LoadColumnData gets the cell text for one line
 * through GetColumnString and falls back to the configured Default on empty cells. It then
 * converts the text with a custom SetterFunction or with ConvertPropertyValue and writes the
 * result into the property by reflection. Enumerable properties are split on ListSeparator and
 * converted element by element; SerializeColumn reverses this by joining elements with the same
 * separator. Column lookup tries ColumnName first and LegacyColumnNames second, and failures in
 * lookup and built-in conversion are recorded in LoadingError before the exception propagates.
 */
using System.Collections;
using System.Reflection;
using System.Text;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSetLoader;

[AttributeUsage(AttributeTargets.Property)]
public partial class CTurboDataSetColumn(string columnName) : Attribute
{
    /// <summary>
    /// Default holds the DefaultNotSet sentinel until configured, so null stays a usable default;
    /// GetDefault maps the sentinel back to null.
    /// </summary>
    public virtual object Default { get; init; } = default(DefaultNotSet);
    /// <summary>
    /// Empty is the cell text treated as missing, compared after trimming; with the default "",
    /// only blank cells count.
    /// </summary>
    public virtual string Empty { get; init; } = "";
    public virtual string ListSeparator { get; init; } = ",";
    public virtual Func<object?, string> SerializeFunction { get; init; } = o => o?.ToString() ?? "";
    public virtual bool Index { get; init; } = false;
    public virtual string ColumnName { get; init; } = columnName;
    public virtual bool Required { get; init; } = false;
    public virtual bool IsRelation { get; init; } = false;
    public object? GetDefault => Default is DefaultNotSet ? null : Default;
    public virtual bool IsNullable { get; init; } = false;
    public virtual List<string>? LegacyColumnNames { get; init; } = null;
    public virtual Func<string, string> LegacyConversion {get; init;} = null!;
    public virtual Func<string, object>? SetterFunction { get; init; } = null;
    public virtual bool DoNotCompare { get; init; } = false;
    public virtual Func<object?, object?, bool> IsEqualFunction {get; init;} = null!;
    
    /// <summary>Contains the error while loading the file, if any</summary>
    public virtual string LoadingError { get; protected set; } = null!;

    /// <summary>
    /// string is excluded because it implements IEnumerable itself and must be loaded as a scalar.
    /// </summary>
    private static bool propIsEnumerable(PropertyInfo a_PropertyInfo)
    {
        var propInterfaces = a_PropertyInfo.PropertyType.GetInterfaces();
        return (a_PropertyInfo.PropertyType != typeof(string)) && propInterfaces.Any(i => i == typeof(IEnumerable));
    }

    /// <summary>
    /// Empty pieces are dropped but not trimmed: "1,,2" gives ["1", "2"] and "1, 2" gives ["1", "
    /// 2"].
    /// </summary>
    protected static List<string> getValueListFromColumn(CTurboDataSetColumn a_ColumnInfo, string a_ColumnString)
        => a_ColumnString.Split(a_ColumnInfo.ListSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();

    public virtual void setEnumerableValue(ITurboDataSetTable a_TableInstance, PropertyInfo a_Prop, string a_ColumnString)
    {
        var lstValues = getValueListFromColumn(this, a_ColumnString);
        // first try to handle arrays
        if (a_Prop.PropertyType.IsArray)
        {
            // The array is sized to the element count and filled in order, each element converted
            // by SetterFunction if set or else by ConvertPropertyValue against the element type.
            var arr = Array.CreateInstance(a_Prop.PropertyType.GetElementType(), lstValues.Count);
            if (SetterFunction is not null)
            {
                for (int i = 0; i < lstValues.Count; ++i)
                    arr.SetValue(SetterFunction(lstValues[i]), i);
            }
            else
            {
                for (int i = 0; i < lstValues.Count; ++i)
                {
                    arr.SetValue(ConvertPropertyValue(lstValues[i], a_Prop, a_Prop.PropertyType.GetElementType()), i);
                }
            }
            a_Prop.SetValue(a_TableInstance, arr);
            return;
        }

        // handle other types of enumerable
        var elementType = a_Prop.PropertyType.GetGenericArguments().First();
        // Non-array enumerables must be generic types with a public parameterless constructor that
        // implement IList; the element type comes from the first generic argument.
        var lstInstance = (IList)Activator.CreateInstance(a_Prop.PropertyType);

        if (SetterFunction is not null)
            foreach (var strValue in lstValues)
                lstInstance.Add(SetterFunction(strValue));
        else
            foreach (var strValue in lstValues)
                lstInstance.Add(ConvertPropertyValue(strValue, a_Prop, elementType));
        a_Prop.SetValue(a_TableInstance, lstInstance);
    }

    private string loadLegacyColumn(int a_line, CTurboDataTable a_Table)
    {
        // The first legacy name found in the table wins, so list order sets priority.
        var columnName = LegacyColumnNames?.FirstOrDefault(a_Table.containsColumn);
        if (columnName is not null)
        {
            var columnItem = a_Table.getItem(columnName, a_line).Trim();
            // do conversion function, if set
            var retStr = columnItem;
            // LegacyConversion runs only on legacy cells, rewriting old text into the current
            // format before normal conversion.
            if (LegacyConversion is not null) retStr = LegacyConversion(columnItem);
            return retStr;
        }

        // When no legacy column matches, "" is returned rather than null, so GetColumnString
        // treats it as an empty cell rather than an absent column.
        return "";
    }

    protected void setDefaultValue(ITurboDataSetTable a_TableInstance, PropertyInfo a_Prop)
    {
        // With a non-null Default the Nullable wrapper is stripped, so Convert.ChangeType targets
        // the underlying type; e.g. Default 5 on a long? property is stored as 5L.
        var type = Default == null ? a_Prop.PropertyType : Nullable.GetUnderlyingType(a_Prop.PropertyType) ?? a_Prop.PropertyType;
        try
        {
            // special case, when we have a nullable that is null, we set that to null
            if (Nullable.GetUnderlyingType(a_Prop.PropertyType) is not null && Default is null)
            {
                a_Prop.SetValue(a_TableInstance, null);
            }
            else
            {
                a_Prop.SetValue(a_TableInstance, Convert.ChangeType(Default, type), null);
            }
        }
        catch (Exception e)
        {
            // Conversion failures are only written to the console, and the property keeps its
            // previous value.
            Console.WriteLine($"Cannot convert default value {Default} to type {type} for Property {a_Prop.Name} ({e})");
        }
    }

    public string? GetColumnString(int a_Line, CTurboDataSet a_Ds, ITurboDataSetTable a_TableInstance, CTurboDataTable a_Table, PropertyInfo a_Prop)
    {
        string? columnString = null;
        // Cells are trimmed, so surrounding whitespace never reaches conversion or the Empty
        // comparison.
        if (a_Table.containsColumn(ColumnName)) 
            columnString = a_Table.getItem(ColumnName, a_Line).Trim();
        else if (LegacyColumnNames != null)
            // try with all legacy column names we know
            columnString = loadLegacyColumn(a_Line, a_Table);
        
        if (columnString == null || columnString == Empty)
        {
            // Required without a Default rejects both an absent column and an empty cell.
            if (Required && Default is DefaultNotSet)
            {
                LoadingError = $"{ColumnName} was not present in table {a_Table.name} (line {a_Line}), but is Required";
                throw new ArgumentException(LoadingError);
            }
        }
            
        
        // Required with a Default still rejects a column that is absent altogether (null), while
        // an empty cell falls through to the default.
        if (columnString == null && Required && Default is not DefaultNotSet)
        {
            LoadingError = $"Column {ColumnName} is null in table {a_Table.name}, but required";
            throw new ArgumentException(LoadingError);
        }

        return columnString;
    }

    public virtual void LoadColumnData(int a_line, CTurboDataSet a_Ds, ITurboDataSetTable a_TableInstance, CTurboDataTable a_Table, PropertyInfo a_Prop)
    {
        var columnString = GetColumnString(a_line, a_Ds, a_TableInstance, a_Table, a_Prop);

        // handle empty cells first
        if ((columnString == null || columnString == Empty) && Default is not DefaultNotSet)
        {
            setDefaultValue(a_TableInstance, a_Prop);
            return;
        }

        // An absent, non-required column without a default continues as "", which built-in
        // conversion maps to the type's empty value, e.g. 0 for int or null for a nullable.
        columnString ??= "";

        // Exceptions from SetterFunction are not caught here and leave LoadingError unchanged.
        if (SetterFunction is not null)
        {
            if (propIsEnumerable(a_Prop))
            {
                setEnumerableValue(a_TableInstance, a_Prop, columnString);
                return;
            }
            a_Prop.SetValue(a_TableInstance, SetterFunction(columnString));
            return;
        }
        try
        {
            if (propIsEnumerable(a_Prop))
            {
                setEnumerableValue(a_TableInstance, a_Prop, columnString);
            }
            else
            {
                // Nullable properties are converted against their underlying type, while
                // ConvertPropertyValue still receives the property so it knows null is allowed.
                var type = Nullable.GetUnderlyingType(a_Prop.PropertyType) ?? a_Prop.PropertyType;
                var propValue = ConvertPropertyValue(columnString, a_Prop, type);
                a_Prop.SetValue(a_TableInstance, propValue);
            }
        }
        catch (NullReferenceException e)
        {
            // A NullReferenceException during conversion is rethrown as FormatException carrying
            // the offending text; other exceptions are recorded and rethrown unchanged.
            var message = $"Cannot convert given string {columnString} to type {a_Prop.PropertyType} for Property {a_Prop.Name} ({e})";
            Console.WriteLine(message);
            LoadingError = message;
            throw new FormatException(message);

        }
        catch (Exception e)
        {
            LoadingError = "Error setting value: " + e.Message;
            throw;
        }
    }

    /// <summary>Create an instance of a supported C# type from a string
    /// converts the given string value to match the a_Type target type and numeric system, stored in a_Prop.
    /// </summary>
    public static object? ConvertPropertyValue(string a_strValue, PropertyInfo a_Prop, Type a_Type)
    {
        // Nullability comes from the property type, not a_Type, so callers may pass the unwrapped
        // underlying type.
        bool isNullable = Nullable.GetUnderlyingType(a_Prop.PropertyType) is not null;
        // Dispatch uses the lowercased CLR type name, e.g. System.Int32 becomes "int32".
        var typeName = a_Type.Name.ToLower();
        if (isNullable && a_strValue == "") return null;

        // handle enums
        if (a_Type.IsEnum)
        {
            // Enum text may be a member name, matched case-sensitively, or a numeric value such as
            // "2".
            Enum.TryParse(a_Type, a_strValue, out var enumValue);
            return enumValue;
        }

        // else, we use the class type
        switch (typeName)
        {
            case "boolean":
            case "bool":
                // Convert.ToBoolean accepts "True" or "false" in any case but throws
                // FormatException on "1" or "yes".
                return ConvertOrDefault(a_strValue, false, isNullable, Convert.ToBoolean);
            case "char":
                // A char target gets the single character of the string.
                return ConvertOrDefault(a_strValue, '\0', isNullable, Convert.ToChar);
            case "string":
                return a_strValue;
            case "int16":
            case "short":
                return ConvertOrDefault(a_strValue, (short)0, isNullable, Convert.ToInt16);
            case "int32":
            case "int":
                // Signed types use culture-aware base-10 parsing only, so "0x10" throws
                // FormatException.
                return ConvertOrDefault(a_strValue, 0, isNullable, Convert.ToInt32);
            case "long":
            case "int64":
                return ConvertOrDefault(a_strValue, (long)0, isNullable, Convert.ToInt64);
            case "byte":
                (string newValue, int numberBase) = SplitNumberBase(a_strValue);
                // Unsigned types and byte accept 0x and 0b prefixes: "0x1F" becomes ("1F", 16) and
                // then 31, "0b101" becomes 5, and "255" stays base 10.
                return ConvertWithBaseOrDefault(newValue, (byte)0, isNullable, Convert.ToByte, numberBase);
            case "uint16":
            case "ushort":
                (string newValueushort, int numberBaseushort) = SplitNumberBase(a_strValue);
                return ConvertWithBaseOrDefault(newValueushort, (ushort)0, isNullable, Convert.ToUInt16, numberBaseushort);
            case "uint":
            case "uint32":
                (string newValueint, int numberBaseint) = SplitNumberBase(a_strValue);
                return ConvertWithBaseOrDefault(newValueint, (uint)0, isNullable, Convert.ToUInt32, numberBaseint);
            case "uint64":
            case "ulong":
                (string newValueulong, int numberBaseulong) = SplitNumberBase(a_strValue);
                return ConvertWithBaseOrDefault(newValueulong, (ulong)0, isNullable, Convert.ToUInt64, numberBaseulong);
            case "float":
            case "single":
                // Single properties get a float back.
                return ConvertOrDefault(a_strValue, 0f, isNullable, Convert.ToSingle);
            case "double":
                return ConvertOrDefault(a_strValue, 0d, isNullable, Convert.ToDouble);
            case "decimal":
                return ConvertOrDefault(a_strValue, 0m, isNullable, Convert.ToDecimal);
            case "datetime":
                // Dates are parsed by Convert.ToDateTime using the current culture.
                return ConvertOrDefault(a_strValue, DateTime.MinValue, isNullable, Convert.ToDateTime);
            case "guid":
                return ConvertOrDefault(a_strValue, Guid.Empty, isNullable, Guid.Parse);
            default:
                // Any other type, such as TimeSpan or Point, raises TypeLoadException, so such
                // properties need a SetterFunction.
                throw new TypeLoadException(a_Type.Name + " unsupported Type");
        }
    }

    public virtual string SerializeColumn(ITurboDataSetTable a_SaveData, CTurboDataSet a_Ds, PropertyInfo a_Prop, string a_TableName)
    {
        var objectValue = a_Prop.GetValue(a_SaveData);
        // Strings are IEnumerable but are serialized whole; null values go straight to
        // SerializeFunction, which by default turns them into "".
        if (objectValue is not null && objectValue is not string && (objectValue is IEnumerable || a_Prop.PropertyType.IsArray))
        {
            var sb = new StringBuilder();

            foreach (var subObject in (IEnumerable)objectValue)
                sb.Append(SerializeFunction(subObject) + ListSeparator);
            // Each element is followed by the separator, so one trailing character is cut: [1, 2,
            // 3] with "," becomes "1,2,3," and then "1,2,3"; an empty list gives "".
            if (sb.Length > 1)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        return SerializeFunction(objectValue);

    }

    internal static (string newValue, int numberBase) SplitNumberBase(string strValue)
    {
        int numberBase = 10;
        // Prefixes are matched case-sensitively, so "0X1F" stays base 10 and fails to convert.
        if (strValue.StartsWith("0x"))
        {
            // hexadecimal number
            numberBase = 16;
            strValue = strValue.Substring(2);
        }
        else if (strValue.StartsWith("0b"))
        {
            // binary
            numberBase = 2;
            strValue = strValue.Substring(2);
        }

        return (strValue, numberBase);
    }

    /// <summary>
    /// Empty text returns emptyStringValue, or default(T) when nullable; any other text goes to
    /// conversionFunc, whose exceptions propagate.
    /// </summary>
    internal static T ConvertOrDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, T> conversionFunc)
    {
        if (isNullable && strValue == "") return default;
        if (strValue == "") return emptyStringValue;
        return conversionFunc(strValue);
    }
    internal static T? ConvertWithBaseOrDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, int, T> conversionFunc, int numberBase)
    {
        if (isNullable && strValue == "") return default;
        if (strValue == "") return emptyStringValue;
        return conversionFunc(strValue, numberBase);
    }
}
