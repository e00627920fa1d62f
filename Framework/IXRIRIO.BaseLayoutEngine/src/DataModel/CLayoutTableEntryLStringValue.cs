namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A language string (CLString) over the texts of the table's data model.
    /// </summary>
    public class CLayoutTableEntryLStringValue : CLayoutTableEntryValue
    {
        private CLString m_value;

        public override object entryValue
        {
            get { return m_value; }
            set
            {
                // The value is typed object here, so this compares references: an equal but
                // separate CLString still counts as a change.
                if (m_value != value)
                {
                    m_value = (CLString)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = new CLString(a_strValue, a_parentLayoutTable.dataModel.rm);
            // Changes inside the string reach listeners as a change of entryValue.
            m_value.PropertyChanged += (s, e) => onPropertyChanged("entryValue");
        }

        public override string ToString()
        {
            // No value yet gives an empty string; otherwise the raw text as read, not a
            // translation.
            return m_value == null ? "" : m_value.rawValue;
        }
    }
}
