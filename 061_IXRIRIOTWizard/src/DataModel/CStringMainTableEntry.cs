/*
 * Main table entry holding a plain string. The setter casts to string, so a non-string value
 * throws, and it notifies only when the text differs.
 */
namespace IXRIRIO.TWizard.DataModel
{
    public class CStringMainTableEntry : CMainTableEntry
    {
        private string m_strEntryValue;

        public override object entryValue
        {
            get { return m_strEntryValue; }
            set
            {
                if (m_strEntryValue != (string) value)
                {
                    m_strEntryValue = (string) value;
                    onPropertyChanged("entryValue");
                }
            }
        }
    }
}
