/*
 * Upgrades a loaded test to the current save format by rewriting its data in place and returning a
 * log of every field it changed. ConvertVersions reads the version stored in the test header and
 * stops early if it equals CTestBase.SaveFormatVersion. Otherwise it picks the first entry in the
 * static mapping table whose half-open range contains that version and runs that entry's function.
 * The single registered function handles instruction tests only. It looks up each watch
 * parameter's type in the database held by CSingletonData, then rewrites the pre, active and
 * expected value strings in the format that type needs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

public class CTestConversion
{
    private static readonly ILog _Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Each entry covers the versions from its minimum up to, but not including, its maximum. The
    /// first matching entry wins, so order matters if ranges overlap. For example, a test saved as
    /// 2.0.5 falls in [2.0.0, 2.1.0) and gets the 2.0.0 to 2.1.0 conversion.
    /// </summary>
    private static readonly List<ConversionMapping> Conversions = new List<ConversionMapping>()
    {
        new ConversionMapping(new Version("2.0.0"), new Version("2.1.0"), new Version("2.1.0"), Convert_2_0_0_up_to_2_1_0_to_2_1_0),
    };

    /// <summary>
    /// Kind of edit a log entry records; the conversion shown here only produces Change.
    /// </summary>
    public enum EConversionType
    {
        Add,
        Remove,
        Change
    }

    /// <summary>
    /// One entry per edited field. Source is the edited object (here a watch parameter), Field is a
    /// display name, OldContent and NewContent hold the text before and after, Comment gives the
    /// reason, and Parent is the test that owns the field.
    /// </summary>
    public record struct CConvertedFieldLog(EConversionType ConversionType, object Source, string Field, string OldContent, string NewContent, string Comment, CTestBase Parent);

    private record struct ConversionMapping(Version VersionToConvertMin, Version VersionToConvertMax, Version OutputVersion, Func<CTestBase, List<CConvertedFieldLog>> ConversionFunction);

    /// <summary>
    /// Runs at most one conversion step per call, with no chaining through later mappings. Always
    /// returns a list, which is empty when nothing was done.
    /// </summary>
    public static List<CConvertedFieldLog> ConvertVersions(CTestBase test)
    {
        // Version cannot parse a null or malformed header string, so such a header throws here
        // instead of being treated as already current.
        Version testVersion = new Version(test.Header.SavedWithVersion);
        // Version equality compares component by component, so "2.1" (build -1) and "2.1.0" (build
        // 0) are not equal.
        if (testVersion == CTestBase.SaveFormatVersion)
        {
            // nothing to do
            return new List<CConvertedFieldLog>(0);
        }


        // FirstOrDefault on a struct list returns default(ConversionMapping) when nothing matches,
        // not null. The nullable therefore still has a value, and only the null ConversionFunction
        // on the next line shows that no mapping matched.
        ConversionMapping? conversion = Conversions.FirstOrDefault(conversion => testVersion >= conversion.VersionToConvertMin && testVersion < conversion.VersionToConvertMax);
        if(conversion.HasValue && conversion.Value.ConversionFunction is not null)
        {
            return conversion.Value.ConversionFunction(test);
            
        }

        // Reached for versions outside every range, such as 1.9.0, or anything at or above 2.1.0
        // that differs from the current format.
        _Logger.Warn($"No fitting conversion implemented for {testVersion}");
        return new List<CConvertedFieldLog>(0);
    }

    /// <summary>
    /// Mutates the watch parameters of an instruction test and records each change. Any other test
    /// type returns an empty list. A watch parameter whose type cannot be resolved is skipped and
    /// left unchanged.
    /// </summary>
    public static List<CConvertedFieldLog> Convert_2_0_0_up_to_2_1_0_to_2_1_0(CTestBase test)
    {
        List<CConvertedFieldLog> doneConversions = new List<CConvertedFieldLog>();
        // only convert the watch params
        if (test is CTestInstruction instruction)
        {
            // get database
            IBaseDatabase? database = CSingletonData.Instance.Database;

            foreach (CInstructionWatchParam watchParameter in instruction.WatchParam)
            {
                // With no database loaded the watch parameter is skipped, as its type cannot be
                // resolved.
                if (database is null || !database.currentParameterTable.parameters.ContainsKey(watchParameter.ItemID))
                {
                    _Logger.Warn($"Watch Parameter with parameter id {watchParameter.ItemID} not found in database");
                    continue;
                }

                // Uses "." as the decimal point and no grouping, so 1234.5 prints as "1234.5"
                // whatever the current culture is.
                NumberFormatInfo nf = new NumberFormatInfo();
                nf.NumberDecimalSeparator = ".";
                nf.NumberGroupSeparator = "";

                // The database is known to be non-null here, because the check above skips the
                // loop body otherwise.
                IBaseParameter? parameter = database?.currentParameterTable.parameters[watchParameter.ItemID];
                // Array-link parameters stand for several concrete parameters. With no usable tree
                // id, the first parameter tree node whose parameter id equals ItemID supplies the
                // concrete parameter.
                if (parameter is CBaseParameter.CArrayLinkBaseParameter && (watchParameter.TreeID == -1 || watchParameter.TreeID is null))
                {   // get parameter id from tree node default id
                    // "First" here follows the enumeration order of nodeDictionary.Values. If
                    // several nodes share the parameter id, which one is chosen depends on the
                    // dictionary.
                    IBaseTreeNode? foundNode = database?.currentTreeTable?.nodeDictionary.Values.FirstOrDefault(treeNode => treeNode is CParameterTreeNode && treeNode.treeItemParameter?.id == watchParameter.ItemID);
                    
                    if(foundNode is null)
                    {
                        continue;
                    }

                    parameter = foundNode.treeItemParameter;
                }
                else if(parameter is CBaseParameter.CArrayLinkBaseParameter && watchParameter.TreeID.HasValue)
                {
                    // Any exception thrown during the lookup by tree id is treated the same as a
                    // missing node, and the watch parameter is skipped.
                    IBaseTreeNode? node;
                    try
                    {
                        node = (database?.currentTreeTable is not null && database.currentTreeTable.nodeDictionary.ContainsKey(watchParameter.TreeID.Value))
                            ? database.currentTreeTable.nodeDictionary[watchParameter.TreeID.Value]
                            : null;
                    }
                    catch
                    {
                        node = null;
                    }

                    if(node is null)
                    {
                        continue;
                    }
                    // If the node's parameter is itself an array-link parameter, the switch below
                    // skips it unchanged.
                    parameter = node.treeItemParameter;
                }

                // A NaN convertedValue means the raw text was not numeric, so the original Value
                // is kept in quotes. Otherwise the number is rounded to 12 decimals, which turns
                // 0.30000000000000004 into "0.3".
                string Convert(TConvertInResult convertInResult) => double.IsNaN(convertInResult.convertedValue) ? $"\"{convertInResult.Value}\"" : Math.Round(convertInResult.convertedValue, 12).ToString(nf);

                switch (parameter)
                {
                    // Each non-empty field is wrapped in quotes as it stands, so abc becomes
                    // "abc". Empty fields stay empty and are not logged.
                    case CTV4StringParameter:
                    {
                        string preValues, activeValues, expectedValues;
                        if (watchParameter.PreValues != "")
                        {
                            preValues = $"\"{watchParameter.PreValues}\"";
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Pre Values", watchParameter.PreValues, preValues, "Added quotes for string parameter", test));
                            watchParameter.PreValues = preValues;
                        }

                        if (watchParameter.ActiveValues != "")
                        {
                            activeValues = $"\"{watchParameter.ActiveValues}\"";
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Active Values", watchParameter.ActiveValues, activeValues, "Added quotes for string parameter", test));
                            watchParameter.ActiveValues = activeValues;
                        }

                        if (watchParameter.ExpectedValues != "")
                        {
                            expectedValues = $"\"{watchParameter.ExpectedValues}\"";
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Expected Values", watchParameter.ExpectedValues, expectedValues, "Added quotes for string parameter", test));
                            watchParameter.ExpectedValues = expectedValues;
                        }

                        break;
                    }
                    // Each non-empty field is split into alternatives. Each alternative is
                    // converted from raw to processed scale, and the results are joined again with
                    // " || ".
                    case CTV4ValueParameter parameterValue:
                    {
                        string ConvertValues(string values)
                        {
                            // Matches an optional sign with digits and an optional fraction, or a
                            // fraction with a leading dot. The lookahead stops a dot followed by
                            // another dot from counting as a decimal point, so "1..5" is not read
                            // as "1." and ".5".
                            string numberRegex = "[+-]?((\\d+(\\.(?!\\.)\\d*)?)|(\\.\\d+))";
                            // IsMatch is not anchored, so any value containing a number, "..", and
                            // a number is handled as a range.
                            string rangeRegex = numberRegex + "\\.\\." + numberRegex;
                            IEnumerable<string> convertedValues = CInstructionWatchParam.DeserializeRawValues(values).Select(value =>
                            {
                                value = value.Trim();
                                if (Regex.IsMatch(value, rangeRegex))
                                {
                                    // For example, "0..10" splits into "0" and "10". Each limit
                                    // goes through getProcessedFromRaw and Convert, and the limits
                                    // are rejoined with "..".
                                    string[] limits = value.Split("..", StringSplitOptions.None);
                                    if (limits.Length != 2)
                                    {
                                        _Logger.Error("Error converting watch values: " + values);
                                    }

                                    string lower = Convert(parameterValue.getProcessedFromRaw(limits[0]));
                                    string upper = Convert(parameterValue.getProcessedFromRaw(limits[1]));
                                    return lower + ".." + upper;
                                }

                                // Only the text after the last "<" is converted and the rest is
                                // dropped, so "x<5" becomes "< " plus the converted 5 and "<=5"
                                // becomes "<= " plus the converted 5. Ranges are tested first so
                                // their limits never reach this branch.
                                if (value.Contains("<"))
                                {
                                    string[] parts = value.Split(new string[] { "<" }, StringSplitOptions.None);
                                    string last = parts[parts.Length - 1];
                                    bool inclusive = last.StartsWith("=");
                                    return (inclusive ? "<= " : "< ") + Convert(parameterValue.getProcessedFromRaw(inclusive ? last.Substring(1) : last));
                                }

                                if (value.Contains(">"))
                                {
                                    string[] parts = value.Split(new string[] { ">" }, StringSplitOptions.None);
                                    string last = parts[parts.Length - 1];
                                    bool inclusive = last.StartsWith("=");
                                    return (inclusive ? ">= " : "> ") + Convert(parameterValue.getProcessedFromRaw(inclusive ? last.Substring(1) : last));
                                }

                                // A bare value with no range or comparison is converted directly.
                                // For example, "1 || 2..3" becomes the converted 1, then " || ",
                                // then the converted range.
                                return Convert(parameterValue.getProcessedFromRaw(value));
                            });
                            return string.Join(" || ", convertedValues);
                        }

                        // Empty fields skip ConvertValues entirely and stay empty.
                        string preValues = watchParameter.PreValues != "" ? ConvertValues(watchParameter.PreValues) : "";
                        string activeValues = watchParameter.ActiveValues != "" ? ConvertValues(watchParameter.ActiveValues) : "";
                        string expectedValues = watchParameter.ExpectedValues != "" ? ConvertValues(watchParameter.ExpectedValues) : "";

                        // A change is logged and written only when the converted text differs, so
                        // values already in the new format produce no log entry.
                        if (watchParameter.PreValues != "" && preValues != watchParameter.PreValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Pre Values", watchParameter.PreValues, preValues, "Changed pre values to new format", test));
                            watchParameter.PreValues = preValues;
                        }

                        if (watchParameter.ActiveValues != "" && activeValues != watchParameter.ActiveValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Active Values", watchParameter.ActiveValues, activeValues, "Changed active values to new format", test));
                            watchParameter.ActiveValues = activeValues;
                        }

                        if (watchParameter.ExpectedValues != "" && expectedValues != watchParameter.ExpectedValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Expected Values", watchParameter.ExpectedValues, expectedValues, "Changed expected values to new format", test));
                            watchParameter.ExpectedValues = expectedValues;
                        }

                        break;
                    }
                    // Combo fields are only re-serialized with ", " as the separator; their values
                    // are not rescaled.
                    case CTV4ComboParameter:
                    {
                        string preValues = string.Join(", ", CInstructionWatchParam.DeserializeRawValues(watchParameter.PreValues));
                        if (watchParameter.PreValues != "" && preValues != watchParameter.PreValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Pre Values", watchParameter.PreValues, preValues, "Changed pre values to new format", test));
                            watchParameter.PreValues = preValues;
                        }

                        string activeValues = string.Join(", ", CInstructionWatchParam.DeserializeRawValues(watchParameter.ActiveValues));
                        if (watchParameter.ActiveValues != "" && activeValues != watchParameter.ActiveValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Active Values", watchParameter.ActiveValues,
                                activeValues,
                                "Changed active values to new format", test));
                            watchParameter.ActiveValues = activeValues;
                        }

                        string expectedValues = string.Join(", ", CInstructionWatchParam.DeserializeRawValues(watchParameter.ExpectedValues));
                        if (watchParameter.ExpectedValues != "" && expectedValues != watchParameter.ExpectedValues)
                        {
                            doneConversions.Add(new CConvertedFieldLog(EConversionType.Change, watchParameter, "Expected Values", watchParameter.ExpectedValues,
                                expectedValues,
                                "Changed expected values to new format", test));
                            watchParameter.ExpectedValues = expectedValues;
                        }

                        break;
                    }
                    // Array-link parameters that could not be resolved to a concrete parameter are
                    // left untouched.
                    case CBaseParameter.CArrayLinkBaseParameter:
                        continue;
                    // Any other parameter type aborts the whole conversion. Edits already made to
                    // earlier watch parameters stay applied, but the caller never receives their
                    // log entries.
                    default:
                        throw new ArgumentException("Unknown parameter instance " + parameter.GetType().Name);
                }
            }
        }

        return doneConversions;
    }
}
