/*
 * Data model of an info window file. The base class hands each table of the dataset to loadTable,
 * which recognises tables by name and required columns. _MAIN becomes the window settings, _WINDOW
 * the top-level layout and _LINKS the link definitions. Any other table with ID, ElementType and
 * ElementValue columns becomes a panel layout table. loadFromDataset throws when _MAIN, _LINKS or
 * the window table is missing after loading.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.TurboDataSet;
using System;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowDataModel : CBaseLayoutEngineDataModel
    {
        internal CInfoWindowMainTable mainTable { get; private set; }
        public CInfoWindowWindowTable windowTable { get; private set; }
        public CLinksTable linksTable { get; private set; }

        /// <summary>
        /// Checks run in this order and the first match wins. false is returned for a table that
        /// matches none of them.
        /// </summary>
        protected override bool loadTable(CTurboDataTable a_table)
        {
            if (isMainTable(a_table))
            {
                mainTable = new CInfoWindowMainTable(a_table);
                return true;
            }

            if (isWindowTable(a_table))
            {
                windowTable = new CInfoWindowWindowTable(a_table, this);
                // The window table is added to layoutTables like the panels. It is also kept in
                // windowTable, which CInfoWindow passes to the manager control.
                layoutTables.Add(windowTable);
                return true;
            }
            if (isPanelTable(a_table))
            {
                CPanelTable panelTable = new CInfoWindowPanelTable(a_table, this);
                layoutTables.Add(panelTable);
                return true;
            }
            if (isLinksTable(a_table))
            {
                linksTable = new CLinksTable(a_table);
                return true;
            }
            return false;
        }

        public override void loadFromDataset(CTurboDataSet a_dataset)
        {
            // These are reset before loading so that a table from an earlier load cannot satisfy
            // the checks below.
            mainTable = null;
            linksTable = null;

            base.loadFromDataset(a_dataset);

            if (mainTable == null)
                throw new Exception("Missing _MAIN Table!");
            if (linksTable == null)
                throw new Exception("Missing _LINKS Table!");
            if (windowTable == null)
                throw new Exception("Missing _WINDOW Table!");
        }

        /// <summary>
        /// The name must match exactly and case-sensitively, and the table needs both ID and Value
        /// columns. For example, a table named "_main" is not recognised.
        /// </summary>
        private bool isMainTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ID"))
                return false;
            if (!a_table.containsColumn("Value"))
                return false;
            if (a_table.name != "_MAIN")
                return false;
            return true;
        }

        private bool isLinksTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ID"))
                return false;
            if (!a_table.containsColumn("Link"))
                return false;
            if (a_table.name != "_LINKS")
                return false;
            return true;
        }

        private bool isWindowTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ID"))
                return false;
            if (!a_table.containsColumn("Type"))
                return false;
            if (!a_table.containsColumn("Value"))
                return false;
            if (a_table.name != "_WINDOW")
                return false;
            return true;
        }

        /// <summary>
        /// Panels are recognised by their columns alone, whatever the table name. This is why the
        /// named tables are tested first.
        /// </summary>
        private bool isPanelTable(CTurboDataTable a_table)
        {
            if (!a_table.containsColumn("ID"))
                return false;
            if (!a_table.containsColumn("ElementType"))
                return false;
            if (!a_table.containsColumn("ElementValue"))
                return false;
            return true;
        }
    }
}
