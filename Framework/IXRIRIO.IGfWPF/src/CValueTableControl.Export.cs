using IXRIRIO.IGfAllBase;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.IGfWPF
{
    public partial class CValueTableControl
    {
        /// <summary>
        /// Writes the graphs the table shows into the table of a data set, as the options say.
        /// </summary>
        public void exportToDatasetTable(CTurboDataTable a_table, CExportOptions a_options)
        {
            bool bHasDifferentX;
            new CExporter().exportXMLOneTableOneXColumn(a_table, m_graphs, a_options, CValueTableHelper.generateRows(m_graphs, out bHasDifferentX));
        }
    }
}
