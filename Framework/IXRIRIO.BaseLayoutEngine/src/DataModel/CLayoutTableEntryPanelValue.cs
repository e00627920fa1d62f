using System;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The content of a panel entry: either a panel table (named in the value column), whose
    /// entries the panel shows, or a number n, so that the panel shows the n entries that follow
    /// it in its own table. The panel table is looked up by its name in the data model when the
    /// value is first used, so it may come later in the file.
    /// </summary>
    public class CLayoutTableEntryPanelValue : CLayoutTableEntryValue
    {
        private CBaseLayoutEngineDataModel m_dataModel;
        private string m_strPanelName;
        private CPanelTable m_panelTable;
        private bool m_bIsNumber;
        private int m_nNumber;

        /// <summary>
        /// The panel table (CPanelTable, null when none of that name exists) or the number of
        /// entries that follow (int).
        /// </summary>
        public override object entryValue
        {
            get
            {
                if (m_bIsNumber)
                {
                    return m_nNumber;
                }
                if (m_panelTable == null && m_strPanelName != null && m_dataModel != null)
                {
                    m_panelTable = m_dataModel.layoutTables.OfType<CPanelTable>().FirstOrDefault(t => t.name == m_strPanelName);
                }
                return m_panelTable;
            }
            set
            {
                m_bIsNumber = value is int;
                if (m_bIsNumber)
                {
                    m_nNumber = (int)value;
                }
                else
                {
                    m_panelTable = (CPanelTable)value;
                    m_strPanelName = m_panelTable == null ? null : m_panelTable.name;
                }
                onPropertyChanged("entryValue");
            }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_dataModel = a_parentLayoutTable.dataModel;
            int nNumber;
            if (Int32.TryParse(a_strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nNumber))
            {
                entryValue = nNumber;
            }
            else
            {
                m_bIsNumber = false;
                m_panelTable = null;
                m_strPanelName = String.IsNullOrEmpty(a_strValue) ? null : a_strValue.Trim();
            }
        }

        /// <summary>
        /// Makes the value a number of entries that follow (0 at first).
        /// </summary>
        public void convertToNumberValue()
        {
            entryValue = 0;
        }

        /// <summary>
        /// Makes the value a panel table again (the one it named before, if any).
        /// </summary>
        public void convertToPanelValue()
        {
            m_bIsNumber = false;
            onPropertyChanged("entryValue");
        }

        public override string ToString()
        {
            if (m_bIsNumber)
            {
                return m_nNumber.ToString(CultureInfo.InvariantCulture);
            }
            CPanelTable panelTable = (CPanelTable)entryValue;
            return panelTable != null ? panelTable.name : m_strPanelName ?? "";
        }
    }
}
