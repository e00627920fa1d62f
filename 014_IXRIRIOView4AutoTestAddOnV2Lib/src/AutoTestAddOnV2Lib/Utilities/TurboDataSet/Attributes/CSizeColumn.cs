/*
 * Stores a System.Drawing.Size as "Width, Height" text and reads it back by splitting on commas;
 * lists use ";" between sizes so the inner comma stays unambiguous.
 */
using System.Drawing;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;


public class CSizeColumn(string columnName) : CTurboDataSetColumn(columnName)
{
    public override string ListSeparator { get; init; } = ";";
    public override Func<string, object> SetterFunction => (data) =>
    {
        var splitData = data.Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Fewer or more than two parts, e.g. "5", give Size(0, 0); non-integer parts throw from
        // int.Parse.
        return splitData.Length == 2 ? new Size(int.Parse(splitData[0]), int.Parse(splitData[1])) : default(Size);
    };

    public override Func<object, string> SerializeFunction => (size) =>
    {
        if (size == null) return "";
        var p = (Size)size;
        return $"{p.Width}, {p.Height}";
    };
}
