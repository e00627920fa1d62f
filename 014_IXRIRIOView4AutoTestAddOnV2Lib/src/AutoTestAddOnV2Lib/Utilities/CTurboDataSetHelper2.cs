/*
 * Maps rows of named tables in a turbo data set to and from typed objects, using reflection over
 * public properties marked with the column attribute. On the read side, LoadAsList and LoadSingle
 * find a table by name and call ReadLineFromTurboDataTable for each row. That method picks the
 * cell text from the column or a legacy column, then applies defaults, a setter function, list
 * splitting, related-row loading or ConvertAndSetProperty. On the write side, WriteToDataSet and
 * WriteListToDataSet create a missing table from the attribute order and append rows. Related
 * lists go into their own tables and are referenced by joined row numbers. IsEqual and Differences
 * compare column properties, recursing into related lists.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities {
    public abstract partial class CTurboDataSetHelper2 {
        /// <summary>
        /// Reads every row of the table into a new T, in row order. The table name defaults to the
        /// TableName of a freshly constructed T.
        /// </summary>
        public static List<T> LoadAsList<T>(CTurboDataSet ds, String tableName = null, Boolean ignoreEmptyTable = true) where T : CManagedTurboDataTable, new() {
            T emptyObject = new T();
            // A null tableName means "use the type's own table", so one row type can also be read
            // from a differently named table by passing a name.
            if (tableName == null) {
                tableName = emptyObject.TableName;
            }
            CTurboDataTable table = ds.getTable(tableName);
            // Pre-sizing the list to rowCount avoids regrowth. Each row is mapped independently by
            // ReadLineFromTurboDataTable.
            if (table != null && table.rowCount > 0) {
                List<T> loadData = new(table.rowCount);
                for (int i = 0; i < table.rowCount; i++) {
                    loadData.Add(ReadLineFromTurboDataTable<T>(i, ds, table));
                }
                return loadData;
            } else if (!ignoreEmptyTable && table == null) { 
                throw new ArgumentException("Table '" + tableName + "' not found in data set " + ds.name);
            } else {
                return [];
            }
        }

        /// <summary>
        /// Reads row 0 of the table into a T. A missing table always throws here, while a table
        /// with no rows yields the newly constructed T with its constructor values.
        /// </summary>
        public static T LoadSingle<T>(CTurboDataSet ds, String tableName = null) where T : CManagedTurboDataTable, new() {
            T emptyObject = new T();
            if (tableName == null) {
                tableName = emptyObject.TableName;
            }
            CTurboDataTable table = ds.getTable(tableName);
            if (table != null && table.rowCount > 0) {
                // Rows after the first are ignored; the only trace of them is a console line.
                if (table.rowCount > 1) {
                    Console.WriteLine("Table '" + tableName + "' has more than 1 column");
                }
                return ReadLineFromTurboDataTable<T>(0, ds, table);
            } else if (table == null) {
                throw new ArgumentException("Table '" + tableName + "' not found in data set " + ds.name);
            } else {
                return emptyObject;
            }
        }

        /// <summary>
        /// Fills one object from row iLine. For each column attribute on each public property, the
        /// cell text is found first, and then exactly one branch decides the value. Example: an int
        /// property on column "Count" with cell " 7 " is trimmed to "7", and ConvertAndSetProperty
        /// sets it to 7. An existing instance can be passed in to be filled in place.
        /// </summary>
        public static Table ReadLineFromTurboDataTable<Table>(int iLine, CTurboDataSet a_ds, CTurboDataTable a_table, Table tableInstance = default) where Table : new() {
            // For a reference type the default argument is null, so a new instance is created.
            // Properties that end up untouched keep the values set by that constructor.
            if (tableInstance == null) {
                tableInstance = new Table();
            }

            // Properties are processed in reflection order. A property with several column
            // attributes is processed once per attribute, so later attributes can overwrite
            // earlier results.
            PropertyInfo[] propInfo = tableInstance.GetType().GetProperties();
            foreach (PropertyInfo prop in propInfo) {
                Attribute[] attrs = Attribute.GetCustomAttributes(prop);
                foreach (Attribute attr in attrs) {
                    // IsSubclassOf is false for the type itself, so the equality test catches the
                    // plain attribute and the subclass test catches TurboDataSetColumnRelation<T>.
                    if (attr.GetType() == typeof(TurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(TurboDataSetColumn))) {
                        TurboDataSetColumn tdsAttribute = (TurboDataSetColumn)attr;
                        String tempString = null;

                        Type[] interfaces = prop.PropertyType.GetInterfaces();
                        // String implements IEnumerable, so it is excluded; otherwise a string
                        // property would take the list path and be split.
                        bool isIEnumerable = prop.PropertyType != typeof(String) && interfaces.Any(i => i == typeof(IEnumerable));
                        // The current column name wins over legacy names whenever the table has
                        // it. The cell text is trimmed before any further use.
                        if (a_table.containsColumn(tdsAttribute.ColumnName)) {
                            tempString = a_table.getItem(tdsAttribute.ColumnName, iLine).Trim();
                        } else if (tdsAttribute.LegacyColumnNames != null) {
                            // Legacy names are tried in list order, and the first one present in
                            // the table supplies the value.
                            String matchingKey = tdsAttribute.LegacyColumnNames.FirstOrDefault(a_table.containsColumn);
                            if (matchingKey != null) {
                                String matchingValue = a_table.getItem(matchingKey, iLine).Trim();
                                tempString = matchingValue;
                                // LegacyConversion applies only to values taken from a legacy
                                // column. It receives the trimmed text, and its result is not
                                // trimmed again.
                                if (tdsAttribute.LegacyConversion != null) {
                                    tempString = tdsAttribute.LegacyConversion(matchingValue);
                                }
                            }
                        }
                        // A missing cell is an error only when the column is Required and has no
                        // Default. Required has no effect once a Default is given.
                        if (tempString == null && tdsAttribute.Required && tdsAttribute.Default is TurboDataSetColumn.DefaultNotSet) {
                            throw new ArgumentException(tempString + " was not found in table " + a_table.name);
                        } else if ((tempString == null || tempString == tdsAttribute.Empty) && tdsAttribute.Default is not TurboDataSetColumn.DefaultNotSet) {
                            Type t;
                            if (tdsAttribute.Default == null) {
                                t = prop.PropertyType;
                            } else {
                                t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                            }
                            try {
                                // This if-statement works around the fact that the conversion type for Nullables is generally the underlying type, not the nullable type
                                if (Nullable.GetUnderlyingType(prop.PropertyType) != null && tdsAttribute.Default == null) {
                                    prop.SetValue(tableInstance, null); 
                                } else {
                                    prop.SetValue(tableInstance, Convert.ChangeType(tdsAttribute.Default, t));                                    
                                }
                            } catch (Exception ex) {
                                Console.WriteLine($"Cannot convert default value {tdsAttribute.Default} to type {t} for Property {prop.Name} ({ex})");
                                // A Default that cannot be converted is only logged. The property
                                // keeps its prior value, and processing moves on to the next
                                // attribute.
                                continue;
                            }
                        } else if (tempString == null) {
                            continue;
                        } else if (tdsAttribute.SetterFunction != null) {
                            prop.SetValue(tableInstance, tdsAttribute.SetterFunction(tempString));
                        } else {
                            try {
                                // The property is given a fresh List<element>, which is then read
                                // back through the getter and filled. The property type must
                                // therefore accept a List<T>, such as List<T>, IList<T> or
                                // IEnumerable<T>.
                                if (isIEnumerable) {
                                    // A property type without generic arguments, such as an array,
                                    // makes First() throw. That exception surfaces as the
                                    // FormatException below.
                                    Type genericType = prop.PropertyType.GetGenericArguments().First();
                                    Object newListInstance = Activator.CreateInstance(typeof(List<>).MakeGenericType(genericType));
                                    prop.SetValue(tableInstance, newListInstance);
                                    IList list = (IList)prop.GetValue(tableInstance);

                                    // Empty pieces are dropped, so "1,,2" gives two elements and
                                    // an empty cell gives an empty list rather than no list.
                                    List<String> splitList = tempString.Split(tdsAttribute.ListSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    // For a relation column, the pieces are row numbers in the
                                    // related type's table. Those rows are loaded through the
                                    // attribute's own LoadAsList, called by reflection.
                                    if (attr.GetType().IsGenericType && attr.GetType().GetGenericTypeDefinition() == typeof(TurboDataSetColumnRelation<>)) {
                                        MethodInfo method = attr.GetType().GetMethod("LoadAsList");
                                        Type relationType = attr.GetType().GetGenericArguments().First();
                                        if (method == null) {
                                            throw new MethodAccessException("LoadAsList not found");
                                        }
                                        // The Select is lazy, so int.Parse runs inside LoadAsList.
                                        // A non-numeric piece still ends up as the FormatException
                                        // below, wrapped by the reflective Invoke.
                                        IEnumerable<int> indices = splitList.Select(i => int.Parse(i));
                                        object result = method.Invoke(attr, [a_ds, indices]);
                                        if (result is IEnumerable enumerable) {
                                            foreach (var item in enumerable) {
                                                list?.Add(item);
                                            }
                                        }
                                    } else {
                                        // Each element goes through ConvertListElement, so
                                        // elements follow the same rules as scalar properties,
                                        // including hex or binary prefixes and nullable element
                                        // types.
                                        splitList.ForEach(v => list?.Add(ConvertListElement(v, genericType)));
                                    }
                                } else {
                                    // The underlying type selects the conversion case, for example
                                    // int for an int? property. ConvertAndSetProperty still reads
                                    // nullability from the property itself.
                                    Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                                    ConvertAndSetProperty(tempString, prop, tableInstance, t);
                                }
                            } catch (Exception ex) {
                                // Every conversion failure in this branch is logged and rethrown
                                // as a FormatException. The original exception survives only as
                                // text in the message.
                                string errStr = $"Cannot convert given string {tempString} to type {prop.PropertyType} for Property {prop.Name} ({ex})";
                                Console.WriteLine(errStr);
                                throw new FormatException(errStr);
                            }
                        }
                    }
                }
            }
            return tableInstance;
        }

        /// <summary>
        /// Gives ConvertListElement a property to convert into, because ConvertAndSetProperty works
        /// only through a PropertyInfo.
        /// </summary>
        private class ListElementHolder<TElement> {
            public TElement Value { get; set; }
        }

        /// <summary>
        /// Converts one list element by setting Value on a holder of the element type and reading
        /// it back. Example: "0x10" with element type byte gives 16. For a nullable element type
        /// the holder property is nullable, so "" gives null.
        /// </summary>
        private static object ConvertListElement(string strValue, Type elementType) {
            object holder = Activator.CreateInstance(typeof(ListElementHolder<>).MakeGenericType(elementType));
            PropertyInfo valueProp = holder.GetType().GetProperty("Value");
            ConvertAndSetProperty(strValue, valueProp, holder, Nullable.GetUnderlyingType(elementType) ?? elementType);
            return valueProp.GetValue(holder);
        }

        /// <summary>
        /// Strips a base prefix for the unsigned conversions: "0x1F" gives ("1F", 16), "0b101"
        /// gives ("101", 2), and anything else stays base 10. The prefixes are case-sensitive, so
        /// "0X1F" stays base 10 and then fails to parse.
        /// </summary>
        internal static (string strValue, int numberBase) ParseIntString(string strValue) {
            int numberBase = 10;
            if (strValue.StartsWith("0x")) {
                numberBase = 16;
                strValue = strValue[2..];
            } else if (strValue.StartsWith("0b")) {
                numberBase = 2;
                strValue = strValue[2..];
            }
            return (strValue, numberBase);
        }
        /// <summary>
        /// Returns emptyStringValue for "", otherwise the converted value. T is inferred from
        /// emptyStringValue as a non-nullable type, so the isNullable branch yields that type's
        /// zero value, not null. A null for empty nullable properties comes from the early return
        /// in ConvertAndSetProperty.
        /// </summary>
        internal static T ConvertStringOrGetDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, T> conversionFunc) {
            if (isNullable && strValue == "") {
                return default(T);
            } else if (strValue == "") {
                return emptyStringValue;
            } else {
                return conversionFunc(strValue);
            }
        }

        /// <summary>
        /// Same as the overload above, but passes the base from ParseIntString to
        /// Convert.ToXxx(string, int), which accepts bases 2, 8, 10 and 16.
        /// </summary>
        internal static T ConvertStringOrGetDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, int, T> conversionFunc, int numberBase) {
            if (isNullable && strValue == "") {
                return default(T);
            } else if (strValue == "") {
                return emptyStringValue;
            } else {
                return conversionFunc(strValue, numberBase);
            }
        }

        /// <summary>
        /// Converts strValue to typ and stores it in prop on oData. The case is chosen by typ.Name
        /// in lower case, for example "Int32" becomes "int32". The method returns true on every
        /// handled path and throws otherwise.
        /// </summary>
        public static bool ConvertAndSetProperty(string strValue, PropertyInfo prop, object oData, Type typ) {
            bool isNullable = Nullable.GetUnderlyingType(prop.PropertyType) != null;
            string typeName = typ.Name.ToLower();
            // Enums are handled before the empty check, so an enum property given "" goes through
            // TryParse too. TryParse accepts names and numeric strings; its result is discarded,
            // and a failed parse leaves recvData null.
            if (typ.IsEnum) {
                _ = Enum.TryParse(typ, strValue, out var recvData);
                prop.SetValue(oData, recvData);
                return true;
            }
            // An empty string on a nullable property always becomes null, before any type-specific
            // parsing runs.
            if (isNullable && strValue == "") {
                prop.SetValue(oData, null);
                return true;
            }
            switch (typeName) {
                case "boolean":
                case "bool":
                    // Convert.ToBoolean accepts "True" or "False" in any case; text such as "1"
                    // throws.
                    bool? boolValue = ConvertStringOrGetDefault(strValue, false, isNullable, Convert.ToBoolean);
                    prop.SetValue(oData, boolValue);
                    return true;
                case "string":
                    prop.SetValue(oData, strValue);
                    return true;
                case "char":
                    char? charValue = ConvertStringOrGetDefault(strValue, '\0', isNullable, Convert.ToChar);
                    prop.SetValue(oData, charValue);
                    return true;
                case "int16":
                case "short":
                    short? shortValue = ConvertStringOrGetDefault(strValue, (short)0, isNullable, Convert.ToInt16);
                    prop.SetValue(oData, shortValue);
                    return true;
                case "int32":
                case "int":
                    int? int32Value = ConvertStringOrGetDefault(strValue, 0, isNullable, Convert.ToInt32);
                    prop.SetValue(oData, int32Value);
                    return true;
                case "long":
                case "int64":
                    long? longValue = ConvertStringOrGetDefault(strValue, 0L, isNullable, Convert.ToInt64);
                    prop.SetValue(oData, longValue);
                    return true;
                case "byte":
                    // Only the unsigned integer types honour the 0x and 0b prefixes. Signed ones
                    // such as int32 parse plain base-10 text only.
                    var (strByteValue, strByteNumberBase) = ParseIntString(strValue);
                    byte? byteValue = ConvertStringOrGetDefault(strByteValue, (byte)0, isNullable, Convert.ToByte, strByteNumberBase);
                    prop.SetValue(oData, byteValue);
                    return true;
                case "uint16":
                case "ushort":
                    var (strUshortValue, strUshortNumberBase) = ParseIntString(strValue);
                    ushort? ushortValue = ConvertStringOrGetDefault(strUshortValue, (ushort)0, isNullable, Convert.ToUInt16, strUshortNumberBase);
                    prop.SetValue(oData, ushortValue);
                    return true;
                case "uint":
                case "uint32":
                    var (strUint32Value, strUint32NumberBase) = ParseIntString(strValue);
                    uint? uint32Value = ConvertStringOrGetDefault(strUint32Value, 0u, isNullable, Convert.ToUInt32, strUint32NumberBase);
                    prop.SetValue(oData, uint32Value);
                    return true;
                case "uint64":
                case "ulong":
                    var (strUint64Value, strUint64NumberBase) = ParseIntString(strValue);
                    ulong? uint64Value = ConvertStringOrGetDefault(strUint64Value, 0ul, isNullable, Convert.ToUInt64, strUint64NumberBase);
                    prop.SetValue(oData, uint64Value);
                    return true;
                case "single":
                case "float":
                    float? floatValue = ConvertStringOrGetDefault(strValue, 0f, isNullable, Convert.ToSingle);
                    prop.SetValue(oData, floatValue);
                    return true;
                case "double":
                    double? doubleValue = ConvertStringOrGetDefault(strValue, 0d, isNullable, Convert.ToDouble);
                    prop.SetValue(oData, doubleValue);
                    return true;
                case "decimal":
                    decimal? decimalValue = ConvertStringOrGetDefault(strValue, 0m, isNullable, Convert.ToDecimal);
                    prop.SetValue(oData, decimalValue);
                    return true;
                case "datetime":
                    var datetimeValue = ConvertStringOrGetDefault(strValue, DateTime.MinValue, isNullable, Convert.ToDateTime);
                    prop.SetValue(oData, datetimeValue);
                    return true;
                case "guid":
                    Guid guidValue = ConvertStringOrGetDefault(strValue, Guid.Empty, isNullable, Guid.Parse);
                    prop.SetValue(oData, guidValue);
                    return true;

                // Any other type name, for example a class type without a SetterFunction, raises
                // TypeLoadException. The read path rethrows it as FormatException.
                default:
                    throw new TypeLoadException(typ.Name + " unsupported Type");
            }
        }

        /// <summary>
        /// Base class for row types. Subclasses supply TableName and Clone and mark their column
        /// properties with the attribute; the generic loaders also require a public parameterless
        /// constructor.
        /// </summary>
        public abstract class CManagedTurboDataTable : ICloneable {
            public abstract String TableName { get; }

            public abstract object Clone();
            /// <summary>
            /// Copies only column-attributed properties onto a new T, and the copy is shallow, so
            /// list properties share the same instance. Properties are read from this object's
            /// runtime type, so T should be that type.
            /// </summary>
            public object Clone<T>() where T : CManagedTurboDataTable, new() {
                T cloneObject = new T();
                Type type = GetType();
                foreach (PropertyInfo prop in type.GetProperties()) {
                    foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                        if (attr.GetType() == typeof(TurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(TurboDataSetColumn))) {
                            var value = prop.GetValue(this);
                            prop.SetValue(cloneObject, value);
                        }
                    }
                }
                return cloneObject;
            }

            /// <summary>
            /// Returns false at the first differing column. Index and DoNotCompare columns are
            /// skipped, and IsEqualFunction replaces the built-in test when set.
            /// </summary>
            public bool IsEqual(CManagedTurboDataTable a_TurboDataSetTable) {
                Type type = GetType();
                foreach (PropertyInfo prop in type.GetProperties()) {
                    foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                        Type attrType = attr.GetType();
                        if (attrType == typeof(TurboDataSetColumn) || attrType.IsSubclassOf(typeof(TurboDataSetColumn))) {
                            // Index values are assigned from row positions when saving, so two
                            // rows with equal content can carry different indices.
                            if (!((TurboDataSetColumn)attr).Index && !((TurboDataSetColumn)attr).DoNotCompare) {
                                var thisValue = prop.GetValue(this);
                                var otherValue = prop.GetValue(a_TurboDataSetTable);
                                if (((TurboDataSetColumn)attr).IsEqualFunction != null) {
                                    if (!((TurboDataSetColumn)attr).IsEqualFunction(thisValue, otherValue)) {
                                        return false;
                                    }
                                } else {
                                    // Two nulls count as equal; exactly one null counts as
                                    // different.
                                    if (thisValue != null || otherValue != null) {
                                        if ((thisValue == null && otherValue != null) || (thisValue != null && otherValue == null)) {
                                            return false;
                                        } else if (attrType.IsGenericType && attrType.GetGenericTypeDefinition() == typeof(TurboDataSetColumnRelation<>)) {
                                            var thisEnumerable = thisValue as IEnumerable<CManagedTurboDataTable>;
                                            var otherEnumerable = otherValue as IEnumerable<CManagedTurboDataTable>;
                                            int? thisCount = thisEnumerable?.Count();
                                            int? otherCount = otherEnumerable?.Count();
                                            if (thisCount != otherCount || thisEnumerable == null || otherEnumerable == null) {
                                                return false;
                                            }
                                            foreach (var tuple in thisEnumerable.Zip(otherEnumerable, Tuple.Create)) {
                                                if (!tuple.Item1.IsEqual(tuple.Item2)) {
                                                    return false;
                                                }
                                            }
                                        } else if (!ValuesEqual(thisValue, otherValue)) {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// Applies the same rules as IsEqual but collects every difference instead of stopping.
            /// Entries are named by a dotted path built from namePrefix and the property name.
            /// </summary>
            public List<SaveDataDiff> Differences(CManagedTurboDataTable a_TurboDataSetTable, string namePrefix = "") {
                List<SaveDataDiff> differences = new();
                Type type = GetType();
                foreach (PropertyInfo prop in type.GetProperties()) {
                    foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                        Type attrType = attr.GetType();
                        if (attrType == typeof(TurboDataSetColumn) || attrType.IsSubclassOf(typeof(TurboDataSetColumn))) {
                            if (!((TurboDataSetColumn)attr).Index && !((TurboDataSetColumn)attr).DoNotCompare) {
                                var thisValue = prop.GetValue(this);
                                var otherValue = prop.GetValue(a_TurboDataSetTable);
                                if (((TurboDataSetColumn)attr).IsEqualFunction != null) {
                                    if (!((TurboDataSetColumn)attr).IsEqualFunction(thisValue, otherValue)) {
                                        differences.Add(new(namePrefix + prop.Name, otherValue, thisValue));
                                    }
                                } else {
                                    if (thisValue != null || otherValue != null) {
                                        if ((thisValue == null && otherValue != null) || (thisValue != null && otherValue == null)) {
                                            differences.Add(new(namePrefix + prop.Name, otherValue, thisValue));
                                        } else if (attrType.IsGenericType && attrType.GetGenericTypeDefinition() == typeof(TurboDataSetColumnRelation<>)) {
                                            var thisEnumerable = thisValue as IEnumerable<CManagedTurboDataTable>;
                                            var otherEnumerable = otherValue as IEnumerable<CManagedTurboDataTable>;
                                            int? thisCount = thisEnumerable?.Count();
                                            int? otherCount = otherEnumerable?.Count();
                                            if (thisCount != otherCount || thisEnumerable == null || otherEnumerable == null) {
                                                // A count mismatch is reported as one ".Count()"
                                                // entry, and the elements are not compared.
                                                differences.Add(new(namePrefix + prop.Name + ".Count()", thisEnumerable?.Count(), otherEnumerable?.Count()));
                                            } else {
                                                // Builds the element path. Example: prefix "" and
                                                // property "Items" give "Items[0].Name". Prefix
                                                // "Items[0]." and property "Sub" give
                                                // "Items[0].Sub[1].X".
                                                string listPrefix = namePrefix != "" ? (namePrefix.EndsWith(".") ? namePrefix + prop.Name : namePrefix + "." + prop.Name) : prop.Name;
                                                int index = 0;
                                                foreach (var tuple in thisEnumerable.Zip(otherEnumerable, Tuple.Create)) {
                                                    differences.AddRange(tuple.Item1.Differences(tuple.Item2, $"{listPrefix}[{index}]."));
                                                    index += 1;
                                                }
                                            }
                                        } else if (!ValuesEqual(thisValue, otherValue)) {
                                            differences.Add(new(namePrefix + prop.Name, otherValue, thisValue));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return differences;
            }

            /// <summary>
            /// Callers have already handled nulls, so thisValue is non-null here. Non-string
            /// sequences are compared element by element with Equals, and everything else with
            /// Equals directly.
            /// </summary>
            private static bool ValuesEqual(object thisValue, object otherValue) {
                if (thisValue is IEnumerable thisList && thisValue is not string && otherValue is IEnumerable otherList) {
                    return thisList.Cast<object>().SequenceEqual(otherList.Cast<object>());
                }
                return thisValue.Equals(otherValue);
            }

            /// <summary>
            /// Reads all rows from this type's default table. A missing table gives an empty list,
            /// because ignoreEmptyTable stays true.
            /// </summary>
            public static List<T> LoadList<T>(CTurboDataSet ds) where T : CManagedTurboDataTable, new() {
                List<T> loadData = LoadAsList<T>(ds);
                return loadData;
            }

            /// <summary>
            /// Reads row 0 from this type's default table; a missing table throws.
            /// </summary>
            public static T Load<T>(CTurboDataSet ds) where T : CManagedTurboDataTable, new() {
                T loadData = LoadSingle<T>(ds);
                return loadData;
            }

            /// <summary>
            /// Appends this object as one new row, one string per column attribute. The strings
            /// follow the same property order that CreateDataSetTable uses for columns, which keeps
            /// values aligned with columns.
            /// </summary>
            public void WriteToDataSet(CTurboDataSet ds) {
                var table = CreateOrGetTable(ds);

                Type type = GetType();
                List<String> writeStrings = new List<string>(type.GetProperties().Count());
                foreach (PropertyInfo prop in type.GetProperties()) {
                    foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                        if (attr.GetType() == typeof(TurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(TurboDataSetColumn))) {
                            Object oValue = prop.GetValue(this);
                            // A relation column first writes the related list into its own table,
                            // choosing the element type from the property's first generic
                            // argument. The cell then holds the returned row numbers.
                            if (attr.GetType().IsGenericType && attr.GetType().GetGenericTypeDefinition() == typeof(TurboDataSetColumnRelation<>)) {
                                var methodWriteList = typeof(CManagedTurboDataTable).GetMethod("WriteListToDataSet");
                                var relationType = prop.PropertyType.GetGenericArguments().First();
                                var concreteMethodWriteList = methodWriteList?.MakeGenericMethod(relationType);
                                if (concreteMethodWriteList == null) {
                                    throw new MissingMethodException("Method 'WriteListToDataSet' is missing");
                                }
                                // Example: if two children land at rows 4 and 5 with separator
                                // ",", the cell becomes "4,5". The read path splits that text and
                                // loads those rows.
                                List<int> indices = (List<int>)concreteMethodWriteList.Invoke(this, [oValue, ds, true]);
                                oValue = string.Join(((TurboDataSetColumn)attr).ListSeparator, indices);
                            }

                            // A null value is written as "". Other values use ToString, so numbers
                            // and dates are formatted with the current culture, as on the read
                            // side.
                            writeStrings.Add(oValue?.ToString() ?? "");
                        }
                    }
                }
                table.addRow(writeStrings.ToArray());
            }

            /// <summary>
            /// Appends each item as a row in its own type's table. The return value holds the row
            /// number written into each item's Index column, which is what relation cells store.
            /// </summary>
            public static List<int> WriteListToDataSet<T>(List<T> saveData, CTurboDataSet ds, bool saveWithIndex = true) where T : CManagedTurboDataTable {
                List<int> ret = new();
                int index = 0;
                // An empty list returns at once without creating any table.
                if (saveData.Count == 0) {
                    return ret;
                }
                foreach (T item in saveData) {
                    // The table is chosen per item by its runtime type, so derived types in one
                    // list go to their own tables.
                    CTurboDataTable table = item.CreateOrGetTable(ds);
                    Type type = item.GetType();
                    List<string> writeStrings = new(type.GetProperties().Count());
                    int indexIndex = -1;
                    foreach (PropertyInfo prop in type.GetProperties()) {
                        foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                            if (attr.GetType() == typeof(TurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(TurboDataSetColumn))) {
                                TurboDataSetColumn tdsAttribute = (TurboDataSetColumn)attr;
                                // The Index column gets a placeholder row number for now. Its
                                // position is remembered, because writing nested relations below
                                // can add rows to this same table.
                                if (saveWithIndex && tdsAttribute.Index) {
                                    int newIndex = table.rowCount;
                                    ret.Add(newIndex);
                                    indexIndex = writeStrings.Count;
                                    writeStrings.Add(newIndex.ToString());
                                } else {
                                    var oValue = prop.GetValue(item);
                                    Type attrType = attr.GetType();
                                    if (attrType.IsGenericType && attrType.GetGenericTypeDefinition() == typeof(TurboDataSetColumnRelation<>)) {
                                        var methodWriteList = typeof(CManagedTurboDataTable).GetMethod("WriteListToDataSet");
                                        var relationType = prop.PropertyType.GetGenericArguments().First();
                                        var concreteMethodWriteList = methodWriteList?.MakeGenericMethod(relationType);
                                        if (concreteMethodWriteList == null) {
                                            throw new MissingMethodException("Method 'WriteListToDataSet' is missing");
                                        }
                                        List<int> indices = (List<int>)concreteMethodWriteList.Invoke(item, [oValue, ds, true]);
                                        oValue = string.Join(((TurboDataSetColumn)attr).ListSeparator, indices);
                                    }
                                    writeStrings.Add(oValue?.ToString() ?? "");
                                }                            
                            }
                        }
                    }
                    // The final row number is taken just before addRow. Example: a table with 3
                    // rows gets placeholder 3; if a nested list of the same type adds 2 rows, the
                    // index becomes 5, matching the row's real position.
                    if (indexIndex != -1) {
                        int newIndex = table.rowCount;
                        writeStrings[indexIndex] = newIndex.ToString();
                        ret[index] = newIndex;
                    }
                    table.addRow(writeStrings.ToArray());
                    index++;
                }
                return ret;
            }

            /// <summary>
            /// Builds an empty table named TableName with one column per column attribute, in
            /// property order. Legacy names are not added, and the table is not attached to any
            /// data set.
            /// </summary>
            public CTurboDataTable CreateDataSetTable() {
                CTurboDataTable table = new CTurboDataTable(TableName);

                Type type = GetType();
                foreach (PropertyInfo prop in type.GetProperties()) {
                    foreach (var attr in Attribute.GetCustomAttributes(prop)) {
                        if (attr.GetType() == typeof(TurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(TurboDataSetColumn))) {
                            TurboDataSetColumn tdsAttribute = (TurboDataSetColumn)attr;

                            table.addColumn(tdsAttribute.ColumnName);
                        }
                    }
                }
                return table;
            }

            /// <summary>
            /// Returns the data set's table with this type's name, creating and adding it on first
            /// use.
            /// </summary>
            private CTurboDataTable CreateOrGetTable(CTurboDataSet ds) {
                CTurboDataTable table;
                if (ds.getTable(TableName) == null) {
                    table = CreateDataSetTable();
                    ds.addTable(table);
                } else {
                    table = ds.getTable(TableName);
                }

                return table;
            }
        }

        [AttributeUsage(AttributeTargets.All)]
        public partial class TurboDataSetColumn : Attribute {
            /// <summary>
            /// Sets the current column name, which is both read from and written to.
            /// </summary>
            public TurboDataSetColumn(string columnName) {
                ColumnName = columnName;
            }

            /// <summary>
            /// Marks the row-number column. It is skipped when comparing and replaced by the actual
            /// row number in WriteListToDataSet.
            /// </summary>
            public virtual bool Index { get; set; }
            public virtual String ColumnName { get; set; }
            /// <summary>
            /// DefaultNotSet is the sentinel for "no default", so null can still act as a real
            /// default that sets nullable properties to null.
            /// </summary>
            public virtual object Default { get; set; } = new DefaultNotSet();
            /// <summary>
            /// Cell text equal to this value is treated like a missing cell, but only when a
            /// Default is set.
            /// </summary>
            public virtual String Empty { get; set; } = "";
            /// <summary>
            /// Makes a missing cell an error, unless Default is set.
            /// </summary>
            public virtual bool Required { get; set; }
            /// <summary>
            /// Fallback column names, used only when ColumnName is absent from the table.
            /// </summary>
            public virtual List<String> LegacyColumnNames { get; set; }
            public virtual Func<String, String> LegacyConversion { get; set; }
            /// <summary>
            /// Custom converter from trimmed cell text to the property value. It replaces all
            /// built-in conversion on read.
            /// </summary>
            public virtual Func<String, object> SetterFunction { get; set; }
            /// <summary>
            /// Used to split list cells on read and to join related row numbers on write.
            /// </summary>
            public virtual String ListSeparator { get; set; } = ",";
            public virtual bool DoNotCompare { get; set; }
            /// <summary>
            /// Custom equality used by IsEqual and Differences in place of the null, list and
            /// Equals checks.
            /// </summary>
            public virtual Func<object, object, bool> IsEqualFunction { get; set; }
        }

        /// <summary>
        /// Marks a list property whose elements are rows of T's own table. The cell holds their row
        /// numbers joined by ListSeparator.
        /// </summary>
        [AttributeUsage(AttributeTargets.All)]
        public class TurboDataSetColumnRelation<T> : TurboDataSetColumn where T : CManagedTurboDataTable, new() {
            public TurboDataSetColumnRelation(string columnName) : base(columnName) {
            }

            /// <summary>
            /// Loads the rows at the given positions, in the given order. Duplicated indices load
            /// the same row more than once.
            /// </summary>
            public List<T> LoadAsList(CTurboDataSet ds, IEnumerable<int> indices) {
                T emptyObject = new T();
                String tableName = emptyObject.TableName;
                CTurboDataTable table = ds.getTable(tableName);
                // A missing or empty related table gives an empty list, even when indices were
                // supplied.
                if (table != null && table.rowCount > 0) {
                    List<T> loadData = new(indices.Count());
                    foreach (int index in indices) {
                        loadData.Add(ReadLineFromTurboDataTable(index, ds, table));
                    }
                    return loadData;
                } else {
                    return [];
                }
            }

            /// <summary>
            /// Inside this class, the unqualified name binds to this member, so the call at the top
            /// of LoadAsList lands here. The qualified name below then reaches the outer generic
            /// method with this relation's T.
            /// </summary>
            private T ReadLineFromTurboDataTable(int a_iLine, CTurboDataSet a_ds, CTurboDataTable a_table) {
                return CTurboDataSetHelper2.ReadLineFromTurboDataTable<T>(a_iLine, a_ds, a_table);
            }
        }
    }
}
