using System;
using System.Globalization;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A whole number; an empty value column is 0, any other text that is no number throws.
    /// </summary>
    public class CLayoutTableEntryIntValue : CLayoutTableEntryValue
    {
        private int m_nValue;

        public override object entryValue
        {
            get { return m_nValue; }
            set
            {
                // Accepts a string, parsed as in parse, or a boxed int; any other type throws.
                int nValue = value is string ? parseNumber((string)value) : (int)value;
                if (m_nValue != nValue)
                {
                    m_nValue = nValue;
                    onPropertyChanged("entryValue");
                }
            }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = parseNumber(a_strValue);
        }

        private static int parseNumber(string a_strValue)
        {
            // Invariant culture with optional sign and spaces: " -12 " gives -12, "1,000" throws
            // FormatException, and a value beyond Int32 throws OverflowException.
            return String.IsNullOrWhiteSpace(a_strValue) ? 0 : Int32.Parse(a_strValue.Trim(), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return m_nValue.ToString(CultureInfo.InvariantCulture);
        }
    }
}
