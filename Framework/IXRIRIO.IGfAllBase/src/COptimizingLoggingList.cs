using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Logged points that, while optimization is enabled, leave out the points a flat line does not
    /// need: a point appended after two visible points of the same value (within half the
    /// precision) moves the last point instead of adding one. The line drawn stays the same.
    /// Example: 1, 1, 1, 1 at x = 0..3 is kept as (0, 1) and (3, 1).
    /// </summary>
    public class COptimizingLoggingList : Collection<TGraphPoint>
    {
        public COptimizingLoggingList()
            : base(new List<TGraphPoint>())
        {
        }

        public double precision { get; set; }

        public bool isOptimizationEnabled { get; set; }

        public void RemoveRange(int a_nIndex, int a_nCount)
        {
            ((List<TGraphPoint>)Items).RemoveRange(a_nIndex, a_nCount);
        }

        protected override void InsertItem(int a_nIndex, TGraphPoint a_point)
        {
            if (isOptimizationEnabled && a_nIndex == Count && Count >= 2 && a_point.isVisible
                && isSameValue(this[Count - 1], a_point) && isSameValue(this[Count - 2], a_point))
            {
                SetItem(Count - 1, a_point);
                return;
            }
            base.InsertItem(a_nIndex, a_point);
        }

        private bool isSameValue(TGraphPoint a_point, TGraphPoint a_other)
        {
            return a_point.isVisible && Math.Abs(a_point.y - a_other.y) < precision / 2.0;
        }
    }
}
