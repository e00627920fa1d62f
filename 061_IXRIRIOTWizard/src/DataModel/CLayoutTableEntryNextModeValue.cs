/*
 * Layout entry value holding a NextMode enumeration parsed from its cell text, and written back as
 * the enumeration's name.
 */
using System;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.DataModel
{
    public class CLayoutTableEntryNextModeValue : CLayoutTableEntryValue
    {
        private NextMode m_mode;

        public override object entryValue
        {
            get { return m_mode; }
            set
            {
                if (m_mode != (NextMode)value)
                {
                    m_mode = (NextMode)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override string ToString()
        {
            return m_mode.ToString();
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            // An empty or null cell means NextMode.No. parse sets the field directly, so it raises
            // no change notification.
            if (String.IsNullOrEmpty(a_strValue))
            {
                m_mode = NextMode.No;
                return;
            }
            // Enum.Parse is case-sensitive, accepts numeric text, and throws for an unknown name;
            // " No " is trimmed to "No" first.
            m_mode = (NextMode)Enum.Parse(typeof(NextMode), a_strValue.Trim());
        }
    }
}
