using System;
using System.Globalization;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A selection parameter (Type COMBO): the raw value is a value of the linked user table
    /// (Table, ValueColumn, NameColumn), the processed value is the name of that row. The range
    /// hook names the range column of the table whose rows are offered, or lists the values
    /// offered ("0;2..4"). Toggle: the program
    /// steps through the values instead of showing a dialog.
    /// </summary>
    public class CComboParameter : CBaseParameter, IBaseComboParameter
    {
        private string m_strTableName = "";
        private string m_strValueColumn = "Value";
        private string m_strNameColumn = "Name";

        public CComboParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        protected internal override void load(CTurboDataTable a_table, int a_nRow)
        {
            base.load(a_table, a_nRow);
            m_strTableName = CBaseDatabase.getItem(a_table, "Table", a_nRow);
            string strValueColumn = CBaseDatabase.getItem(a_table, "ValueColumn", a_nRow);
            string strNameColumn = CBaseDatabase.getItem(a_table, "NameColumn", a_nRow);
            m_strValueColumn = strValueColumn.Length > 0 ? strValueColumn : "Value";
            m_strNameColumn = strNameColumn.Length > 0 ? strNameColumn : "Name";
            isToggle = CBaseDatabase.parseBool(CBaseDatabase.getItem(a_table, "Toggle", a_nRow), false);
        }

        public bool isToggle { get; private set; }

        public IBaseUserTable getLinkedTable()
        {
            return database.getUserTable(m_strTableName);
        }

        public string getValueColumn()
        {
            return m_strValueColumn;
        }

        public string getNameColumn()
        {
            return m_strNameColumn;
        }

        protected override string formatProcessed(string a_strRaw)
        {
            CBaseUserTable table = database.getUserTable(m_strTableName);
            if (table == null || !double.TryParse(a_strRaw, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue))
            {
                return a_strRaw;
            }
            int nIndex = table.getIndexForValue(m_strValueColumn, dValue);
            if (nIndex < 0)
            {
                return a_strRaw;
            }
            return table.getCurrentNameColumn(id, m_strValueColumn, m_strNameColumn, "")[nIndex];
        }

        /// <summary>
        /// The value of the row with that name among the rows in range; null if none has it.
        /// </summary>
        protected override string parseProcessed(string a_strProcessed)
        {
            CBaseUserTable table = database.getUserTable(m_strTableName);
            if (table == null)
            {
                return null;
            }
            int nIndex = Array.IndexOf(table.getCurrentNameColumn(id, m_strValueColumn, m_strNameColumn, rangeString), a_strProcessed);
            if (nIndex < 0)
            {
                return null;
            }
            return table.getValueForIndex(id, m_strValueColumn, nIndex).ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
