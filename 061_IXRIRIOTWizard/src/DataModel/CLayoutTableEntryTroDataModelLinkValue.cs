/*
 * Layout entry value that keeps its cell text as an unresolved string link. parse stores the text
 * through the setter, which notifies only when the text differs.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLayoutTableEntryTroDataModelLinkValue : CLayoutTableEntryValue
    {
        private string m_strLink;

        public override object entryValue
        {
            get { return m_strLink; }
            set
            {
                if (m_strLink != (string)value)
                {
                    m_strLink = (string) value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            // Returns the stored text unchanged, which is null until parse or the setter gives it
            // a value.
            return m_strLink;
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = a_strValue;
        }
    }
}
