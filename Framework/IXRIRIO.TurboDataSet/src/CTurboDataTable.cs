using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// A named table of string cells. Columns are named and kept in the order they were added;
    /// rows are addressed by their index. A cell that was never set holds an empty string.
    /// </summary>
    public class CTurboDataTable
    {
        private readonly List<string> m_columns = new List<string>();
        private readonly List<List<string>> m_rows = new List<List<string>>();

        public CTurboDataTable()
            : this(string.Empty)
        {
        }

        public CTurboDataTable(string a_strName)
        {
            name = a_strName ?? string.Empty;
        }

        /// <summary>
        /// Name of the table, unique within its data set.
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Column names in column order.
        /// </summary>
        public IEnumerable<string> columns
        {
            get { return m_columns.AsReadOnly(); }
        }

        public int columnCount
        {
            get { return m_columns.Count; }
        }

        public int rowCount
        {
            get { return m_rows.Count; }
        }

        public int getRowCount()
        {
            return m_rows.Count;
        }

        /// <summary>
        /// The rows of the table, each giving its cells by column name.
        /// </summary>
        public IEnumerable<CTurboDataTableRow> rows
        {
            get
            {
                for (int i = 0; i < m_rows.Count; i++)
                {
                    yield return new CTurboDataTableRow(this, i);
                }
            }
        }

        /// <summary>
        /// Appends a column. Rows already present get an empty cell in it. A name that is
        /// already a column throws.
        /// </summary>
        public void addColumn(string a_strColumnName)
        {
            if (a_strColumnName == null)
            {
                throw new ArgumentNullException(nameof(a_strColumnName));
            }
            if (containsColumn(a_strColumnName))
            {
                throw new ArgumentException("Column '" + a_strColumnName + "' already exists in table '" + name + "'.");
            }
            m_columns.Add(a_strColumnName);
            foreach (List<string> row in m_rows)
            {
                row.Add(string.Empty);
            }
        }

        public bool containsColumn(string a_strColumnName)
        {
            return indexOfColumn(a_strColumnName) >= 0;
        }

        public string getColumnName(int a_nColumn)
        {
            return m_columns[a_nColumn];
        }

        /// <summary>
        /// Appends a row of empty cells.
        /// </summary>
        public void addRow()
        {
            m_rows.Add(Enumerable.Repeat(string.Empty, m_columns.Count).ToList());
        }

        public string getItem(int a_nColumn, int a_nRow)
        {
            return m_rows[a_nRow][a_nColumn];
        }

        public string getItem(string a_strColumnName, int a_nRow)
        {
            return m_rows[a_nRow][requireColumn(a_strColumnName)];
        }

        public void setItem(int a_nColumn, int a_nRow, string a_strValue)
        {
            List<string> row = m_rows[a_nRow];
            if (a_nColumn < 0 || a_nColumn >= row.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(a_nColumn));
            }
            row[a_nColumn] = a_strValue ?? string.Empty;
        }

        public void setItem(string a_strColumnName, int a_nRow, string a_strValue)
        {
            setItem(requireColumn(a_strColumnName), a_nRow, a_strValue);
        }

        /// <summary>
        /// Index of the column; -1 when the table has none of that name.
        /// </summary>
        public int indexOfColumn(string a_strColumnName)
        {
            return m_columns.IndexOf(a_strColumnName);
        }

        /// <summary>
        /// Appends a row with these items in column order; items missing at the end stay empty.
        /// </summary>
        public void addRow(params string[] a_values)
        {
            if (a_values.Length > m_columns.Count)
            {
                throw new ArgumentException("The row has more items than the table '" + name + "' has columns.");
            }
            addRow((IList<string>)a_values.Select(v => v ?? string.Empty).ToList());
        }

        /// <summary>
        /// Index of the first row whose item in the column is the value; -1 when none.
        /// </summary>
        public int findRowIndex(string a_strColumn, string a_strValue)
        {
            int nColumn = requireColumn(a_strColumn);
            return m_rows.FindIndex(r => r[nColumn] == a_strValue);
        }

        /// <summary>
        /// Indexes of all rows whose item in the column is the value, in row order.
        /// </summary>
        public IList<int> findRowIndexes(string a_strColumn, string a_strValue)
        {
            int nColumn = requireColumn(a_strColumn);
            return Enumerable.Range(0, m_rows.Count).Where(i => m_rows[i][nColumn] == a_strValue).ToList();
        }

        /// <summary>
        /// Index of the first row whose item in the column (by index) is the value; -1 when none.
        /// </summary>
        public int findRowIndex(int a_nColumn, string a_strValue)
        {
            return m_rows.FindIndex(r => r[a_nColumn] == a_strValue);
        }

        /// <summary>
        /// Removes the row; the rows after it move up by one.
        /// </summary>
        public void deleteRow(int a_nRow)
        {
            m_rows.RemoveAt(a_nRow);
        }

        /// <summary>
        /// The items of a row in column order.
        /// </summary>
        public string[] getRow(int a_nRow)
        {
            return m_rows[a_nRow].ToArray();
        }

        /// <summary>
        /// Sorts the rows ascending by the column: as numbers (invariant culture) when every item of
        /// the column is one, else as ordinal text. Rows with equal items keep their order.
        /// </summary>
        public void sort(string a_strColumnName)
        {
            int nColumn = requireColumn(a_strColumnName);
            double dValue;
            bool bNumeric = m_rows.All(r => double.TryParse(r[nColumn], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue));
            List<List<string>> sorted = bNumeric
                ? m_rows.OrderBy(r => double.Parse(r[nColumn], NumberStyles.Float, CultureInfo.InvariantCulture)).ToList()
                : m_rows.OrderBy(r => r[nColumn], StringComparer.Ordinal).ToList();
            m_rows.Clear();
            m_rows.AddRange(sorted);
        }

        internal void addRow(IList<string> a_cells)
        {
            List<string> row = new List<string>(a_cells);
            while (row.Count < m_columns.Count)
            {
                row.Add(string.Empty);
            }
            m_rows.Add(row);
        }

        private int requireColumn(string a_strColumnName)
        {
            int nColumn = indexOfColumn(a_strColumnName);
            if (nColumn < 0)
            {
                throw new ArgumentException("Column '" + a_strColumnName + "' does not exist in table '" + name + "'.");
            }
            return nColumn;
        }
    }
}
