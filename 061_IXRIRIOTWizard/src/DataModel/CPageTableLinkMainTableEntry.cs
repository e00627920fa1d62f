/*
 * Main table entry holding a CPageTableLink; the constructor creates the link for the data model
 * and resolves the given page name at once.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CPageTableLinkMainTableEntry : CMainTableEntry
    {
        private CPageTableLink m_entryValue;

        public CPageTableLinkMainTableEntry(string a_strTypeName, string a_strLink,
            CTWizardDataModel a_dataModel)
        {
            typeName = a_strTypeName;
            entryValue = new CPageTableLink(a_dataModel) {linkedString = a_strLink};
        }

        public override object entryValue
        {
            get { return m_entryValue; }
            set
            {
                // Compares references only. Changes inside the held link are not forwarded,
                // because this entry does not subscribe to the link's PropertyChanged.
                if (m_entryValue != value)
                {
                    m_entryValue = (CPageTableLink) value;
                    onPropertyChanged("entryValue");
                }
            }
        }
    }
}
