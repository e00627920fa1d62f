using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The layout tables of a layout file and the texts of its language table "_LANGUAGE" (columns
    /// "ID" and one per language). The language table is read first, so that the entries' texts
    /// find it; every other table is handed to loadTable, where the derived model takes the tables
    /// it knows (and adds its layout tables to layoutTables). modelChangedEvent tells of any change
    /// of the layout tables or their entries.
    /// </summary>
    public abstract class CBaseLayoutEngineDataModel
    {
        public const string LANGUAGE_TABLE = "_LANGUAGE";

        protected CBaseLayoutEngineDataModel()
        {
            layoutTables = new ObservableCollection<CLayoutTable>();
            layoutTables.CollectionChanged += layoutTables_CollectionChanged;
            rm = new CBaseLanguageResourceManager();
        }

        public ObservableCollection<CLayoutTable> layoutTables { get; private set; }

        public CBaseLanguageResourceManager rm { get; private set; }

        /// <summary>
        /// The language table as read (null when the file has none).
        /// </summary>
        public CTurboDataTable languageTable { get; private set; }

        public event EventHandler modelChangedEvent;

        public virtual void loadFromDataset(CTurboDataSet a_dataset)
        {
            layoutTables.Clear();
            languageTable = a_dataset.getTable(LANGUAGE_TABLE);
            rm = languageTable == null ? new CBaseLanguageResourceManager() : new CBaseLanguageResourceManager(languageTable);
            foreach (CTurboDataTable table in a_dataset.tables.Where(t => t != languageTable))
            {
                loadTable(table);
            }
        }

        /// <summary>
        /// Takes a table of the file; false when the model does not know it.
        /// </summary>
        protected abstract bool loadTable(CTurboDataTable a_table);

        protected void onModelChanged()
        {
            modelChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void layoutTables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CLayoutTable table in e.NewItems)
                {
                    table.changedEvent += table_changedEvent;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CLayoutTable table in e.OldItems)
                {
                    table.changedEvent -= table_changedEvent;
                }
            }
            onModelChanged();
        }

        private void table_changedEvent(object sender, EventArgs e)
        {
            onModelChanged();
        }
    }
}
