using System;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// An entry of a wizard page or choice table: its kind is looked up among the wizard's kinds
    /// too.
    /// </summary>
    public class CTWizardLayoutTableEntry : CLayoutTableEntry
    {
        public CTWizardLayoutTableEntry(CLayoutEntryType a_layoutEntryType, CLayoutTable a_layoutTable)
            : base(a_layoutEntryType, a_layoutTable)
        {
        }

        public CTWizardLayoutTableEntry(int a_nID, string a_strType, string a_strValue, CLayoutTable a_layoutTable)
            : base(a_nID, a_strType, a_strValue, a_layoutTable)
        {
        }

        protected override Type typeOfLayoutEntryType
        {
            get { return typeof(CTWizardLayoutEntryType); }
        }
    }
}
