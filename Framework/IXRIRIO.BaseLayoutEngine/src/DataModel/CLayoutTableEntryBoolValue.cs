using System;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A truth value: "True" or "1" (any case) is true, any other text false.
    /// </summary>
    public class CLayoutTableEntryBoolValue : CLayoutTableEntryValue
    {
        private bool m_bValue;

        public override object entryValue
        {
            get { return m_bValue; }
            set
            {
                // The value must be a boxed bool; any other type throws InvalidCastException on
                // unboxing.
                if (m_bValue != (bool)value)
                {
                    m_bValue = (bool)value;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            // Null counts as empty, and spaces around the text are ignored: " true " and "1" are
            // true; "yes", "2" and "" are false.
            string strValue = (a_strValue ?? "").Trim();
            entryValue = strValue == "1" || String.Equals(strValue, "True", StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return m_bValue.ToString();
        }
    }
}
