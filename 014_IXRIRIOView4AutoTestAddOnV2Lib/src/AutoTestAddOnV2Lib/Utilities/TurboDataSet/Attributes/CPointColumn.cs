/*
 * Stores a System.Drawing.Point as "X, Y" text and reads it back by splitting on commas; lists use
 * ";" between points so the inner comma stays unambiguous.
 */
using System.Drawing;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;


public class CPointColumn(string columnName) : CTurboDataSetColumn(columnName)
{
    public override string ListSeparator { get; init; } = ";";
    public override Func<string, object> SetterFunction => (data) =>
    {
        var splitData = data.Split(",", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Fewer or more than two parts, e.g. "5", give Point(0, 0); non-integer parts throw from
        // int.Parse.
        return splitData.Length == 2 ? new Point(int.Parse(splitData[0]), int.Parse(splitData[1])) : default(Point);
    };

    public override Func<object, string> SerializeFunction => (point) =>
    {
        if (point == null) return "";
        var p = (Point)point;
        return $"{p.X}, {p.Y}";
    };
}
