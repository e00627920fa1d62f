/*
 * Reference to a page table that can exist as a bare name until the page is found. Setting
 * linkedString resolves the name through the data model's getPageFromName. Once a page is linked
 * the name is dropped, and linkedString reports the page's current name instead. The link listens
 * to the data model's layoutTables collection: each change reports link as changed and retries a
 * pending name, and the link getter returns null for a page no longer in that collection.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CPageTableLink : INotifyPropertyChanged
    {
        private string m_strLinkedString;
        private CPageTable m_link;
        private CTWizardDataModel m_dataModel;
        public string linkedString
        {
            // With no pending name, this is the linked page's name, or "" when nothing is linked.
            get { return m_strLinkedString == null ? ToString() : m_strLinkedString; }
            set
            {
                if (m_strLinkedString != value)
                {
                    m_strLinkedString = value;
                    if (m_strLinkedString != null)
                    {
                        // A null lookup result leaves the name pending, so a later change to the
                        // collection can still resolve it.
                        link = m_dataModel.getPageFromName(m_strLinkedString);
                    }
                }
            }
        }

        public CPageTableLink(CTWizardDataModel a_dataModel)
        {
            m_dataModel = a_dataModel;
            // The data model must be non-null, and the subscription stays in place for as long as
            // the data model holds this handler.
            m_dataModel.layoutTables.CollectionChanged += layoutTables_CollectionChanged;
        }

        private void layoutTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            onPropertyChanged("link");
            if (m_strLinkedString != null)
            {
                link = m_dataModel.getPageFromName(m_strLinkedString);
            }
        }

        public CTWizardDataModel dataModel
        {
            get { return m_dataModel; }
        }

        public CPageTable link
        {
            get
            {
                // A page removed from the collection reads as null while the field keeps the old
                // reference, so adding the page back restores the link.
                return m_dataModel.layoutTables.Contains(m_link) ? m_link : null;
            }
            set
            {
                if (m_link != value)
                {
                    m_link = value;
                    if (m_link != null)
                    {
                        // Dropping the name once a page is linked means a later rename of that
                        // page shows up in linkedString and ToString.
                        m_strLinkedString = null;
                    }
                    onPropertyChanged("link");
                }
            }
        }

        public override string ToString()
        {
            return link == null ? "" : link.name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
            }
        }
    }
}
