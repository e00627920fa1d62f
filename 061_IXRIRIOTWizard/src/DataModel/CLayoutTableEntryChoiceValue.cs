/*
 * Layout entry value that refers to a choice table by name. parse keeps the cell text, resolves it
 * through the data model's getChoiceFromName, and subscribes to the data model's layoutTables
 * collection. Every change to that collection resolves the kept name again. The name is never
 * cleared, so a choice table added later can still be found.
 */
using System.Collections.Specialized;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLayoutTableEntryChoiceValue : CLayoutTableEntryValue
    {
        private string m_strLinkedString;
        private CChoiceTable m_link;
        private CTWizardDataModel m_dataModel;

        public override object entryValue
        {
            get { return m_link; }
            set
            {
                // Casting first means a value that is not a CChoiceTable throws before any change.
                if (m_link != (CChoiceTable)value)
                {
                    m_link = (CChoiceTable)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            if (m_link != null)
            {
                return m_link.name;
            }
            return "{null}";
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_dataModel = (CTWizardDataModel)a_parentLayoutTable.dataModel;
            // The lookup runs only when the name differs from the one already stored; a null name
            // stores null and keeps the current link.
            if (m_strLinkedString != a_strValue)
            {
                m_strLinkedString = a_strValue;
                if (m_strLinkedString != null)
                {
                    entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
                }
            }

            // Subscribes on every call, including calls where the name did not change.
            a_parentLayoutTable.dataModel.layoutTables.CollectionChanged += layoutTables_CollectionChanged;            
        }

        private void layoutTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Notifies before resolving, so listeners refresh even when the lookup returns the
            // table already linked.
            onPropertyChanged("entryValue");
            if (m_strLinkedString != null)
            {
                entryValue = m_dataModel.getChoiceFromName(m_strLinkedString);
            }
        }
    }
}
