using System.Collections.Generic;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// One row of a value table: an x value and the point of each graph at it (null where a graph
    /// has none).
    /// </summary>
    public class CValueTableRowData
    {
        public CValueTableRowData(double a_fX, int a_nGraphCount)
        {
            x = a_fX;
            points = new IValueTablePoint[a_nGraphCount];
        }

        public double x { get; private set; }

        public IList<IValueTablePoint> points { get; private set; }
    }
}
