/*
 * Key-value record exchanged with CApi's key_values endpoints, where keys are converted to and
 * from snake_case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel
{
    public class CApiKeyValue
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
