/*
 * Presents a wizard's Type/Value main table as a fixed set of typed entries: plain strings,
 * bounded numbers, language strings and a start page link. The constructor reads each value from
 * the row whose Type matches, then subscribes to every entry, so any entry change surfaces as one
 * mainTableChangedEvent. The named properties reach their entry by type name through
 * getMainTableEntry. saveToTable writes the entries back as Type/Value rows in collection order,
 * leaving out an empty CommandName.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    public class CMainTable
    {
        /// <summary>
        /// The order in which the constructor adds entries is the order in which saveToTable writes
        /// rows.
        /// </summary>
        public ObservableCollection<CMainTableEntry> mainTableEntries { get; private set; }

        public CTWizardDataModel dataModel { get; private set; }

        /// <summary>
        /// Carries no detail about which entry changed, so listeners must read the values again.
        /// </summary>
        public event EventHandler mainTableChangedEvent;

        private void onMainTableChangedEvent()
        {
            if (mainTableChangedEvent != null)
            {
                mainTableChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Number entries validate as they are assigned, so an Order, Width or Height cell that is
        /// not an integer in range makes construction throw.
        /// </summary>
        public CMainTable(CTurboDataTable a_mainTable, CBaseLanguageResourceManager a_rm, CTWizardDataModel a_dataModel)
        {
            dataModel = a_dataModel;
            mainTableEntries = new ObservableCollection<CMainTableEntry>();

            mainTableEntries.Add(new CStringMainTableEntry {typeName = "ToolBarIcon",
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarIcon"))
            });
            mainTableEntries.Add(new CStringMainTableEntry
            {
                typeName = "ToolBarName",
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarName"))
            });
            mainTableEntries.Add(new CStringMainTableEntry
            {
                typeName = "Icon",
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Icon"))
            });
            // CommandName is the only row whose presence is checked. A missing row becomes "",
            // which saveToTable then leaves out, so the value round-trips.
            string strCommandName = "";
            if (a_mainTable.findRowIndex("Type", "CommandName") >= 0)
            {
                strCommandName = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "CommandName"));
            }
            mainTableEntries.Add(new CStringMainTableEntry
            {
                typeName = "CommandName",
                entryValue = strCommandName
            });
            // For example, an Order cell of "500" is above 499 and throws, while "0" through "499"
            // are accepted.
            mainTableEntries.Add(new CNumberMainTableEntry
            {
                typeName = "Order",
                minValue = 0,
                maxValue = 499,
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Order"))
            });
            // Width and Height only have to be non-negative integers.
            mainTableEntries.Add(new CNumberMainTableEntry
            {
                typeName = "Width",
                minValue = 0,
                maxValue = Int32.MaxValue,
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Width"))
            });
            mainTableEntries.Add(new CNumberMainTableEntry
            {
                typeName = "Height",
                minValue = 0,
                maxValue = Int32.MaxValue,
                entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Height"))
            });
            mainTableEntries.Add(new CLanguageStringMainTableEntry(
                "ToolBarTitle", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarTitle")), a_rm)
            );
            mainTableEntries.Add(new CLanguageStringMainTableEntry(
                "ToolTip", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolTip")), a_rm)
            );
            mainTableEntries.Add(new CLanguageStringMainTableEntry(
                "Title", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Title")), a_rm)
            );
            // The start page name is resolved at once against the data model's layout tables, so
            // those tables must already be loaded for the link to be found.
            mainTableEntries.Add(new CPageTableLinkMainTableEntry(
                "StartPage", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "StartPage")), a_dataModel)
            );
            // Subscribing only after every entry is built means the initial values raise no
            // mainTableChangedEvent.
            foreach (var entry in mainTableEntries)
            {
                entry.PropertyChanged += entry_PropertyChanged;
            }
        }

        private void entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            onMainTableChangedEvent();
        }

        public string toolBarIcon
        {
            get { return (string)getMainTableEntry("ToolBarIcon").entryValue; }
            set { getMainTableEntry("ToolBarIcon").entryValue = value; }
        }

        public string toolBarName
        {
            get { return (string)getMainTableEntry("ToolBarName").entryValue; }
            set { getMainTableEntry("ToolBarName").entryValue = value; }
        }

        public string icon
        {
            get { return (string)getMainTableEntry("Icon").entryValue; }
            set { getMainTableEntry("Icon").entryValue = value; }
        }

        public string commandName
        {
            get { return (string)getMainTableEntry("CommandName").entryValue; }
            set { getMainTableEntry("CommandName").entryValue = value; }
        }

        /// <summary>
        /// Number values are exchanged as text; setting "abc" or an out-of-range number throws from
        /// the entry's setter.
        /// </summary>
        public string order
        {
            get { return (string)getMainTableEntry("Order").entryValue; }
            set { getMainTableEntry("Order").entryValue = value; }
        }

        public string width
        {
            get { return (string)getMainTableEntry("Width").entryValue; }
            set { getMainTableEntry("Width").entryValue = value; }
        }

        public string height
        {
            get { return (string)getMainTableEntry("Height").entryValue; }
            set { getMainTableEntry("Height").entryValue = value; }
        }

        public CLString toolBarTitle
        {
            get { return (CLString)getMainTableEntry("ToolBarTitle").entryValue; }
            set { getMainTableEntry("ToolBarTitle").entryValue = value; }
        }

        public CLString toolTip
        {
            get { return (CLString)getMainTableEntry("ToolTip").entryValue; }
            set { getMainTableEntry("ToolTip").entryValue = value; }
        }

        public CLString title
        {
            get { return (CLString)getMainTableEntry("Title").entryValue; }
            set { getMainTableEntry("Title").entryValue = value; }
        }

        public CPageTableLink startPage
        {
            get { return (CPageTableLink)getMainTableEntry("StartPage").entryValue; }
            set { getMainTableEntry("StartPage").entryValue = value; }
        }

        /// <summary>
        /// Linear search by type name in which the first match wins; an unknown name throws
        /// ArgumentException.
        /// </summary>
        private CMainTableEntry getMainTableEntry(string a_strTypeName)
        {
            foreach (var entry in mainTableEntries)
            {
                if (entry.typeName == a_strTypeName)
                {
                    return entry;
                }
            }
            throw new ArgumentException();
        }

        internal void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("Type");
            a_table.addColumn("Value");
            foreach (var entry in mainTableEntries)
            {
                // An empty command name gets no row, and the constructor reads a missing row back
                // as "".
                if ((entry.typeName == "CommandName") && ((string)entry.entryValue == ""))
                {
                    continue;   // don't save empty command name
                }
                var val = entry.entryValue;
                if (val is CLString)
                {
                    // Language strings are saved as their raw text rather than through ToString.
                    a_table.addRow(new[] { entry.typeName, ((CLString)val).rawValue });
                }
                else
                {
                    // Numbers are written as digits. The start page link writes the name of its
                    // linked page, or an empty string when no page is linked.
                    a_table.addRow(new[] { entry.typeName, val.ToString() });
                }
            }
        }
    }
}
