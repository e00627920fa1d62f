using IXRIRIO.TurboDataSet;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// Builds the tables of the module databases and files that the tests write.
    /// </summary>
    internal static class CTestTables
    {
        internal static CTurboDataTable table(string a_strName, string[] a_astrColumns, params string[][] a_rows)
        {
            CTurboDataTable table = new CTurboDataTable(a_strName);
            foreach (string strColumn in a_astrColumns)
            {
                table.addColumn(strColumn);
            }
            foreach (string[] row in a_rows)
            {
                table.addRow();
                for (int i = 0; i < row.Length; i++)
                {
                    table.setItem(i, table.rowCount - 1, row[i]);
                }
            }
            return table;
        }
    }
}
