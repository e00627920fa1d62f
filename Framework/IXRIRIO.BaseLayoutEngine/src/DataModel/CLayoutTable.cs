using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A table of layout entries, one per row: the column "ID", a kind column and a value column
    /// (their names given by the derived table), the optional column "Condition" and one column
    /// per property type that an entry carries (named like the type; an empty cell is no
    /// property). Columns that name no property type are left to the derived table. The entries
    /// are of the class entryType. changedEvent tells of any change of the name or the entries.
    /// </summary>
    public abstract class CLayoutTable : INotifyPropertyChanged
    {
        public const string COLUMN_ID = "ID";
        public const string COLUMN_CONDITION = "Condition";

        private readonly string m_strTypeColumn;
        private readonly string m_strValueColumn;
        private string m_strName;

        protected CLayoutTable(string a_strTableName, string a_strTypeColumn, string a_strValueColumn, CBaseLayoutEngineDataModel a_dataModel)
        {
            m_strName = a_strTableName;
            m_strTypeColumn = a_strTypeColumn;
            m_strValueColumn = a_strValueColumn;
            dataModel = a_dataModel;
            layoutEntries = new ObservableCollection<CLayoutTableEntry>();
            layoutEntries.CollectionChanged += layoutEntries_CollectionChanged;
        }

        protected CLayoutTable(CTurboDataTable a_table, string a_strTypeColumn, string a_strValueColumn, CBaseLayoutEngineDataModel a_dataModel)
            : this(a_table.name, a_strTypeColumn, a_strValueColumn, a_dataModel)
        {
            for (int nRow = 0; nRow < a_table.rowCount; nRow++)
            {
                int nID = Int32.Parse(a_table.getItem(COLUMN_ID, nRow), CultureInfo.InvariantCulture);
                CLayoutTableEntry entry = (CLayoutTableEntry)Activator.CreateInstance(entryType, BindingFlags.DoNotWrapExceptions | BindingFlags.Public | BindingFlags.Instance, null,
                    new object[] { nID, a_table.getItem(m_strTypeColumn, nRow), a_table.getItem(m_strValueColumn, nRow), this }, null);
                if (a_table.containsColumn(COLUMN_CONDITION))
                {
                    entry.condition = a_table.getItem(COLUMN_CONDITION, nRow);
                }
                foreach (string strColumn in a_table.columns)
                {
                    string strValue = a_table.getItem(strColumn, nRow);
                    CPropertyType propertyType = isOwnColumn(strColumn) || strValue == "" ? null : entry.findPropertyType(strColumn);
                    if (propertyType != null)
                    {
                        entry.addProperty(propertyType, strValue);
                    }
                }
                layoutEntries.Add(entry);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler changedEvent;

        public string name
        {
            get { return m_strName; }
            set
            {
                if (m_strName != value)
                {
                    m_strName = value;
                    onPropertyChanged("name");
                }
            }
        }

        public CBaseLayoutEngineDataModel dataModel { get; private set; }

        public ObservableCollection<CLayoutTableEntry> layoutEntries { get; private set; }

        /// <summary>
        /// The class of the entries (derived from CLayoutTableEntry, with the constructor
        /// (int, string, string, CLayoutTable)).
        /// </summary>
        protected abstract Type entryType { get; }

        /// <summary>
        /// The kinds of entries the table may hold.
        /// </summary>
        public abstract IList<CLayoutEntryType> getPossibleLayoutEntryTypes();

        /// <summary>
        /// The first entry of the kind, or null.
        /// </summary>
        public CLayoutTableEntry getLayoutEntryByType(CLayoutEntryType a_layoutEntryType)
        {
            return layoutEntries.FirstOrDefault(e => e.layoutEntryType == a_layoutEntryType);
        }

        public bool containsLayoutEntry(CLayoutEntryType a_layoutEntryType)
        {
            return getLayoutEntryByType(a_layoutEntryType) != null;
        }

        /// <summary>
        /// Appends a row per entry to the table, adding the columns it lacks.
        /// </summary>
        public virtual void saveToTable(CTurboDataTable a_table)
        {
            foreach (string strColumn in new[] { COLUMN_ID, m_strTypeColumn, m_strValueColumn })
            {
                addMissingColumn(a_table, strColumn);
            }
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                a_table.addRow();
                int nRow = a_table.rowCount - 1;
                a_table.setItem(COLUMN_ID, nRow, entry.id.ToString(CultureInfo.InvariantCulture));
                a_table.setItem(m_strTypeColumn, nRow, entry.layoutEntryType.ToString());
                a_table.setItem(m_strValueColumn, nRow, entry.Value.getValueColumnText());
                if (entry.condition != "")
                {
                    addMissingColumn(a_table, COLUMN_CONDITION);
                    a_table.setItem(COLUMN_CONDITION, nRow, entry.condition);
                }
                foreach (CProperty property in entry.properties)
                {
                    addMissingColumn(a_table, property.propertyType.ToString());
                    a_table.setItem(property.propertyType.ToString(), nRow, property.Value);
                }
            }
        }

        private static void addMissingColumn(CTurboDataTable a_table, string a_strColumn)
        {
            if (!a_table.containsColumn(a_strColumn))
            {
                a_table.addColumn(a_strColumn);
            }
        }

        private bool isOwnColumn(string a_strColumn)
        {
            return a_strColumn == COLUMN_ID || a_strColumn == m_strTypeColumn || a_strColumn == m_strValueColumn || a_strColumn == COLUMN_CONDITION;
        }

        private void layoutEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CLayoutTableEntry entry in e.NewItems)
                {
                    entry.changedEvent += entry_changedEvent;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CLayoutTableEntry entry in e.OldItems)
                {
                    entry.changedEvent -= entry_changedEvent;
                }
            }
            changedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void entry_changedEvent(object sender, EventArgs e)
        {
            changedEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void onPropertyChanged(string a_strProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_strProperty));
            changedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
