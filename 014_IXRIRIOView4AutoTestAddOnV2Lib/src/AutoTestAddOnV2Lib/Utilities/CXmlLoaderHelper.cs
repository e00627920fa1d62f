/*
 * Base class whose protected, overridable helpers fill the public properties of an object from one
 * row of a CTurboDataTable, driven by tab-separated tokens in each property's Description
 * attribute. A subclass calls ReadLineFromTurboDataTable for each row. That method gets the column
 * name and options from GetColumnNameFromProperty and passes each trimmed cell to
 * ConvertAndSetProperty, which converts by property type and uses PrepareConversion for 0x and 0b
 * prefixes. Because every step is virtual, a subclass can change how options are parsed or how a
 * type is converted while keeping the row loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities
{
    public class CXmlLoaderHelper
    {
        /// <summary>
        /// Tokens read from Description; the valued ones end in '=' and are followed by their text,
        /// for example "ListSep=,". Each constant is also the key in the dictionary that
        /// GetColumnNameFromProperty returns, and subclasses can use them because they are
        /// protected.
        /// </summary>
        protected const string IdentColumnName = "Col=";
        protected const string IdentListSeperator = "ListSep=";
        protected const string IdentUseForTreeID = "TID";
        protected const string IdentNotEmpty = "NotEmpty";
        protected const string IdentDefaultEmpty = "DefEmpty=";
        protected const string IdentDefaultUndef = "DefUndef=";
        protected const string IdentIgnore = "IdentIgnore";

        /// <summary>
        /// Example: "Col=Id\tDefUndef=0" gives { "Col=": "Id", "DefUndef=": "0" }. Tokens are
        /// trimmed, unknown ones ignored and the first of a repeated token kept. NotEmpty and TID
        /// need an exact match, the others a prefix match. Without a Col= token the property name
        /// is used. An override has to keep the "Col=" key, since ReadLineFromTurboDataTable
        /// indexes it directly.
        /// </summary>
        protected virtual Dictionary<string, string> GetColumnNameFromProperty(PropertyInfo prop, Type typ)
        {
            Dictionary<string, string> lst = new Dictionary<string, string>();

            DescriptionAttribute DA = (DescriptionAttribute)TypeDescriptor.GetProperties(typ)[prop.Name].Attributes[typeof(DescriptionAttribute)];
            if (DA != null && string.IsNullOrEmpty(DA.Description) == false)
            {
                var args = DA.Description.Split('\t');
                foreach (var item in args)
                {
                    string strItem = item.Trim();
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

            if (!lst.ContainsKey(IdentColumnName)) // default ColumnName= property name
                lst.Add(IdentColumnName, prop.Name);

            return lst;
        }

        /// <summary>
        /// Returns the digits and radix for the byte and unsigned conversions: "0xFF" gives ("FF",
        /// 16), "0b11" gives ("11", 2), and anything else is returned as is with 10. The prefixes
        /// are case-sensitive.
        /// </summary>
        protected virtual (string, int) PrepareConversion(string strValue)
        {
            int fromBase = 10;
            if (strValue.StartsWith("0x")) { fromBase = 16; strValue = strValue.Substring(2); }
            else if (strValue.StartsWith("0b")) { fromBase = 2; strValue = strValue.Substring(2); }
            return (strValue, fromBase);
        }

        /// <summary>
        /// Sets the property from text and returns true, or throws; the catch rethrows the original
        /// exception unchanged.
        /// </summary>
        protected virtual bool ConvertAndSetProperty(string strValue, Dictionary<string, string> args, PropertyInfo prop, object oData)
        {
            try
            {
                Type typ = prop.PropertyType;
                // Blank text for a non-string property gives an empty List<string> or string[] and
                // leaves any other type untouched, so the object keeps its initial value. A string
                // property receives the blank text.
                if (string.IsNullOrEmpty(strValue) && typ.Name.ToLower() != "string")
                {
                    if (typ == typeof(List<string>)) prop.SetValue(oData, new List<string>(), null);
                    else if (typ == typeof(string[])) prop.SetValue(oData, new List<string>().ToArray(), null);
                }
                else
                {
                    string strTyp = typ.Name.ToLower();
                    // Nullable<T> types are named "Nullable`1"; switching on the type argument
                    // lets int? use the "int32" case.
                    if (strTyp.Contains("nullable") && typ.GenericTypeArguments.Length > 0)
                        strTyp = typ.GenericTypeArguments[0].Name.ToLower();

                    // Selected by lower-cased CLR type name. Signed integers accept only decimal
                    // text, while byte and the unsigned types also take 0x and 0b prefixes.
                    // Floating values, decimal and DateTime are parsed with the current culture.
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
                            // A List<string> is split on the full ListSep text (default ";"),
                            // keeping empty and untrimmed pieces: "x;;y" gives "x", "", "y".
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
                                // A string[] has all spaces removed and is split on the first
                                // ListSep character, dropping empty pieces: "x; ;y" gives "x",
                                // "y".
                                string strSplitBy = args.ContainsKey(IdentListSeperator) ? args[IdentListSeperator] : ";";
                                prop.SetValue(oData, (strValue.Replace(" ", string.Empty).Split(strSplitBy[0], StringSplitOptions.RemoveEmptyEntries)), null);
                            }
                            else
                            {
                                // Every type not listed above reaches this exception, enums
                                // included. When the value came from a cell,
                                // ReadLineFromTurboDataTable adds the column and row to the
                                // message.
                                throw new Exception($"{typ.Name} unsupported Typ");
                            }
                            break;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fills the public properties of a_obj from row iLine, using its runtime type. Returns
        /// true once every property is set, defaulted or skipped. Returns false as soon as a
        /// NotEmpty column is blank, leaving later properties unset and leaving it to the caller
        /// what to do with the object.
        /// </summary>
        protected virtual bool ReadLineFromTurboDataTable(int iLine, object a_obj, CTurboDataTable a_table)
        {
            Type typ = a_obj.GetType();

            var propAll = typ.GetProperties();
            foreach (var prop in propAll) //each data property 
            {
                var args = GetColumnNameFromProperty(prop, typ);
                if (a_table.containsColumn(args[IdentColumnName]))
                {
                    try
                    {
                        string strValue = a_table.getItem(args[IdentColumnName], iLine).Trim();

                        // Cells are trimmed first, so a cell holding only spaces counts as blank.
                        if (args.ContainsKey(IdentNotEmpty) && string.IsNullOrWhiteSpace(strValue))
                            return false;

                        ConvertAndSetProperty(strValue, args, prop, a_obj);
                    }
                    catch (Exception e)
                    {
                        // Prefixes the failure text with the column and row index, for example
                        // "Column[Id] Line[2] ..."; the thrown object is a plain Exception.
                        throw new Exception("Column[" + args[IdentColumnName] + "] Line[" + iLine.ToString() + "] " + e.Message);
                    }
                }
                else if (args.ContainsKey(IdentDefaultUndef))
                {
                    // A DefUndef text is converted like a cell, but outside the try, so its errors
                    // carry no column or row prefix.
                    string strValue = args[IdentDefaultUndef];
                    ConvertAndSetProperty(strValue, args, prop, a_obj);
                }
                else if (args.ContainsKey(IdentIgnore) == false)
                {
                    // A missing column without DefUndef or IdentIgnore throws here for any
                    // property type, nullable ones included.
                    throw new Exception("Column[" + args[IdentColumnName] + "] not find");
                }
            }

            return true;
        }
    }
}
