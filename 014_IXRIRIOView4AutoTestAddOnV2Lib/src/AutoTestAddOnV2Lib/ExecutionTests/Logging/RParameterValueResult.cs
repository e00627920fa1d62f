/*
 * Holds a raw and a processed value for one parameter and converts it to and from a JSON object
 * with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

public record RParameterValueResult
{
    public string RawValue;
    public string ProcessedValue;
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    public static RParameterValueResult FromString(string values)
    {
        return JsonConvert.DeserializeObject<RParameterValueResult>(values);
    }
}
