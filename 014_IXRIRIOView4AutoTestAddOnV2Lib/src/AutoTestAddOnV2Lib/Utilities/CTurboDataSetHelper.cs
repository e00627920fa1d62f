/*
 * Fills objects of a data class from the rows of a CTurboDataSet table by reflection. LoadAsList
 * picks the table, which by default is named after the class, creates one instance per row and
 * passes it to ReadLineFromTurboDataTable. That method walks the public properties and asks
 * GetColumnNameFromProperty for each one's column name and the options in its Description
 * attribute. It then hands the trimmed cell text to ConvertAndSetProperty, which converts by
 * property type and uses PrepareConversion to read 0x and 0b prefixes for unsigned integers. A row
 * can be dropped through NotEmpty, and conversion errors surface as exceptions naming the column
 * and row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IXRIRIO.TurboDataSet;
using System.Reflection;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    /// <summary>
    /// All members are static, so the class is used through its type name without an instance.
    /// </summary>
    public abstract class CTurboDataSetHelper
    {
        /// <summary>
        /// Tokens recognised in a property's Description attribute, separated by tab characters.
        /// Tokens ending in '=' carry text after the sign, for example "Col=Name", and the others
        /// are flags. Each constant is also the key under which GetColumnNameFromProperty stores
        /// the parsed value.
        /// </summary>
        public const string IdentColumnName = "Col=";
        public const string IdentListSeperator = "ListSep=";
        public const string IdentUseForTreeID = "TID";
        public const string IdentNotEmpty = "NotEmpty";
        public const string IdentDefaultEmpty = "DefEmpty=";
        public const string IdentDefaultUndef = "DefUndef=";
        public const string IdentIgnore = "IdentIgnore";

        /// <summary>
        /// list der Datenklasse anlegen
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ds"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static List<T> LoadAsList<T>(CTurboDataSet ds, string tableName = null) where T : new()
        {
            // A null name falls back to the class name, so a class Foo reads table "Foo"; an empty
            // string is not replaced.
            if (tableName == null) tableName = typeof(T).Name;

            CTurboDataTable tblValues = ds.getTable(tableName);
            // A missing table or a table with no rows gives an empty list rather than null.
            if (tblValues != null && tblValues.rowCount > 0)
            {
                var lst = new List<T>();
                for (int iLine = 0; iLine < tblValues.rowCount; iLine++)
                {
                    // The new() constraint guarantees a parameterless constructor, so every row
                    // starts from the class's freshly initialised defaults.
                    var data = (T)Activator.CreateInstance(typeof(T));
                    // A false result means a NotEmpty column was blank in this row, so the partly
                    // filled instance is dropped and the next row is read. Conversion exceptions
                    // are not caught here and end the whole load.
                    if (ReadLineFromTurboDataTable(iLine, (object)data, tblValues))
                        lst.Add(data);
                }
                return lst;
            }

            return new List<T>();
        }

        /// <summary>
        /// List Objekt setzen
        /// </summary>
        /// <param name="iLine"></param>
        /// <param name="a_obj"></param>
        /// <param name="a_table"></param>
        /// <returns></returns>
        public static bool ReadLineFromTurboDataTable(int iLine, object a_obj, CTurboDataTable a_table)
        {
            // Uses the runtime type of the object, so the properties of a derived class are read
            // even when a base-typed reference is passed.
            Type typ = a_obj.GetType();

            // Each property is matched to a column on its own, so their order only matters for
            // where a NotEmpty check stops the row.
            var propAll = typ.GetProperties();
            foreach (var prop in propAll) //each data property 
            {
                var args = GetColumnNameFromProperty(prop, typ);
                // Three outcomes per property. If the column exists, its cell is used. If it is
                // missing but a DefUndef value is given, that value is used. If it is missing
                // without a default, this is tolerated only for Nullable types or properties
                // flagged IdentIgnore.
                if (a_table.containsColumn(args[IdentColumnName]))
                {
                    try
                    {
                        // Cell text is trimmed before any check, so a cell of spaces counts as
                        // blank for NotEmpty and " 12 " converts as "12".
                        string strValue = a_table.getItem(args[IdentColumnName], iLine).Trim();

                        // Returning here skips the remaining properties; LoadAsList then drops the
                        // whole instance.
                        if (args.ContainsKey(IdentNotEmpty) && string.IsNullOrWhiteSpace(strValue))
                            return false;

                        ConvertAndSetProperty(strValue, args, prop, a_obj);
                    }
                    catch (Exception e)
                    {
                        // Wraps any cell failure so the message reads like "Column[Count] Line[3]
                        // Input string was not in a correct format."; the thrown object is a plain
                        // Exception carrying that text.
                        throw new Exception("Column[" + args[IdentColumnName] + "] Line[" + iLine.ToString() + "] " + e.Message);
                    }
                }
                else if (args.ContainsKey(IdentDefaultUndef))
                {
                    // The DefUndef text goes through the same conversion as cell text, so
                    // "DefUndef=0x10" on a UInt32 property sets 16. This call is outside the try,
                    // so its errors carry no column or line prefix.
                    string strValue = args[IdentDefaultUndef];
                    ConvertAndSetProperty(strValue, args, prop, a_obj);
                }
                else if (args.ContainsKey(IdentIgnore) == false)
                {
                    // For a Nullable type such as int?, the null value reaches
                    // ConvertAndSetProperty, which leaves the property unchanged, so a fresh
                    // instance keeps null. Reference types like string are not Nullable<T> and
                    // reach the throw below.
                    if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
                    {
                        ConvertAndSetProperty(null, args, prop, a_obj);
                    }
                    else
                    {
                        throw new Exception("Column[" + args[IdentColumnName] + "] not found");
                    }
                }
            }

            // Reached only when every property was set, defaulted or skipped.
            return true;
        }

        /// <summary>
        /// each Property read from Description more Params
        /// Col=<ColumnName>
        /// ListSep=<Seperator> 
        /// NotEmpty
        /// DefEmpty=<DefaultValue>
        /// DefUndef=<DefaultValue>
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetColumnNameFromProperty(PropertyInfo prop, Type typ)
        {
            Dictionary<string, string> lst = new Dictionary<string, string>();

            // The attribute is looked up by property name through TypeDescriptor. It is null when
            // the property has no Description, and then only the default column name is produced.
            DescriptionAttribute DA = (DescriptionAttribute)TypeDescriptor.GetProperties(typ)[prop.Name].Attributes[typeof(DescriptionAttribute)];
            if (DA != null && string.IsNullOrEmpty(DA.Description) == false)
            {
                // Example: a Description of "Col=Type\tNotEmpty\tListSep=," gives { "Col=":
                // "Type", "NotEmpty": "", "ListSep=": "," }. Tokens are trimmed, unknown tokens
                // are ignored and for a repeated token the first occurrence wins.
                var args = DA.Description.Split('\t');
                foreach (var item in args)
                {
                    string strItem = item.Trim();
                    // NotEmpty and TID must match exactly, while the valued tokens and IdentIgnore
                    // are matched by prefix.
                    if (strItem == IdentNotEmpty)
                    {
                        if (!lst.ContainsKey(IdentNotEmpty))
                            lst.Add(IdentNotEmpty, "");
                    }
                    else if (strItem == IdentUseForTreeID)
                    {
                        if (!lst.ContainsKey(IdentUseForTreeID))
                            lst.Add(IdentUseForTreeID, "");
                    }
                    else if (strItem.StartsWith(IdentColumnName))
                    {
                        if (!lst.ContainsKey(IdentColumnName))
                            lst.Add(IdentColumnName, strItem.Substring(IdentColumnName.Length));
                    }
                    else if (strItem.StartsWith(IdentListSeperator))
                    {
                        if (!lst.ContainsKey(IdentListSeperator))
                            lst.Add(IdentListSeperator, strItem.Substring(IdentListSeperator.Length));
                    }
                    else if (strItem.StartsWith(IdentDefaultEmpty))
                    {
                        if (!lst.ContainsKey(IdentDefaultEmpty))
                            lst.Add(IdentDefaultEmpty, strItem.Substring(IdentDefaultEmpty.Length));
                    }
                    else if (strItem.StartsWith(IdentDefaultUndef))
                    {
                        if (!lst.ContainsKey(IdentDefaultUndef))
                            lst.Add(IdentDefaultUndef, strItem.Substring(IdentDefaultUndef.Length));
                    }
                    else if (strItem.StartsWith(IdentIgnore) == true)
                    {
                        if (!lst.ContainsKey(IdentIgnore))
                            lst.Add(IdentIgnore, "");
                    }
                }
            }

            // Guarantees the "Col=" key is present, so callers index it without a check.
            if (!lst.ContainsKey(IdentColumnName)) // default ColumnName= property name
                lst.Add(IdentColumnName, prop.Name);

            return lst;
        }

        /// <summary>
        /// Splits a numeric literal into digits and radix: "0x1F" gives ("1F", 16), "0b101" gives
        /// ("101", 2) and "42" gives ("42", 10). The prefixes are matched case-sensitively, so
        /// "0X1F" stays base 10. Used by the byte and unsigned integer cases.
        /// </summary>
        public static (string, int) PrepareConversion(string strValue)
        {
            int fromBase = 10;
            if (strValue.StartsWith("0x")) { fromBase = 16; strValue = strValue.Substring(2); }
            else if (strValue.StartsWith("0b")) { fromBase = 2; strValue = strValue.Substring(2); }
            return (strValue, fromBase);
        }

        /// <summary>
        /// Either sets the property and returns true or throws; it never returns false.
        /// </summary>
        public static bool ConvertAndSetProperty(string strValue, Dictionary<string, string> args, PropertyInfo prop, object oData)
        {
            try
            {
                Type typ = prop.PropertyType;
                // Null or empty text for a property whose type name is not String sets an empty
                // list for List<string> or an empty array for string[]. Any other type is left
                // untouched, so a blank cell keeps the instance's initial value instead of failing
                // conversion. A String property takes the else branch and receives the blank text
                // as is.
                if (string.IsNullOrEmpty(strValue) && typ.Name.ToLower() != "string")
                {
                    if (typ == typeof(List<string>)) prop.SetValue(oData, new List<string>(), null);
                    else if (typ == typeof(string[])) prop.SetValue(oData, new List<string>().ToArray(), null);
                }
                else
                {
                    string strTyp = typ.Name.ToLower();
                    // Enums, plain or wrapped in Nullable, are parsed by Enum.TryParse against the
                    // underlying enum type, which accepts a member name or its numeric value as
                    // text.
                    if (typ.IsEnum || (Nullable.GetUnderlyingType(typ) != null && Nullable.GetUnderlyingType(typ).IsEnum))
                    {
                        Enum.TryParse(typ.IsEnum  == true ?  typ : Nullable.GetUnderlyingType(typ) , strValue, out object value);
                        prop.SetValue(oData, value);
                    }
                    else
                    {
                        // A Nullable<T> type is named "Nullable`1", which no case matches.
                        // Switching on the type argument's name turns int? into "int32" and reuses
                        // that case.
                        if (strTyp.Contains("nullable") && typ.GenericTypeArguments.Length > 0)
                            strTyp = typ.GenericTypeArguments[0].Name.ToLower();

                        // Matches on the lower-cased CLR type name, such as "int32" or "datetime".
                        // Signed integers accept only decimal text, while byte and the unsigned
                        // types also take 0x and 0b prefixes. Floating values, decimal and
                        // DateTime are parsed with the current culture.
                        switch (strTyp)
                        {
                            case "boolean":
                            case "bool":
                                prop.SetValue(oData, Convert.ToBoolean(strValue), null);
                                break;
                            case "string":
                                prop.SetValue(oData, strValue, null);
                                break;
                            case "char":
                                prop.SetValue(oData, Convert.ToChar(strValue), null);
                                break;
                            case "int16":
                                prop.SetValue(oData, Convert.ToInt16(strValue), null);
                                break;
                            case "int32":
                                prop.SetValue(oData, Convert.ToInt32(strValue), null);
                                break;
                            case "int64":
                                prop.SetValue(oData, Convert.ToInt64(strValue), null);
                                break;
                            case "byte":
                                var biValue_BYTE = PrepareConversion(strValue);
                                prop.SetValue(oData, Convert.ToByte(biValue_BYTE.Item1, biValue_BYTE.Item2), null);
                                break;
                            case "uint16":
                                var biValue_UInt16 = PrepareConversion(strValue);
                                prop.SetValue(oData, Convert.ToUInt16(biValue_UInt16.Item1, biValue_UInt16.Item2), null);
                                break;
                            case "uint32":
                                var biValueUInt32 = PrepareConversion(strValue);
                                prop.SetValue(oData, Convert.ToUInt32(biValueUInt32.Item1, biValueUInt32.Item2), null);
                                break;
                            case "uint64":
                                var biValueU64 = PrepareConversion(strValue);
                                prop.SetValue(oData, Convert.ToUInt64(biValueU64.Item1, biValueU64.Item2), null);
                                break;
                            case "single":
                            case "float":
                                prop.SetValue(oData, Convert.ToSingle(strValue), null);
                                break;
                            case "double":
                                prop.SetValue(oData, Convert.ToDouble(strValue), null);
                                break;
                            case "decimal":
                                prop.SetValue(oData, Convert.ToDecimal(strValue), null);
                                break;
                            case "datetime":
                                prop.SetValue(oData, Convert.ToDateTime(strValue), null);
                                break;
                            case "guid":
                                prop.SetValue(oData, Guid.Parse(strValue), null);
                                break;
                            default:
                                // A List<string> is split on the whole ListSep text (default ";"),
                                // keeping every piece, including empty ones and their spaces: "a;
                                // b;;c" gives "a", " b", "", "c".
                                if (typ == typeof(List<string>))
                                {
                                    var lst = new List<string>();

                                    string strSplitBy = args.ContainsKey(IdentListSeperator) ? args[IdentListSeperator] : ";";

                                    var arr = strValue.Split(strSplitBy);
                                    foreach (var item in arr)
                                    {
                                        lst.Add(item);
                                    }
                                    prop.SetValue(oData, lst, null);
                                }
                                else if (typ == typeof(string[]))
                                {
                                    // A string[] first has all spaces removed, then is split on
                                    // only the first character of ListSep with empty entries
                                    // dropped: with ListSep "," the text "a, b,,c" gives "a", "b",
                                    // "c".
                                    string strSplitBy = args.ContainsKey(IdentListSeperator) ? args[IdentListSeperator] : ";";
                                    prop.SetValue(oData, (strValue.Replace(" ", string.Empty).Split(strSplitBy[0], StringSplitOptions.RemoveEmptyEntries)), null);
                                }
                                else
                                {
                                    // Any other type, including lists of other element types, ends
                                    // the conversion with an exception naming the type.
                                    throw new Exception($"{typ.Name} unsupported Typ");
                                }
                                break;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Rethrows the original exception with its stack trace unchanged.
                throw;
            }
        }
    }
}
