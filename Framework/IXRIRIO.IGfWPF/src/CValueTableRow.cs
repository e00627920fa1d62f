using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Row i of a value table: column 0 the x value of point i, column k the y value of point i of
    /// graph k ("---" for an invisible point, "" where the graph has fewer points). The texts are
    /// made when the table shows the row.
    /// </summary>
    public class CValueTableRow
    {
        private const string INVISIBLE_VALUE = "---";

        private readonly IList<IValueTableGraph> m_graphs;
        private readonly int m_nIndex;

        public CValueTableRow(IList<IValueTableGraph> a_graphs, int a_nIndex)
        {
            m_graphs = a_graphs;
            m_nIndex = a_nIndex;
        }

        public string this[int a_nColumn]
        {
            get
            {
                if (a_nColumn == 0)
                {
                    foreach (IValueTableGraph graph in m_graphs)
                    {
                        if (m_nIndex < graph.pointCount)
                        {
                            return graph.getPoint(m_nIndex).x.ToString(graph.fixedXFormatString, CultureInfo.CurrentCulture);
                        }
                    }
                    return "";
                }
                IValueTableGraph columnGraph = m_graphs[a_nColumn - 1];
                if (m_nIndex >= columnGraph.pointCount)
                {
                    return "";
                }
                IValueTablePoint point = columnGraph.getPoint(m_nIndex);
                return point.isVisible ? point.y.ToString(columnGraph.fixedYFormatString, CultureInfo.CurrentCulture) : INVISIBLE_VALUE;
            }
        }
    }
}
