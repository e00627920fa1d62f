/*
 * Layout entry value wrapping a CPageTableLink that refers to a page by name. parse creates a
 * fresh link for the parent table's data model and hands it the cell text. The setter moves the
 * PropertyChanged subscription from the old link to the new one, so any change inside the current
 * link is reported as a change of entryValue.
 */
using System.ComponentModel;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLayoutTableEntryPageLinkValue : CLayoutTableEntryValue
    {
        private CPageTableLink m_entryValue;

        public override object entryValue
        {
            get { return m_entryValue; }
            set
            {
                // Compares references, so only a different link object is treated as a change.
                if (m_entryValue != value)
                {
                    // Unhooks first so that a replaced link no longer triggers notifications from
                    // this value.
                    if (m_entryValue != null)
                    {
                        m_entryValue.PropertyChanged -= m_entryValue_PropertyChanged;
                    }
                    m_entryValue = (CPageTableLink)value;
                    if (m_entryValue != null)
                    {
                        m_entryValue.PropertyChanged += m_entryValue_PropertyChanged;
                    }
                    onPropertyChanged("entryValue");
                }
            }
        }

        private void m_entryValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onPropertyChanged("entryValue");
        }

        public override string ToString()
        {
            if (m_entryValue != null)
            {
                return m_entryValue.ToString();
            }
            return "{null}";
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = new CPageTableLink((CTWizardDataModel)a_parentLayoutTable.dataModel);
            // Setting the name makes the link look the page up through getPageFromName.
            m_entryValue.linkedString = a_strValue;
            // The setter's notification fired before the name was set, so listeners are told again
            // now that the link carries its name.
            onPropertyChanged("entryValue");
        }

        public override string getValueColumnText()
        {
            // Requires parse to have run. It returns the pending name, or, once the page is
            // resolved, that page's current name.
            return m_entryValue.linkedString;
        }
    }
}
