/*
 * Holds a choice element as a layout table whose rows carry an ID, an element type, an element
 * value and a Default flag, and tracks which ID is selected. Loading from an existing table takes
 * the row flagged "True" in Default as both the default and the current selection. Saving lets the
 * base write the entry rows and then fills the Default column by comparing each entry's id with
 * defaultValue. getValue reads a column of the row whose ID equals currentValue, and falls back to
 * the number itself. Once setPersistenceKey supplies a key, the selection is read from and written
 * to a per-user registry value whose subkey includes the data model's family, and each later
 * change of currentValue is written there too.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public class CChoiceTable : CLayoutTable
    {
        /// <summary>
        /// The editor may place only these entry types in a choice table: the general layout types
        /// plus the wizard's Choice, MediaPlayer and WaitAnimation entries.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES =
        {
            CLayoutEntryType.Text,
            CLayoutEntryType.MarkdownText,
            CLayoutEntryType.Image,
            CLayoutEntryType.Border,
            CLayoutEntryType.ScrollViewer,
            CLayoutEntryType.StackPanel,
            CLayoutEntryType.DockPanel,
            CLayoutEntryType.WrapPanel,
            CLayoutEntryType.OverlapPanel,
            CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle,
            CLayoutEntryType.Ellipse,
            CLayoutEntryType.Needle,
            CLayoutEntryType.Line,
            CLayoutEntryType.Viewbox,

            CTWizardLayoutEntryType.Choice,
            CTWizardLayoutEntryType.MediaPlayer,
            CTWizardLayoutEntryType.WaitAnimation
        };

        private int m_nDefaultValue;
        private int m_nCurrentValue;
        /// <summary>
        /// Backing table: built empty by the name constructor, or the very table passed to the
        /// other constructor, and returned as is by the table property.
        /// </summary>
        private CTurboDataTable m_table;
        /// <summary>
        /// While this is null or empty, both registry methods return at once, so nothing is
        /// persisted.
        /// </summary>
        private string m_strPersistenceKey;

        public int defaultValue
        {
            get { return m_nDefaultValue; }
            set
            {
                // Notifies only on a real change, so setting the same number again raises nothing.
                if (m_nDefaultValue != value)
                {
                    m_nDefaultValue = value;
                    onPropertyChanged("defaultValue");
                }
            }
        }

        /// <summary>
        /// Creates the four columns for a new, empty choice; ElementType and ElementValue tell the
        /// base which columns hold an entry's type and value. defaultValue and currentValue stay 0.
        /// </summary>
        public CChoiceTable(string a_strTableName, CTWizardDataModel a_dataModel)
            : base(a_strTableName, "ElementType", "ElementValue", a_dataModel)
        {
            m_table = new CTurboDataTable(a_strTableName);
            m_table.addColumn("ID");
            m_table.addColumn("ElementType");
            m_table.addColumn("ElementValue");
            m_table.addColumn("Default");
        }

        public CChoiceTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel)
            : base(a_table, "ElementType", "ElementValue", a_dataModel)
        {
            m_table = a_table;
            // A negative index means no row is flagged, which leaves both values at 0.
            int idx = m_table.findRowIndex("Default", "True");
            if (idx >= 0)
            {
                // Int32.Parse throws if the flagged row's ID is not an integer text.
                defaultValue = Int32.Parse(m_table.getItem("ID", idx));
                // No persistence key exists yet, so the setter's registry write does nothing here.
                currentValue = defaultValue;
            }
        }

        protected override Type entryType => typeof(CTWizardLayoutTableEntry);

        public int currentValue
        {
            get { return m_nCurrentValue; }
            set
            {
                if (m_nCurrentValue != value)
                {
                    m_nCurrentValue = value;
                    onPropertyChanged("currentValue");
                    // Writes each real change back when a persistence key is set.
                    saveValueToRegistry();
                }
            }
        }

        /// <summary>
        /// Recomputed on every use: with currentValue 3 it is the index of the row whose ID is "3",
        /// or negative when no such row exists.
        /// </summary>
        private int currentRowIndex => m_table.findRowIndex("ID", currentValue.ToString());

        /// <summary>
        /// Returns the selected ID as text when no column is named, when no row has that ID, or
        /// when the column is unknown. For example, with currentValue 2 and column "ElementValue",
        /// it returns that column from the row with ID "2".
        /// </summary>
        public string getValue(string a_strColumn)
        {
            if (String.IsNullOrEmpty(a_strColumn))
            {
                return currentValue.ToString();
            }
            if (currentRowIndex < 0)
            {
                return currentValue.ToString();
            }
            if (m_table.containsColumn(a_strColumn))
            {
                return m_table.getItem(a_strColumn, currentRowIndex);
            }
            return currentValue.ToString();
        }

        public CTurboDataTable table => m_table;

        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// ID, ElementType and ElementValue are added before the base writes the entries. Default
        /// is added afterwards and filled by position, so row n gets "True" only if entry n of
        /// layoutEntries has an id equal to defaultValue.
        /// </summary>
        public override void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("ID");
            a_table.addColumn("ElementType");
            a_table.addColumn("ElementValue");

            base.saveToTable(a_table);

            int nIdx = 0;
            a_table.addColumn("Default");
            foreach (var entry in layoutEntries)
            {
                a_table.setItem("Default", nIdx, (entry.id == defaultValue).ToString());
                ++nIdx;
            }
        }

        /// <summary>
        /// Loading comes first so that a stored value overrides the default from the table. The
        /// save that follows writes the current value even when nothing was stored under this key.
        /// </summary>
        internal void setPersistenceKey(string a_strPersistenceKey)
        {
            m_strPersistenceKey = a_strPersistenceKey;
            loadValueFromRegistry();
            saveValueToRegistry();
        }

        private void loadValueFromRegistry()
        {
            if (String.IsNullOrEmpty(m_strPersistenceKey))
                return;
            // OpenSubKey opens read-only and returns null for a missing subkey, which leaves
            // currentValue unchanged.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + ((CTWizardDataModel)dataModel).family + @"\TWizard");
            if (key != null)
            {
                object value = key.GetValue(m_strPersistenceKey);
                if (value != null)
                {
                    // Goes through the property, so a different value raises currentValue and is
                    // written straight back.
                    currentValue = (int) value;
                }
                key.Close();
            }
        }

        private void saveValueToRegistry()
        {
            if (String.IsNullOrEmpty(m_strPersistenceKey))
                return;
            // CreateSubKey opens the subkey for writing, creating it if it does not exist.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + ((CTWizardDataModel)dataModel).family + @"\TWizard");
            if (key != null)
            {
                // An int argument is stored as a DWORD value, which is the form the load casts
                // back to int.
                key.SetValue(m_strPersistenceKey, currentValue);
                key.Close();
            }
        }
    }
}
