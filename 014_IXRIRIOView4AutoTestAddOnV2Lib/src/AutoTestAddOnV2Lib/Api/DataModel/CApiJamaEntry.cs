/*
 * Target of deserialization for one jama item returned by CApi, with nested types for the item's
 * fields, its two status-like sub-objects and its project. loadModifier reshapes each raw response
 * object before CApi renames the top-level keys to PascalCase.
 */
using Newtonsoft.Json.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel
{
    public class CApiJamaEntry
    {
        public int Id { get; set; }
        public int GlobalId { get; set; }
        public string DocumentKey { get; set; }
        public CProject Project { get; set; }
        public CItemFields Fields { get; set; }
        public JObject AllFields { get; set; }

        public class CItemFields
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public CTestauspraegung Testauspraegung { get; set; }
            public CAnforderungsstatus Anforderungsstatus { get; set; }
        }

        public class CTestauspraegung
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Color { get; set; }
        }

        public class CAnforderungsstatus : CTestauspraegung
        {
        }

        public class CProject
        {
            public int Id { get; set; }
            public string ProjectKey { get; set; }
            public CProjectFields Fields { get; set; }
            public class CProjectFields
            {
                public string Name { get; set; }
                public string Description { get; set; }
            }
        }

        /// <summary>
        /// Unwraps a "data" wrapper when present and stores the raw "fields" object as "AllFields"
        /// for the AllFields property. It then copies any field whose lower-cased key contains
        /// "testausprägung" or "anforderungsstatus" to the keys "Testauspraegung" and
        /// "Anforderungsstatus", so CItemFields binds them, with JSON null kept as null. It loops
        /// over a deep clone because it adds keys to "fields" while looping; when several keys
        /// match, the last one wins.
        /// </summary>
        public static JObject loadModifier(JObject data)
        {
            if (data.ContainsKey("data"))
            {
                data = (JObject)data["data"];
            }
            data?.ContainsKey("fields");
            data?.Add("AllFields", data["fields"]);
            foreach (var field in (JObject)data["fields"]?.DeepClone())
            {
                if (field.Key.ToLower().Contains("testausprägung"))
                {
                    data["fields"]["Testauspraegung"] = field.Value.Type == JTokenType.Null ? null : field.Value;
                }
                if (field.Key.ToLower().Contains("anforderungsstatus"))
                {
                    data["fields"]["Anforderungsstatus"] = field.Value.Type == JTokenType.Null ? null : field.Value;
                }
            }
            return data;
        }
    }
}
