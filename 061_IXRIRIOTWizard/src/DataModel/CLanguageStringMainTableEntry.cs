/*
 * Main table entry whose value is a CLString, built from the raw text and the language resource
 * manager given to the constructor.
 */
using System;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLanguageStringMainTableEntry : CMainTableEntry
    {
        private CLString m_entryValue;

        public CLanguageStringMainTableEntry(string a_strTypeName, string a_strEntryValue,
            CBaseLanguageResourceManager a_rm) {
            typeName = a_strTypeName;
            entryValue = new CLString(a_strEntryValue, a_rm);
        }

        private void m_rm_languageChangedEvent(object sender, EventArgs e) {
            onPropertyChanged("entryValue");
        }

        public override object entryValue
        {
            get { return m_entryValue; }
            set
            {
                // Both sides are typed object, so this compares references. A different CLString
                // object with equal text still counts as a change, and a value that is not a
                // CLString makes the cast throw.
                if (entryValue != value)
                {
                    m_entryValue = (CLString) value;
                    onPropertyChanged("entryValue");
                }
            }
        }
    }
}
