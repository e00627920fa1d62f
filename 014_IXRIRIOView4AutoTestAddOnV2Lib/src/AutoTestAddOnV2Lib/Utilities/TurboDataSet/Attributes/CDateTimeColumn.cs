/*
 * Parses cell text into a DateTime by trying the round-trip ISO 8601 form first, then three
 * day-first layouts separated by dots, slashes or dashes. Values are written back in the
 * round-trip "o" form, so saved values reload through the first branch.
 */
using System.Globalization;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;

public class CDateTimeColumn : CTurboDataSetColumn
{
    public CDateTimeColumn(string columnName) : base(columnName){ }

    public override Func<string, object> SetterFunction => (data) =>
    {
        var convertedToDateTime = DateTime.MinValue;
        var style = DateTimeStyles.None;
        // Empty text and "0" map to GetDefault, which is the configured Default, or null when no
        // Default was set.
        if (data is "" or "0") return GetDefault;
        
        // ISO 8601 format ("o" = RoundTrip format)
        if(DateTime.TryParseExact(data, "o", default, style | DateTimeStyles.RoundtripKind, out convertedToDateTime)) return convertedToDateTime;
        
        // European format (this is the legacy format)
        if (DateTime.TryParseExact(data, "dd.MM.yyyy HH:mm:ss", default, style, out convertedToDateTime)
           || DateTime.TryParseExact(data, "dd'/'MM'/'yyyy HH:mm:ss", default, style, out convertedToDateTime)
           || DateTime.TryParseExact(data, "dd-MM-yyyy HH:mm:ss", default, style, out convertedToDateTime))
           return convertedToDateTime;

        // Fallback: return default if none of the parsing worked
        return GetDefault;
    };

    public override Func<object, string> SerializeFunction => (dateTime) => ((DateTime)dateTime).ToString("o");
}
