using System;
using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Writes graphs' values into a table of a data set (as a parameter file or an export holds
    /// them).
    /// </summary>
    public class CExporter
    {
        /// <summary>
        /// Fills the table: the x column(s) as the options say, then one y column for each graph;
        /// a_rows are the graphs' rows as CValueTableHelper.generateRows gives them.
        /// </summary>
        public void exportXMLOneTableOneXColumn(CTurboDataTable a_table, IList<IValueTableGraph> a_graphs, CExportOptions a_options, IList<CValueTableRowData> a_rows)
        {
            // When every graph has its own x column, the rows follow each graph's own points
            // rather than the shared a_rows.
            bool bSeparateX = a_options.XColumns == TExportXColumns.EACH_GRAPH_HAS_SEPERATE_XCOLUMN;
            if (!bSeparateX)
            {
                a_table.addColumn("X");
            }
            for (int nGraph = 0; nGraph < a_graphs.Count; nGraph++)
            {
                // With a single graph the columns are named "Y1", "Y2" and so on by position; with
                // several graphs each column takes its graph's name.
                string strName = a_options.hasMoreThanOneGraph ? a_graphs[nGraph].graphName : "Y" + (nGraph + 1);
                if (bSeparateX)
                {
                    a_table.addColumn("X " + strName);
                }
                a_table.addColumn(strName);
            }
            int nRowCount = a_rows.Count;
            if (bSeparateX)
            {
                // In separate-x mode the row count is the longest graph's point count. For
                // example, graphs with 5 and 3 points give 5 rows, and rows 4 and 5 of the second
                // graph get "" in both its x and y cells.
                nRowCount = 0;
                foreach (IValueTableGraph graph in a_graphs)
                {
                    nRowCount = Math.Max(nRowCount, graph.pointCount);
                }
            }
            for (int nRow = 0; nRow < nRowCount; nRow++)
            {
                List<string> values = new List<string>();
                if (!bSeparateX)
                {
                    // SEQUENCE numbers the rows from 1. Otherwise the shared x is written with the
                    // first graph's x format, and an empty format means round-trip formatting.
                    values.Add(a_options.XColumns == TExportXColumns.SEQUENCE ? (nRow + 1).ToString(CultureInfo.InvariantCulture) : formatX(a_rows[nRow].x, a_graphs.Count > 0 ? a_graphs[0].fixedXFormatString : "", a_options));
                }
                for (int nGraph = 0; nGraph < a_graphs.Count; nGraph++)
                {
                    IValueTablePoint point;
                    if (bSeparateX)
                    {
                        point = nRow < a_graphs[nGraph].pointCount ? a_graphs[nGraph].getPoint(nRow) : null;
                        values.Add(point == null ? "" : formatX(point.x, a_graphs[nGraph].fixedXFormatString, a_options));
                    }
                    else
                    {
                        // Each a_rows[nRow].points must hold one entry per graph, in the order of
                        // a_graphs. A null entry gives an empty cell.
                        point = a_rows[nRow].points[nGraph];
                    }
                    values.Add(formatY(a_graphs[nGraph], point, a_options));
                }
                a_table.addRow(values.ToArray());
            }
        }

        private static string formatX(double a_fX, string a_strFormat, CExportOptions a_options)
        {
            if (a_options.hasTimeXAxe)
            {
                // The x value is read as an OLE Automation date (days, with the fraction as the
                // time of day). Milliseconds are kept, and the format does not depend on the
                // culture.
                return DateTime.FromOADate(a_fX).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            return format(a_fX, a_strFormat, a_options);
        }

        private static string formatY(IValueTableGraph a_graph, IValueTablePoint a_point, CExportOptions a_options)
        {
            if (a_point == null)
            {
                return "";
            }
            if (a_point.isVisible)
            {
                return format(a_point.y, a_graph.fixedYFormatString, a_options);
            }
            // An invisible point gives an empty cell unless the options ask for invisible points
            // and do not choose SKIP.
            if (!a_options.hasInvisiblePoints || a_options.invisiblePoints == TExportInvisiblePoints.SKIP)
            {
                return "";
            }
            CExportGraph exportGraph = a_graph as CExportGraph;
            // The axis minimum is written only for a CExportGraph whose y axis core is set. Any
            // other case falls back to the point's own y.
            if (a_options.invisiblePoints == TExportInvisiblePoints.REPLACE_IN_Y_IN_TABLE_RANGEVALUE_MIN && exportGraph != null && exportGraph.axeBound.yAxeCore != null)
            {
                return format(exportGraph.axeBound.yAxeCore.absoluteMin, a_graph.fixedYFormatString, a_options);
            }
            return format(a_point.y, a_graph.fixedYFormatString, a_options);
        }

        private static string format(double a_fValue, string a_strFormat, CExportOptions a_options)
        {
            // Without a format, "r" writes a value that reads back to the same double. The
            // invariant culture always writes '.', which COMMA then swaps for ','.
            string strValue = String.IsNullOrEmpty(a_strFormat) ? a_fValue.ToString("r", CultureInfo.InvariantCulture) : a_fValue.ToString(a_strFormat, CultureInfo.InvariantCulture);
            return a_options.decimalSeparator == TExportDecimalSeparator.COMMA ? strValue.Replace('.', ',') : strValue;
        }
    }
}
