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

            public int Count => Value.Count;

            /// <summary>
            /// The sub-test at a_nIndex, or null outside the list.
            /// </summary>
            public CWrapperItemTest this[int a_nIndex] => a_nIndex >= 0 && a_nIndex < Value.Count ? Value[a_nIndex] : null;

            /// <summary>
            /// Adds the test file a_strFileName to the control under a_strKey (made unique when
            /// another file holds it), stored relative to the control's folder a_strParentDir and
            /// run a_nRepetition times. Returns the index of the new sub-test.
            /// </summary>
            public int Insert(int a_nIndex, int a_nId, string a_strIdentTestExt, string a_strKey, string a_strFileName, string a_strParentDir, uint a_nRepetition)
            {
                CTestControl control = m_Owner.Ref;
                string strPath = CTestLoader.ConvertToRelativePathToParent(a_strParentDir, a_strFileName);
                string strKey = a_strKey;
                for (int i = 1; control.DicTestFiles.TryGetValue(strKey, out string strOther) && strOther != strPath; i++)
                {
                    strKey = a_strKey + "_" + i;
                }
                control.DicTestFiles[strKey] = strPath;
                int nIndex = a_nIndex < 0 || a_nIndex > Value.Count ? Value.Count : a_nIndex;
                var item = new CItemTest { ID = a_nId, KeyNameTestFile = strKey, IdentTestExt = a_strIdentTestExt, TestRepetition = a_nRepetition };
                control.ListTests.Insert(Math.Min(nIndex, control.ListTests.Count), item);
                Value.Insert(nIndex, new CWrapperItemTest(item, a_strIdentTestExt));
                ReArrange(false);
                return nIndex;
            }

            /// <summary>
            /// Removes the sub-test at a_nIndex from this instance; from the control too unless
            /// a_bOnlyWrapper (another instance of the control has changed the control already).
            /// </summary>
            public void RemoveAt(int a_nIndex, bool a_bOnlyWrapper)
            {
                CWrapperItemTest item = this[a_nIndex];
                if (item == null)
                {
                    return;
                }
                Value.RemoveAt(a_nIndex);
                CTestControl control = m_Owner.Ref;
                if (!a_bOnlyWrapper && control.ListTests.Remove(item.Ref) && !control.ListTests.Any(t => t.KeyNameTestFile == item.Ref.KeyNameTestFile))
                {
                    control.DicTestFiles.Remove(item.Ref.KeyNameTestFile);
                }
            }

            /// <summary>
            /// Empties this instance's list; the control's too unless a_bOnlyWrapper.
            /// </summary>
            public void ClearList(bool a_bOnlyWrapper)
            {
                Value.Clear();
                if (!a_bOnlyWrapper)
                {
                    m_Owner.Ref.ListTests.Clear();
                    m_Owner.Ref.DicTestFiles.Clear();
                }
            }

            /// <summary>
            /// Brings this instance and the control into one order, the control's when
            /// a_bFromControl (another instance changed it), else this instance's, and numbers
            /// the sub-tests by position.
            /// </summary>
            public void ReArrange(bool a_bFromControl)
            {
                List<CItemTest> items = m_Owner.Ref.ListTests;
                if (a_bFromControl)
                {
                    for (int i = 0; i < Value.Count && i < items.Count; i++)
                    {
                        Value[i] = Value[i].Ref == items[i] ? Value[i] : new CWrapperItemTest(items[i], Value[i].IdentTestExt);
                    }
                }
                else
                {
                    List<CItemTest> ordered = Value.Select(v => v.Ref).ToList();
                    ordered.AddRange(items.Where(t => !ordered.Contains(t)));
                    items.Clear();
                    items.AddRange(ordered);
                }
                for (int i = 0; i < items.Count; i++)
                {
                    items[i].ID = i;
                }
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
