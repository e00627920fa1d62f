/*
 * Wraps one loaded test's reference data, an original and an optional working copy, and gives it
 * an identity made from the test's header GUID plus a per-wrapper hash. Edits happen on the
 * working copy: CreateWorkingCopyFromOriginal clones the original, ApplyChanges clones the working
 * copy back over it, and IsWorkingAndOriginalEqual compares the two. Derived classes supply saving
 * through SaveDataInstance.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestData
{
    public abstract class CWrapperTestBase
    {
        /// <summary>
        /// Set in the constructor, so the -1 default is never observed after construction.
        /// </summary>
        protected int m_hashValue = -1;
        protected int m_repetition = -1;
        protected CTestLoader.RefDataContainer m_refData;

        public CWrapperTestBase(CTestLoader.RefDataContainer a_refData, int? a_initHashValue = null)
        {
            m_refData = a_refData;

            if(a_initHashValue != null)
            {
                this.m_hashValue = (int)a_initHashValue;
            }
            else
            {
                // With no hash given, the object's own hash code is used, so two wrappers of the
                // same test usually get different identifiers.
                this.m_hashValue = this.GetHashCode();
            }
        }

        public int HashTestBase => m_hashValue;
        public Guid Identification => this.m_refData.Original.Header.IdentTest;
    
        public string IdentTestExt
        {
            get
            {
                // Example: a hash of 255 yields the suffix "_000000FF" after the GUID text.
                return m_refData.Original.Header.IdentTest.ToString() + "_" + m_hashValue.ToString("X8");
            }
        }

        public static string GetIdentification(string a_strIdentTestExt)
        {
            // Cuts at the first underscore, which is the separator added by IdentTestExt because
            // the GUID's default text uses hyphens. Input with no underscore is returned
            // unchanged.
            int index = a_strIdentTestExt.IndexOf("_");
            return index >= 0 ? a_strIdentTestExt.Substring(0, index) : a_strIdentTestExt;
        }

        public string FileName => this.RefBase.FileName;
        public int Repetition
        {
            get
            {
                return (int)this.RefBase.Repetitions;
            }
            set
            {
                this.RefBase.Repetitions = (uint)value;
            }
        }

        public CTestBase RefOriginalBase => this.m_refData.Original;
        public CTestBase RefWorkingBase => this.m_refData.Working;
        /// <summary>
        /// Reads and writes go to the working copy whenever one exists.
        /// </summary>
        public CTestBase RefBase => this.m_refData.Working == null ? this.m_refData.Original : this.m_refData.Working;

        public virtual bool ApplyChanges()
        {
            // Needs a non-null Working. Returns false when the clone is not a CTestBase.
            m_refData.Original = m_refData.Working.Clone() as CTestBase;
            return m_refData.Original != null;
        }
        public bool IsWorkingAndOriginalEqual()
        {
            if (m_refData.Original == null && m_refData.Working == null)
            {
                return true;
            }
            else if (m_refData.Original != null && m_refData.Working != null)
            {
                bool bRetVal = m_refData.Original.IsEqual(m_refData.Working);
                // A pending conversion log on the original also counts as a difference.
                bRetVal &= m_refData.Original.ConversionLog.Count == 0;
                return bRetVal;
            }
            // Only one side being null counts as unequal.
            return false;
        }
        public void CreateWorkingCopyFromOriginal()
        {
            m_refData.Working = m_refData.Original.Clone() as CTestBase;
        }

        public abstract bool SaveDataInstance(Dictionary<string, int> a_dicSavedFiles, string a_strIdenTestExt, CTestControl.CWrapperTestControl testParentControl, bool a_bDoSave, bool a_IsRoot = false, CTimeHelper.Statistics a_TimeStat = null);
        
       
        public override string ToString()
        {
            if(m_refData.Original != null)
            {
                System.Text.StringBuilder sb = new();

                if (AppHelper.SETTINGS.DATA.Option.IsDevelopMode)
                {
                    sb.AppendLine("[0x" + m_hashValue.ToString("X8") + "] - " + m_refData.Original.ToString());
                    sb.Append("[");
                    sb.Append(m_refData.Original.FileName);
                    sb.Append("]");
                }
                else
                {
                    sb.AppendLine(m_refData.Original.Header.Name);
                    sb.Append("[");
                    sb.Append(m_refData.Original.FileName);
                    sb.Append("]");
                }
                return sb.ToString();
            }
            // With no original loaded, the object's default text is shown.
            return base.ToString();
        }
    }
}
