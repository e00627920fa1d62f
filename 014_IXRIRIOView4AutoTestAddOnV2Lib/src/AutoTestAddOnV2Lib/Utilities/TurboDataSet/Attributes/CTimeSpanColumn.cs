/*
 * Reads a TimeSpan from the general long "G" text that SerializeFunction writes, falling back to
 * TimeSpan.Parse and finally to GetDefault.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;

public class CTimeSpanColumn(string columnName) : CTurboDataSetColumn(columnName)
{
    public override Func<string, object> SetterFunction => (data) =>
    {
        // Even when the exact parse is skipped, "0" still reaches TimeSpan.Parse below, which
        // reads it as zero days.
        if (data is not ("" or "0") && TimeSpan.TryParseExact(data, "G", default, out var timeSpan))
        {
            return timeSpan;
        }
        try
        {
            return TimeSpan.Parse(data);
        }
        catch (ArgumentNullException e) { }
        catch (FormatException e) { }
        catch (OverflowException e) { }

        return GetDefault;
    };

    public override Func<object, string> SerializeFunction => (data) => ((TimeSpan)data).ToString("G");
}
