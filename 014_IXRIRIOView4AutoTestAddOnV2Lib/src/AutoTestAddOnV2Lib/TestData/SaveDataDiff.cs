/*
 * Records one column whose values differ between a working and an original state, converting both
 * to text. The string constructor keeps strings as given, the sequence constructor joins elements
 * with spaces, and the object constructor uses ToString with null becoming empty. ToString quotes
 * non-empty values and shows "(not set)" for empty ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public record SaveDataDiff
    {
        public SaveDataDiff(string field, string workingValue, string originalValue)
        {
            Column = field;
            WorkingValue = workingValue;
            OriginalValue = originalValue;
        }
        public SaveDataDiff(string field, IEnumerable<object> workingValues, IEnumerable<object> originalValues)
        {
            Column = field;
            // For example, the values 1, 2 and 3 become "1 2 3".
            WorkingValue = string.Join(" ", workingValues.Select(x => x.ToString()));
            OriginalValue = string.Join(" ", originalValues.Select(x => x.ToString()));
        }
        public SaveDataDiff(string field, object workingValue, object originalValue)
        {
            Column = field;
            WorkingValue = workingValue?.ToString() ?? "";
            OriginalValue = originalValue?.ToString() ?? "";
        }
        public string Column;
        public string WorkingValue;
        public string OriginalValue;

        public override string ToString()
        {
            string noValue = "(not set)";

            string wv = WorkingValue != null && WorkingValue != "" ? "\"" + WorkingValue + "\"" : WorkingValue;
            string ov = OriginalValue != null && OriginalValue != "" ? "\"" + OriginalValue + "\"" : OriginalValue;

            // For example, Column "Name" with working "A" and original "" gives: Name: "A" | (not
            // set).
            return $"{Column}: {(WorkingValue != "" ? wv : noValue)} " +
                $"| {(OriginalValue != "" ? ov : noValue)}";
        }
    }
}
