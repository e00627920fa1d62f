/*
 * Reads and writes the add-on's own command-line switch: "/TrovisERPExporterAddOn:" followed by
 * ";"-separated key/value pairs for SerialNumber and IsLaunchedByModuleChange. Parse scans the
 * process arguments and turns the first one carrying the switch into an instance. ToString builds
 * the same switch back in a form Parse can read.
 */
using System.Text;
using IXRIRIO.Common;

namespace IXRIRIO.View4.TrovisERPExporterAddOn
{
    public class TrovisERPExporterAddOnCommandLineArguments
    {
        public bool IsLaunchedByModuleChange { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// Every instance has a non-blank serial number. A null, empty or whitespace value throws
        /// ArgumentNullException.
        /// </summary>
        public TrovisERPExporterAddOnCommandLineArguments(string a_serialNumber, bool a_isLaunchedByAutomaticModuleChange)
        {
            if (string.IsNullOrWhiteSpace(a_serialNumber))
            {
                throw new ArgumentNullException("The serial number may not be null or empty!");
            }

            SerialNumber = a_serialNumber;
            IsLaunchedByModuleChange = a_isLaunchedByAutomaticModuleChange;
        }

        public static TrovisERPExporterAddOnCommandLineArguments Parse(string[] a_commandLineArguments)
        {
            if (a_commandLineArguments != null)
            {
                foreach (string stringKeyValuePair in a_commandLineArguments)
                {
                    // Contains, not StartsWith, is used, so the switch is found anywhere inside an
                    // argument. Only the first such argument is parsed.
                    if (stringKeyValuePair.Contains("/" + nameof(TrovisERPExporterAddOn)))
                    {
                        // The prefix and its colon are removed and the rest is split on ";",
                        // dropping empty pieces. A switch holding SerialNumber and
                        // IsLaunchedByModuleChange gives two pieces, one per key.
                        var stringKeyValuePairs = stringKeyValuePair.Replace("/" + nameof(TrovisERPExporterAddOn) + ":", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                        bool isLaunchedByModuleChange = false;
                        var serialNumber = string.Empty;

                        foreach (var kvp in stringKeyValuePairs)
                        {
                            var parsed = CStringKeyValuePair.parse(kvp);

                            switch (parsed.key)
                            {
                                case nameof(IsLaunchedByModuleChange):
                                    // A value that is not a valid bool leaves the flag false
                                    // instead of failing.
                                    if (bool.TryParse(parsed.value, out var result))
                                    {
                                        isLaunchedByModuleChange = result;
                                    }

                                    break;
                                case nameof(SerialNumber):
                                    serialNumber = parsed.value;
                                    break;
                                default:
                                    // Any other key aborts parsing, and the exception reaches the
                                    // caller of Parse.
                                    throw new ArgumentException($"The argument \"{parsed.key}\" is not supported by the {nameof(TrovisERPExporterAddOn)}!");
                            }
                        }

                        // If the switch has no SerialNumber pair, serialNumber is still empty and
                        // the constructor throws.
                        return new TrovisERPExporterAddOnCommandLineArguments(serialNumber, isLaunchedByModuleChange);
                    }
                }
            }

            // Null when the array is null or no argument carries the switch.
            return null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // SerialNumber is written first, then the flag. Parse matches on keys, so it accepts
            // either order.
            sb.Append("/" + nameof(TrovisERPExporterAddOn) + ":");
            sb.Append(new CStringKeyValuePair(nameof(SerialNumber), SerialNumber));
            sb.Append(";");
            sb.Append(new CStringKeyValuePair(nameof(IsLaunchedByModuleChange), IsLaunchedByModuleChange.ToString()));

            return sb.ToString();
        }
    }
}
