/*
 * Main table entry that stores an integer but exposes it as text. Each assignment is checked to
 * parse as an integer and to lie between minValue and maxValue.
 */
using System;

namespace IXRIRIO.TWizard.DataModel
{
    public class CNumberMainTableEntry : CMainTableEntry
    {
        private int m_nEntryValue;

        /// <summary>
        /// Both bounds default to 0 and are read when entryValue is assigned, so an object
        /// initializer has to set them before entryValue, as CMainTable does.
        /// </summary>
        public int minValue { get; set; }

        public int maxValue { get; set; }

        public override object entryValue
        {
            get { return m_nEntryValue.ToString(); }
            set
            {
                int val;
                // The value must be a string. TryParse rejects null, blank, decimal or overflowing
                // text, and each rejection throws.
                if (!Int32.TryParse((string)value, out val))
                {
                    throw new Exception("Bitte eine ganze Zahl eingeben!");
                }
                if (val < minValue)
                {
                    throw new Exception("Bitte eine Zahl >= " + minValue + " eingeben!");
                }
                if (val > maxValue)
                {
                    throw new Exception("Bitte eine Zahl <= " + maxValue + " eingeben!");
                }
                // Notifies on every valid assignment, even when the number is unchanged; for
                // example, "42" with bounds 0 and 499 stores 42 and reads back as "42".
                m_nEntryValue = val;
                onPropertyChanged("entryValue");
            }
        }
    }
}
