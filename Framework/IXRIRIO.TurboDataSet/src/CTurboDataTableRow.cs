namespace IXRIRIO.TurboDataSet
{
    /// <summary>
    /// One row of a <see cref="CTurboDataTable"/>, giving its cells by column name.
    /// </summary>
    public class CTurboDataTableRow
    {
        private readonly CTurboDataTable m_table;
        private readonly int m_nRow;

        internal CTurboDataTableRow(CTurboDataTable a_table, int a_nRow)
        {
            m_table = a_table;
            m_nRow = a_nRow;
        }

        /// <summary>
        /// The cell of this row in the named column. An unknown column throws.
        /// </summary>
        public string this[string a_strColumnName]
        {
            get { return m_table.getItem(a_strColumnName, m_nRow); }
        }
    }
}
