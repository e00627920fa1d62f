using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public partial class CTestControl
    {
        /// <summary>
        /// A sub-test as one loaded instance of a control sees it: the control's item and the
        /// identification of the sub-test's wrapper.
        /// </summary>
        public class CWrapperItemTest
        {
            public CWrapperItemTest(CItemTest a_Ref, string a_strIdentTestExt)
            {
                Ref = a_Ref;
                IdentTestExt = a_strIdentTestExt;
            }

            public CItemTest Ref { get; }
            public int ID => Ref.ID;
            public string IdentTestExt { get; set; }
        }

        /// <summary>
        /// The sub-tests of one loaded instance of a control, kept in step with the control's list.
        /// </summary>
        public class CWrapperListTests
        {
            private readonly CWrapperTestControl m_Owner;

            public CWrapperListTests(CWrapperTestControl a_Owner)
            {
                m_Owner = a_Owner;
            }

            public List<CWrapperItemTest> Value { get; } = new List<CWrapperItemTest>();

            /// <summary>
            /// Adds the sub-test with item id a_nId at a_nIndex (-1: at the end). The control's item
            /// of that id is used; a new one is made when the control has none.
            /// </summary>
            public CWrapperItemTest Insert(int a_nIndex, int a_nId, string a_strIdentTestExt)
            {
                CTestControl control = m_Owner.Ref;
                CItemTest item = control.ListTests.FirstOrDefault(t => t.ID == a_nId && !Value.Any(v => v.Ref == t));
                if (item == null)
                {
                    item = new CItemTest { ID = a_nId };
                    control.ListTests.Insert(a_nIndex < 0 || a_nIndex > control.ListTests.Count ? control.ListTests.Count : a_nIndex, item);
                }
                item.IdentTestExt = a_strIdentTestExt;
                var wrapperItem = new CWrapperItemTest(item, a_strIdentTestExt);
                Value.Insert(a_nIndex < 0 || a_nIndex > Value.Count ? Value.Count : a_nIndex, wrapperItem);
                return wrapperItem;
            }
        }

        /// <summary>
        /// One loaded instance of a control in the test tree.
        /// </summary>
        public class CWrapperTestControl : CWrapperTestBase
        {
            public CWrapperTestControl(CTestLoader.RefDataContainer a_refData, CWrapperTestBase a_Value = null)
                : base(a_refData, a_Value?.HashTestBase)
            {
                ListTests = new CWrapperListTests(this);
            }

            public CWrapperListTests ListTests { get; }

            public CTestControl RefOriginal => m_refData.Original as CTestControl ?? throw new Exception("CWrapperTestControl::RefOriginal => type test is wrong");

            public CTestControl RefWorking
            {
                get => m_refData.Working as CTestControl ?? throw new Exception("CWrapperTestControl::RefWorking => type test is wrong");
                set => m_refData.Working = value;
            }

            /// <summary>
            /// The working copy while one exists, else the original.
            /// </summary>
            public CTestControl Ref => (CTestControl)(m_refData.Working ?? m_refData.Original);

            /// <summary>
            /// Saves the control once per file when a_dicSavedFiles is given; later references
            /// only count. Returns whether the file was written.
            /// </summary>
            public override bool SaveDataInstance(Dictionary<string, int> a_dicSavedFiles, string a_strIdenTestExt, CWrapperTestControl testParentControl,
                bool a_bDoSave, bool a_IsRoot = false, CTimeHelper.Statistics a_TimeStat = null)
            {
                if (!a_bDoSave)
                {
                    return false;
                }
                if (a_dicSavedFiles != null)
                {
                    if (a_dicSavedFiles.ContainsKey(FileName))
                    {
                        a_dicSavedFiles[FileName]++;
                        return false;
                    }
                    a_dicSavedFiles.Add(FileName, 1);
                }
                return Ref.SaveDataInstance(testParentControl?.Ref, true, false, a_TimeStat, false);
            }
        }
    }
}
