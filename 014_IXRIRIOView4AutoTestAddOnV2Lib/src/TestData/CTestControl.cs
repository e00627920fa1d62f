using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    /// <summary>
    /// A test control: an ordered list of other test files (instructions or controls), each run
    /// as often as its repetition says. The table "Testfiles" holds for each sub-test its key, its
    /// path relative to this file and its repetition.
    /// </summary>
    public partial class CTestControl : CTestBase
    {
        public const string TESTFILES_TABLE = "Testfiles";

        /// <summary>
        /// One sub-test of the control.
        /// </summary>
        public class CItemTest
        {
            public int ID { get; set; }
            /// <summary>
            /// Key of the sub-test's file in DicTestFiles.
            /// </summary>
            public string KeyNameTestFile { get; set; } = "";
            /// <summary>
            /// Identification of the loaded wrapper of the sub-test.
            /// </summary>
            public string IdentTestExt { get; set; } = "";
            public uint TestRepetition { get; set; } = 1;
            /// <summary>
            /// The loaded sub-test.
            /// </summary>
            public CTestBase Child { get; private set; }

            public void SetChildTest(CTestBase a_Test)
            {
                Child = a_Test;
            }

            /// <summary>
            /// Makes a_Control, e.g. a copy of the control, the parent of the sub-test.
            /// </summary>
            public void SetNewRoot(CTestControl a_Control)
            {
                if (Child != null)
                {
                    Child.Parent = a_Control;
                }
            }

            public CItemTest Clone()
            {
                return (CItemTest)MemberwiseClone();
            }
        }

        public CTestControl(string a_FileName) : base(a_FileName)
        {
        }

        /// <summary>
        /// A new, empty control for a_strFileName with a new identification.
        /// </summary>
        public static CTestControl CreateNew(string a_strFileName, CTestControl a_Parent = null)
        {
            var test = new CTestControl(a_strFileName);
            test.Header.Name = Path.GetFileNameWithoutExtension(a_strFileName);
            test.Header.IdentTest = Guid.NewGuid();
            test.TakeCurrentModule();
            test.Parent = a_Parent;
            return test;
        }

        public List<CItemTest> ListTests { get; private set; } = new List<CItemTest>();

        /// <summary>
        /// Paths of the sub-test files, relative to this file, by key.
        /// </summary>
        public Dictionary<string, string> DicTestFiles { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// A placeholder that stands for a sub-test file that could not be loaded.
        /// </summary>
        public bool IsDummy { get; set; }

        /// <summary>
        /// The stored path of the file with key a_strKey, or null.
        /// </summary>
        public string GetPathTestFile(string a_strKey)
        {
            return DicTestFiles.TryGetValue(a_strKey, out string path) ? path : null;
        }

        protected override void ReadData(CTurboDataSet a_Ds)
        {
            readDescriptions(a_Ds);
            CTurboDataTable table = a_Ds.getTable(TESTFILES_TABLE);
            for (int i = 0; table != null && i < table.rowCount; i++)
            {
                string read(string a_strColumn) => table.containsColumn(a_strColumn) ? table.getItem(a_strColumn, i) ?? "" : "";
                var item = new CItemTest
                {
                    ID = int.TryParse(read("ID"), out int id) ? id : i,
                    KeyNameTestFile = read("KeyName"),
                    TestRepetition = uint.TryParse(read("Repetition"), out uint repetition) ? repetition : 1
                };
                ListTests.Add(item);
                if (read("FilePath") != "")
                {
                    DicTestFiles[item.KeyNameTestFile] = read("FilePath");
                }
            }
        }

        protected override void WriteData(CTurboDataSet a_Ds)
        {
            var table = new CTurboDataTable(TESTFILES_TABLE);
            table.addColumn("ID");
            table.addColumn("KeyName");
            table.addColumn("FilePath");
            table.addColumn("Repetition");
            foreach (CItemTest item in ListTests)
            {
                table.addRow(new[] { item.ID.ToString(), item.KeyNameTestFile, GetPathTestFile(item.KeyNameTestFile) ?? "", item.TestRepetition.ToString() });
            }
            a_Ds.addTable(table);
            writeDescriptions(a_Ds);
        }

        public override object Clone()
        {
            var clone = new CTestControl(FileName);
            CloneBase(clone);
            clone.IsDummy = IsDummy;
            clone.ListTests = ListTests.Select(t => t.Clone()).ToList();
            clone.DicTestFiles = new Dictionary<string, string>(DicTestFiles);
            cloneDescriptions(clone);
            return clone;
        }

        public override bool IsEqual(CTestBase a_Other)
        {
            return base.IsEqual(a_Other) && a_Other is CTestControl other
                && same(ListTests.Select(t => (t.ID, t.KeyNameTestFile, t.TestRepetition)).SequenceEqual(other.ListTests.Select(t => (t.ID, t.KeyNameTestFile, t.TestRepetition)))
                && DicTestFiles.Count == other.DicTestFiles.Count && !DicTestFiles.Except(other.DicTestFiles).Any(), TESTFILES_TABLE);
        }
    }
}
