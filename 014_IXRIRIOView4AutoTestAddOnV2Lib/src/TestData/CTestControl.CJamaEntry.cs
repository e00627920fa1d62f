using Newtonsoft.Json.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public partial class CTestControl
    {
        /// <summary>
        /// A requirement of the requirements server that the control's tests cover.
        /// </summary>
        public class CJamaEntry
        {
            /// <summary>
            /// Each entry is stored as one JSON text per row of the "JamaEntries" table. Renaming a
            /// property therefore leaves it unfilled when older files are read.
            /// </summary>
            public string DocumentKey { get; set; } = "";
            public bool FulfillsRequirement { get; set; }
            public int JamaGlobalId { get; set; }
            public int JamaUniqueId { get; set; }
            public string LastUpdated { get; set; } = "";
            public string ProjectName { get; set; } = "";
            public string RequirementDescription { get; set; } = "";
            public string RequirementName { get; set; } = "";
            public string StatusColor { get; set; } = "";
            public string StatusName { get; set; } = "";
            public bool SyncStatus { get; set; }
            public string UserDescription { get; set; } = "";
            public string FulfilledFields { get; set; } = "";
            /// <summary>
            /// Passed through JSON as it is. Clones made by the JSON round trip in
            /// cloneDescriptions get their own copy.
            /// </summary>
            public JObject AllFields { get; set; }
        }
    }
}
