using IXRIRIO.TurboDataSet;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IXRIRIO.CommonAddOn.LinksTable
{
    /// <summary>
    /// The aliases of a "_LINKS" table (columns "ID" and "Link"). The entries can be edited in
    /// place; the alias lookup always follows the current entries.
    /// </summary>
    public class CLinksTable
    {
        private ObservableCollection<CLinksTableEntry> m_links = new ObservableCollection<CLinksTableEntry>();

        /// <summary>
        /// Reads one entry per row. A link that is not of the form "&amp;[T][0x]number" throws.
        /// </summary>
        public CLinksTable(CTurboDataTable a_table)
        {
            for (int i = 0; i < a_table.rowCount; i++)
            {
                CLinksTableEntry l_entry = new CLinksTableEntry();
                l_entry.id = a_table.getItem("ID", i);
                l_entry.link.rawLink = a_table.getItem("Link", i);
                m_links.Add(l_entry);
            }
        }

        public ObservableCollection<CLinksTableEntry> links
        {
            get
            {
                return m_links;
            }
        }

        /// <summary>
        /// The entries by alias name. Entries without a name are left out; where two entries share
        /// a name, the first one counts.
        /// </summary>
        public Dictionary<string, CLinksTableEntry> linksDict
        {
            get
            {
                Dictionary<string, CLinksTableEntry> l_dict = new Dictionary<string, CLinksTableEntry>();
                foreach (CLinksTableEntry l_entry in m_links)
                {
                    if (l_entry.id != null && !l_dict.ContainsKey(l_entry.id))
                    {
                        l_dict.Add(l_entry.id, l_entry);
                    }
                }
                return l_dict;
            }
        }
    }
}
