using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.IGfAllBase
{
    public static class CValueTableHelper
    {
        /// <summary>
        /// The rows of the graphs' values ordered by x: one row for each x value that a graph has,
        /// holding the point of each graph at that x. a_bHasDifferentX is true when the graphs do
        /// not all have the same x values.
        /// </summary>
        public static IList<CValueTableRowData> generateRows(IEnumerable<IValueTableGraph> a_graphs, out bool a_bHasDifferentX)
        {
            IList<IValueTableGraph> graphs = a_graphs.ToList();
            SortedDictionary<double, CValueTableRowData> rows = new SortedDictionary<double, CValueTableRowData>();
            HashSet<double> firstX = null;
            a_bHasDifferentX = false;
            for (int nGraph = 0; nGraph < graphs.Count; nGraph++)
            {
                HashSet<double> graphX = new HashSet<double>();
                for (int i = 0; i < graphs[nGraph].pointCount; i++)
                {
                    IValueTablePoint point = graphs[nGraph].getPoint(i);
                    CValueTableRowData row;
                    if (!rows.TryGetValue(point.x, out row))
                    {
                        row = new CValueTableRowData(point.x, graphs.Count);
                        rows.Add(point.x, row);
                    }
                    row.points[nGraph] = point;
                    graphX.Add(point.x);
                }
                if (firstX == null)
                {
                    firstX = graphX;
                }
                else if (!firstX.SetEquals(graphX))
                {
                    a_bHasDifferentX = true;
                }
            }
            return rows.Values.ToList();
        }
    }
}
