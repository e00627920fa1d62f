/*
 * Exposes the parent SIF's raw values as a value-table graph. Point i takes x from the bar graph's
 * value i and y from rawValues[i].
 */
using IXRIRIO.IGfAllBase;
using System;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CRawValuesGraph : IGfWPF.CGraph, IValueTableGraph
    {
        private CSumHistogrammReplaceSIF m_SumRepleaceSif = null;
        public CRawValuesGraph(CSumHistogrammReplaceSIF a_SumReplaceSif)
        {
            m_SumRepleaceSif = a_SumReplaceSif;
        }

        /// <summary>
        /// The bar graph defines the point count, so rawValues must hold at least this many
        /// entries.
        /// </summary>
        public int pointCount => m_SumRepleaceSif.graphInfo.barGraph.values.Count;

        #region IAxeBound
        /// <summary>
        /// The axes can be read through IAxeBound, but setting either one throws
        /// NotSupportedException.
        /// </summary>
        IAxeCore IAxeBound.xAxeCore { get => base.xAxeCore; set => throw new NotSupportedException(); }
        IAxeCore IAxeBound.yAxeCore { get => base.yAxeCore; set => throw new NotSupportedException(); }
        #endregion

        #region IValueTablePoint
        public IValueTablePoint getPoint(int a_nIndex)
        {
            return new TBarGraphValue() { x = m_SumRepleaceSif.graphInfo.barGraph.values[a_nIndex].x, y = m_SumRepleaceSif.rawValues[a_nIndex] };
        }
        #endregion

    }
}
