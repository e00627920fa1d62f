/*
 * Builds export values from a composite format. Every source item whose conversion settings hold a
 * "stringFormat" entry gets that format filled with the values of the items listed under
 * "parameters". The values are used in the order they are listed.
 */
using System.Collections.Generic;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.ConversionRules
{
    class StringFormatConversionRule : ConversionRule
    {
        internal const string STRING_FORMAT_IDENTIFICATION_KEY = "stringFormat";

        internal const string PARAMETERS_IDENTIFICATION_KEY = "parameters";


        public override void ApplyRuleForDataRecord(ITrovisERPExporterDataRecord a_exportDataRecord)
        {
            string? stringFormat;

            foreach (var dataRecordItem in a_exportDataRecord.SourceItems)
            {
                if (dataRecordItem.ERPValueConversion?.TryGetValue(STRING_FORMAT_IDENTIFICATION_KEY, out stringFormat) ?? false)
                {
                    var parameterValues = new List<string>();
                    if (dataRecordItem.ERPValueConversion.TryGetValue(PARAMETERS_IDENTIFICATION_KEY, out string? parametersString))
                    {
                        // Entries are split on commas, trimmed, and empty ones dropped, e.g.
                        // "typeCode, ,variant" gives typeCode and variant.
                        var parameterStrings = parametersString.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);

                        for (int i = 0; i < parameterStrings.Length; i++)
                        {
                            var parameterName = parameterStrings[i];
                            // Each name must match exactly one item's ERP property name, otherwise
                            // Single throws. That item's ERP value becomes the next format
                            // argument.
                            var parameter = a_exportDataRecord.SourceItems.Single(item => item.ERPPropertyName.Equals(parameterName.Trim()));
                            parameterValues.Add(parameter.ERPPropertyValue);
                        }
                    }

                    // Example: format "{0}-{1}" with values "3241" and "7" gives "3241-7". Without
                    // a parameters entry the argument array is empty.
                    dataRecordItem.SetExportValue(string.Format(stringFormat, parameterValues.ToArray()), nameof(StringFormatConversionRule));
                }
            }
        }
    }
}
