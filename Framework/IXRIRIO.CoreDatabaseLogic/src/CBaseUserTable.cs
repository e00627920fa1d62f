using System;
using System.Collections.Generic;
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
        /// The translated names of all rows; a row outside the range is null. The range names a
        /// column of the table (the rows where it is true are in range) or is a list of values
        /// (items separated by ";", each a value or "a..b") that the value column must lie in. An
        /// empty range, or one that is neither, offers every row.
        /// </summary>
        public string[] getCurrentNameColumn(int a_nParameterId, string a_strValueColumn, string a_strNameColumn, string a_strRange)
        {
            bool bColumn = !string.IsNullOrEmpty(a_strRange) && m_table.containsColumn(a_strRange);
            List<Tuple<double, double>> valueRanges = bColumn || string.IsNullOrEmpty(a_strRange) ? null : parseValueRanges(a_strRange);
            string[] astrNames = new string[m_table.rowCount];
            for (int i = 0; i < astrNames.Length; i++)
            {
                bool bInRange = bColumn
                    ? CBaseDatabase.parseBool(m_table.getItem(a_strRange, i), false)
                    : valueRanges == null || isInValueRanges(valueRanges, m_table.getItem(a_strValueColumn, i));
                if (bInRange)
                {
                    astrNames[i] = m_database.translate(m_table.getItem(a_strNameColumn, i));
                }
            }
            return astrNames;
        }

        /// <summary>
        /// The ranges of a value list "0;2..4"; null when an item is no number.
        /// </summary>
        private static List<Tuple<double, double>> parseValueRanges(string a_strRange)
        {
            List<Tuple<double, double>> ranges = new List<Tuple<double, double>>();
            foreach (string strItem in a_strRange.Split(';'))
            {
                string[] astrBounds = strItem.Split(new[] { ".." }, StringSplitOptions.None);
                if (astrBounds.Length > 2
                    || !double.TryParse(astrBounds[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double dFrom)
                    || !double.TryParse(astrBounds[astrBounds.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out double dTo))
                {
                    return null;
                }
                ranges.Add(Tuple.Create(dFrom, dTo));
            }
            return ranges;
        }

        private static bool isInValueRanges(List<Tuple<double, double>> a_ranges, string a_strValue)
        {
            return double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue)
                && a_ranges.Any(r => dValue >= r.Item1 && dValue <= r.Item2);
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
