/*
 * Reads and writes the add-on's own command-line switch. Parse takes the first argument containing
 * "/LorraVia" and strips the prefix. It splits the rest on ';' and maps each CStringKeyValuePair
 * entry to the serial number or the module-change flag. The result is passed to a constructor that
 * insists on a serial number, and ToString produces the switch form again from an instance.
 */
namespace IXRIRIO.View4.LorraVia;

using System;
using IXRIRIO.Common;

/// <summary>
/// Holds the values of one "/LorraVia:" argument made of semicolon-separated CStringKeyValuePair
/// entries, e.g. SerialNumber and IsLaunchedByModuleChange.
/// </summary>
public class LorraViaCommandLineArguments
{
    private const string CommandLineName = "LorraVia";
    private const string IsLaunchedByModuleChangeCommandLineArgumentName = "IsLaunchedByModuleChange";
    private const string SerialNumberCommandLineArgumentName = "SerialNumber";

    /// <summary>
    /// Every instance carries a non-blank serial number, so a parsed switch without one makes Parse
    /// throw instead of returning an object.
    /// </summary>
    public LorraViaCommandLineArguments(string a_serialNumber, bool a_isLaunchedByAutomaticModuleChange)
    {
        if (string.IsNullOrWhiteSpace(a_serialNumber))
        {
            throw new ArgumentNullException("The serial number may not be null or empty!");
        }

        this.SerialNumber = a_serialNumber;
        this.IsLaunchedByModuleChange = a_isLaunchedByAutomaticModuleChange;
    }

    public static LorraViaCommandLineArguments Parse(string[] a_commandLineArguments)
    {
        if (a_commandLineArguments != null)
        {
            foreach (var commandLineArgument in a_commandLineArguments)
            {
                // Contains matches the marker anywhere in the argument, and Replace removes every
                // "/LorraVia:" it finds.
                if (commandLineArgument.Contains($"/{CommandLineName}"))
                {
                    var commandLineArgumentChange = commandLineArgument.Replace($"/{CommandLineName}:", string.Empty);
                    // RemoveEmptyEntries drops stray separators, so "a;;b;" yields just the two
                    // entries "a" and "b".
                    var commandLineArgumentPairs = commandLineArgumentChange.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    bool isLaunchedByChange = false;
                    string serialNumber = string.Empty;

                    // A key given twice keeps its last value, and any key other than the two known
                    // ones aborts parsing with an ArgumentException.
                    foreach (var commandLineArgumentActionSubCommand in commandLineArgumentPairs)
                    {
                        var pair = CStringKeyValuePair.parse(commandLineArgumentActionSubCommand);

                        switch (pair.key)
                        {
                            case IsLaunchedByModuleChangeCommandLineArgumentName:
                                {
                                    // A value that is not a valid boolean leaves the flag at its
                                    // previous value, which starts as false.
                                    if (Boolean.TryParse(pair.value, out bool isChangeBool))
                                    {
                                        isLaunchedByChange = isChangeBool;
                                    }
                                }
                                break;
                            case SerialNumberCommandLineArgumentName:
                                serialNumber = pair.value;
                                break;
                            default:
                                throw new ArgumentException($"The argument \"{pair.key}\" is not supported by the {CommandLineName}!");
                        }
                    }

                    // If no SerialNumber entry appeared, serialNumber is still empty and the
                    // constructor throws.
                    return new LorraViaCommandLineArguments(serialNumber, isLaunchedByChange);
                }
            }
        }

        return null;
    }

    #region ToString
    public override string ToString()
    {
        // Puts the serial number first and the flag second, joined by ';' after the "/LorraVia:"
        // prefix. bool.ToString writes "True" or "False", which Boolean.TryParse in Parse accepts.
        return $"/{CommandLineName}:{new CStringKeyValuePair(SerialNumberCommandLineArgumentName, this.SerialNumber)};{new CStringKeyValuePair(IsLaunchedByModuleChangeCommandLineArgumentName, this.IsLaunchedByModuleChange.ToString())}";
    }
    #endregion ToString

    public bool IsLaunchedByModuleChange { get; }
    public string SerialNumber { get; }
}
