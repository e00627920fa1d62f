using System.Collections.ObjectModel;
using IXRIRIO.TurboDataSet;
using Newtonsoft.Json;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public partial class CTestControl
    {
        public const string KEYVALUES_TABLE = "KeyValues";
        public const string TAGS_TABLE = "Tags";
        public const string JAMA_TABLE = "JamaEntries";

        /// <summary>
        /// A key with its value that describes the control, e.g. "Firmware" = "2.10".
        /// </summary>
        public class CKeyValueData
        {
            public string Key { get; set; } = "";
            public string Value { get; set; } = "";
        }

        /// <summary>
        /// A tag of the control in the tag tree (FullPath: the tag's names from the root).
        /// </summary>
        public class CTestControlTag
        {
            public int Id { get; set; }
            public int ParentTagId { get; set; } = -1;
            public string Name { get; set; } = "";
            public string FullPath { get; set; } = "";
            public string Color { get; set; } = "";
        }

        public ObservableCollection<CKeyValueData> KeyValueData { get; private set; } = new ObservableCollection<CKeyValueData>();
        public List<CTestControlTag> TestControlTags { get; private set; } = new List<CTestControlTag>();
        public ObservableCollection<CJamaEntry> JamaEntries { get; private set; } = new ObservableCollection<CJamaEntry>();

        private void readDescriptions(CTurboDataSet a_Ds)
        {
            // Rows are appended to the lists as they stand, and nothing is cleared first. A
            // missing table adds nothing, because the loop condition checks for null.
            CTurboDataTable keyValues = a_Ds.getTable(KEYVALUES_TABLE);
            for (int i = 0; keyValues != null && i < keyValues.rowCount; i++)
            {
                KeyValueData.Add(new CKeyValueData { Key = keyValues.getItem("Key", i), Value = keyValues.getItem("Value", i) });
            }
            CTurboDataTable tags = a_Ds.getTable(TAGS_TABLE);
            for (int i = 0; tags != null && i < tags.rowCount; i++)
            {
                // A missing or non-numeric Id falls back to the row index. A missing or
                // non-numeric parent falls back to -1, the same as the default.
                TestControlTags.Add(new CTestControlTag
                {
                    Id = int.TryParse(tags.getItem("Id", i), out int id) ? id : i,
                    ParentTagId = int.TryParse(tags.getItem("ParentTagId", i), out int parent) ? parent : -1,
                    Name = tags.getItem("Name", i),
                    FullPath = tags.getItem("FullPath", i),
                    Color = tags.getItem("Color", i)
                });
            }
            CTurboDataTable jama = a_Ds.getTable(JAMA_TABLE);
            for (int i = 0; jama != null && i < jama.rowCount; i++)
            {
                // Each row holds one whole entry as JSON text, as written by writeDescriptions.
                JamaEntries.Add(JsonConvert.DeserializeObject<CJamaEntry>(jama.getItem("Entry", i)));
            }
        }

        private void writeDescriptions(CTurboDataSet a_Ds)
        {
            // The column order must match the order of the values given to addRow below.
            var keyValues = new CTurboDataTable(KEYVALUES_TABLE);
            keyValues.addColumn("Key");
            keyValues.addColumn("Value");
            foreach (var keyValue in KeyValueData)
            {
                keyValues.addRow(new[] { keyValue.Key, keyValue.Value });
            }
            a_Ds.addTable(keyValues);
            var tags = new CTurboDataTable(TAGS_TABLE);
            // The order of these names is the order of the values in addRow below.
            foreach (string column in new[] { "Id", "ParentTagId", "Name", "FullPath", "Color" })
            {
                tags.addColumn(column);
            }
            foreach (var tag in TestControlTags)
            {
                // The ints are written as text and read back with int.TryParse in
                // readDescriptions.
                tags.addRow(new[] { tag.Id.ToString(), tag.ParentTagId.ToString(), tag.Name, tag.FullPath, tag.Color });
            }
            a_Ds.addTable(tags);
            var jama = new CTurboDataTable(JAMA_TABLE);
            jama.addColumn("Entry");
            foreach (var entry in JamaEntries)
            {
                jama.addRow(new[] { JsonConvert.SerializeObject(entry) });
            }
            a_Ds.addTable(jama);
        }

        /// <summary>
        /// Deep copy: each list and each entry is new, so edits of the clone never reach this
        /// control. The Jama entries are copied by a JSON round trip, which includes AllFields.
        /// </summary>
        private void cloneDescriptions(CTestControl a_Clone)
        {
            a_Clone.KeyValueData = new ObservableCollection<CKeyValueData>(KeyValueData.Select(k => new CKeyValueData { Key = k.Key, Value = k.Value }));
            a_Clone.TestControlTags = TestControlTags.Select(t => new CTestControlTag { Id = t.Id, ParentTagId = t.ParentTagId, Name = t.Name, FullPath = t.FullPath, Color = t.Color }).ToList();
            a_Clone.JamaEntries = new ObservableCollection<CJamaEntry>(JamaEntries.Select(j => JsonConvert.DeserializeObject<CJamaEntry>(JsonConvert.SerializeObject(j))));
        }
    }
}
