using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A table of the module database that combo parameters link to, e.g. columns Value, Name,
    /// Icon. Further columns are ranges: a range string names such a column, and only the rows
    /// whose item there is set ("1") are offered.
    /// </summary>
    public class CBaseUserTable : IBaseUserTable
    {
        private readonly CBaseDatabase m_database;
        private readonly CTurboDataTable m_table;

        public CBaseUserTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            m_table = a_table;
        }

        /// <summary>
        /// The translated names of all rows; a row outside the range is null. An empty range, or a
        /// range that names no column, offers every row.
        /// </summary>
        public string[] getCurrentNameColumn(int a_nParameterId, string a_strValueColumn, string a_strNameColumn, string a_strRange)
        {
            bool bFilter = !string.IsNullOrEmpty(a_strRange) && m_table.containsColumn(a_strRange);
            string[] astrNames = new string[m_table.rowCount];
            for (int i = 0; i < astrNames.Length; i++)
            {
                if (!bFilter || CBaseDatabase.parseBool(m_table.getItem(a_strRange, i), false))
                {
                    astrNames[i] = m_database.translate(m_table.getItem(a_strNameColumn, i));
                }
            }
            return astrNames;
        }

        /// <summary>
        /// The icon index of every row (column "Icon"); -1 where a row has none.
        /// </summary>
        public int[] getAllIcons(int a_nParameterId)
        {
            return Enumerable.Range(0, m_table.rowCount)
                .Select(i => m_table.containsColumn("Icon") ? CBaseDatabase.parseInt(m_table.getItem("Icon", i), -1) : -1)
                .ToArray();
        }

        public double getValueForIndex(int a_nParameterId, string a_strValueColumn, int a_nIndex)
        {
            return double.Parse(m_table.getItem(a_strValueColumn, a_nIndex), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The row whose value column holds that value, or -1.
        /// </summary>
        public int getIndexForValue(string a_strValueColumn, double a_dValue)
        {
            for (int i = 0; i < m_table.rowCount; i++)
            {
                if (double.TryParse(m_table.getItem(a_strValueColumn, i), NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue) && dValue == a_dValue)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
