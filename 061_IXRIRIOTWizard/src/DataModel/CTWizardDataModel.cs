using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// The tables of a wizard file: "_MAIN" (columns Type and Value: the wizard's settings),
    /// "_LINKS" (ID and Link: the aliases of links), "_LANGUAGE" (the texts) and the layout
    /// tables: pages (Type and Value, with a row "Class" naming the page's class: CUserPage,
    /// CDirPage, COnlinePage or CResetLayoutPage), choices (ID, ElementType, ElementValue and
    /// Default) and panels (ID, ElementType, ElementValue). The wizard's own texts (the language
    /// file TWizardLanguages.xml beside the add-on) are added to those of the file. family names
    /// the module family, under which the choices keep their values.
    /// </summary>
    public class CTWizardDataModel : CBaseLayoutEngineDataModel
    {
        public const string LANGUAGE_FILE_NAME = "TWizardLanguages.xml";
        private const string CLASS_ROW = "Class";

        public CMainTable mainTable { get; private set; }

        public CLinksTable linksTable { get; private set; }

        public string family { get; private set; }

        public void loadFromDataset(CTurboDataSet a_dataset, string a_strFamily)
        {
            family = a_strFamily;
            mainTable = null;
            linksTable = null;
            loadFromDataset(a_dataset);
            if (mainTable == null)
            {
                throw new InvalidDataException("Missing _MAIN Table!");
            }
            if (linksTable == null)
            {
                throw new InvalidDataException("Missing _LINKS Table!");
            }
            rm.loadFromXMLFile(Path.Combine(Path.GetDirectoryName(typeof(CTWizardDataModel).Assembly.Location) ?? "", LANGUAGE_FILE_NAME));
        }

        protected override bool loadTable(CTurboDataTable a_table)
        {
            if (a_table.name == "_MAIN")
            {
                mainTable = new CMainTable(a_table, rm, this);
                mainTable.mainTableChangedEvent += (s, e) => onModelChanged();
                return true;
            }
            if (a_table.name == "_LINKS")
            {
                linksTable = new CLinksTable(a_table);
                linksTable.links.CollectionChanged += (s, e) => onModelChanged();
                return true;
            }
            if (a_table.containsColumn("Type") && a_table.containsColumn("Value") && a_table.findRowIndex("Type", CLASS_ROW) >= 0)
            {
                layoutTables.Add(createPageTable(a_table));
                return true;
            }
            if (a_table.containsColumn(CLayoutTable.COLUMN_ID) && a_table.containsColumn(CPanelTable.COLUMN_TYPE) && a_table.containsColumn(CPanelTable.COLUMN_VALUE))
            {
                layoutTables.Add(a_table.containsColumn("Default") ? (CLayoutTable)new CChoiceTable(a_table, this) : new CPanelTable(a_table, this));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The page of the class that the row "Class" names (its table class is named like it
        /// with "Table"), made from the other rows.
        /// </summary>
        private CPageTable createPageTable(CTurboDataTable a_table)
        {
            int nClassRow = a_table.findRowIndex("Type", CLASS_ROW);
            string strClass = a_table.getItem("Value", nClassRow);
            Type tableType = typeof(CPageTable).Assembly.GetType(typeof(CPageTable).Namespace + "." + strClass + "Table");
            if (tableType == null || !typeof(CPageTable).IsAssignableFrom(tableType))
            {
                throw new InvalidDataException("Unknown page class '" + strClass + "' of page " + a_table.name + ".");
            }
            CTurboDataTable entries = new CTurboDataTable(a_table.name);
            foreach (string strColumn in a_table.columns)
            {
                entries.addColumn(strColumn);
            }
            for (int nRow = 0; nRow < a_table.rowCount; nRow++)
            {
                if (nRow != nClassRow)
                {
                    entries.addRow(a_table.getRow(nRow));
                }
            }
            return (CPageTable)Activator.CreateInstance(tableType, BindingFlags.DoNotWrapExceptions | BindingFlags.Public | BindingFlags.Instance, null, new object[] { entries, this }, null);
        }

        /// <summary>
        /// Writes the wizard file's tables into the data set.
        /// </summary>
        public void saveToDataset(CTurboDataSet a_dataset)
        {
            CTurboDataTable main = new CTurboDataTable("_MAIN");
            mainTable.saveToTable(main);
            a_dataset.addTable(main);

            CTurboDataTable links = new CTurboDataTable("_LINKS");
            links.addColumn("ID");
            links.addColumn("Link");
            foreach (CLinksTableEntry entry in linksTable.links)
            {
                links.addRow(new[] { entry.id, entry.link.rawLink });
            }
            a_dataset.addTable(links);

            if (languageTable != null)
            {
                a_dataset.addTable(languageTable);
            }
            foreach (CLayoutTable layoutTable in layoutTables)
            {
                CTurboDataTable table = new CTurboDataTable(layoutTable.name);
                layoutTable.saveToTable(table);
                a_dataset.addTable(table);
            }
        }

        public CPageTable getPageFromName(string a_strName)
        {
            return layoutTables.OfType<CPageTable>().FirstOrDefault(t => t.name == a_strName);
        }

        public CChoiceTable getChoiceFromName(string a_strName)
        {
            return layoutTables.OfType<CChoiceTable>().FirstOrDefault(t => t.name == a_strName);
        }

        public CPanelTable getPanelFromName(string a_strName)
        {
            return layoutTables.OfType<CPanelTable>().FirstOrDefault(t => t.name == a_strName);
        }

        public CLayoutTable getLayoutTableFromName(string a_strName)
        {
            return layoutTables.FirstOrDefault(t => t.name == a_strName);
        }
    }
}
