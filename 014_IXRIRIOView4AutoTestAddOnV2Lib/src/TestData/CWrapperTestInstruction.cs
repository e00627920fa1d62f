/*
 * Wraps a test instruction loaded by CTestLoader. The shared RefDataContainer holds the original
 * as read and an optional working copy, and Ref returns the working copy whenever one is set.
 * SaveDataInstance writes that current copy to its file. A dictionary shared across one save pass
 * makes a file that appears several times in a tree get written once, with its later uses counted.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public class CWrapperTestInstruction : CWrapperTestBase
    {
        /// <summary>
        /// A wrapper made again for a_Value keeps its hash, so its identification stays the same.
        /// </summary>
        public CWrapperTestInstruction(CTestLoader.RefDataContainer a_refData, CWrapperTestBase a_Value = null) : base(a_refData, a_Value?.HashTestBase)
        {
        }

        /// <summary>
        /// Returns true only when this call wrote the file; with a_bDoSave false it does nothing.
        /// With a dictionary, the first visit to FileName writes the file and records 1, and later
        /// visits only increment, so a file used three times ends at 3. With a parent control, the
        /// entry is found by a_strIdenTestExt; if it is missing, or its stored path resolved
        /// against the parent's folder differs from FileName, the call throws before writing.
        /// </summary>
        public override bool SaveDataInstance(
            Dictionary<string, int>? a_dicSavedFiles, string a_strIdenTestExt,
            CTestControl.CWrapperTestControl? testParentControl, bool a_bDoSave, bool a_IsRoot = false, CTimeHelper.Statistics? a_TimeStat = null)
        {
            if (a_bDoSave)
            {
                try
                {
                    if (a_dicSavedFiles != null)
                    {
                        if (!a_dicSavedFiles.ContainsKey(FileName))
                        {
                            string? kev = null;
                            string? path = null;
                            if (testParentControl != null)
                            {
                                var cit = testParentControl.ListTests.Value.FirstOrDefault(x => x.IdentTestExt == a_strIdenTestExt);
                                if (cit != null && testParentControl.Ref.DicTestFiles.ContainsKey(cit.Ref.KeyNameTestFile))
                                {
                                    kev = cit.Ref.KeyNameTestFile;
                                    path = testParentControl.Ref.DicTestFiles[cit.Ref.KeyNameTestFile];
                                }
                                if (kev == null || path == null)
                                    throw new Exception("TestControl::SaveDataInstance: Item [" + Identification + "] fails");

                                var l_path = CTestLoader.ConvertToAbsolutePathToParent(Path.GetDirectoryName(testParentControl.FileName)!, path);
                                if (!CTestLoader.IsAbsolutePathsEqual(FileName, l_path))
                                    throw new Exception("TestControl::SaveDataInstance: Item [" + Identification + "] fails (diffrence between paths");
                            }
                            Ref.SaveDataInstance(null, true, false, a_TimeStat, false);
                            a_dicSavedFiles.Add(FileName, 1);
                            return true;
                        }
                        else
                        {
                            a_dicSavedFiles[FileName]++;
                            return false;
                        }
                    }
                    else
                    {
                        Ref.SaveDataInstance(null, true, false, a_TimeStat, false);
                        return true;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Throws when the original is not a CTestInstruction, which includes a null original.
        /// </summary>
        public CTestInstruction RefOriginal
        {
            get
            {
                CTestInstruction? test = m_refData.Original as CTestInstruction;
                if (test == null)
                    throw new Exception("CWrapperTestInstruction::RefOriginalBase => type test is wrong");
                return test;
            }
        }

        public CTestInstruction RefWorking
        {
            get
            {
                CTestInstruction? test = m_refData.Working as CTestInstruction;
                if (test == null)
                    throw new Exception("CWrapperTestInstruction::RefWorkingBase => type test is wrong");
                return test;
            }
            // Sets the working copy in the shared container, so every wrapper of this file sees
            // it, and Ref returns it from then on.
            set => m_refData.Working = value;
        }

        public CTestInstruction Ref
        {
            // Working wins once set; the cast throws if the chosen object is not a
            // CTestInstruction.
            get => (CTestInstruction)(m_refData.Working != null ? m_refData.Working : m_refData.Original);
        }
    }
}
