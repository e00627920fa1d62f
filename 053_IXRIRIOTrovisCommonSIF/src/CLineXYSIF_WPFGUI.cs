/*
 * Builds a WPF line/XY chart from the line data core: one X axis, one Y axis per Y axis core, a
 * legend item type, and one point-line graph per graph info, each added to the foreground panel.
 * createGraphs reads m_legentItemType, which createLegend sets, so the legend must be set up
 * before the graphs for them to get the chosen legend item type. The created graphs are also
 * handed out through valueTableGraphs.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.TrovisCommonSIF
{
    public class CLineXYSIF_WPFGUI : CIGfWPF_SIFBase, ILineXYSIF_GUI
    {
        #region Fields
        private IGfWPF.CPointLineGraph[] m_graphs = null;
        #endregion

        #region Properties
        /// <summary>
        /// Casts the base data core on each access; if the data core does not implement
        /// ILineXYSIF_DataCore, the cast throws InvalidCastException.
        /// </summary>
        private ILineXYSIF_DataCore lineDataCore { get => (ILineXYSIF_DataCore)IGfDataCore; }

        #endregion

        #region CIGfWPFSifBaseOverrides
        protected override void createXaxe()
        {
            IGfWPF.CXAxe xAxe = new IGfWPF.CXAxe { axeCore = CAxeCore.createFromIAxeCore(lineDataCore.xAxePureCore) };
            m_ctrlIGfWPFControl.XAxes.Add(xAxe);
        }

        protected override void createYaxes()
        {
            int nYaxesCount = lineDataCore.yAxesPureCores.Length;
            // The Y-lock toggle is shown only when there are at least two Y axes, and the X-lock
            // toggle is always hidden.
            m_ctrlIGfWPFControl.toolbar.isYLockVisible = nYaxesCount > 1;
            m_ctrlIGfWPFControl.toolbar.isXLockVisible = false;
            var yAxes = new IGfWPF.CYAxe[nYaxesCount];

            for (int i = 0; i < nYaxesCount; ++i)
            {
                yAxes[i] = new IGfWPF.CYAxe(CAxeCore.createFromIAxeCore(lineDataCore.yAxesPureCores[i]));
                // Only the second axis (index 1) moves to the right side; a third or later axis
                // keeps its default placement.
                if (i == 1)
                    yAxes[i].yAxePlacement = TYAxePlacement.Right;

                m_ctrlIGfWPFControl.YAxes.Add(yAxes[i]);
            }
        }

        protected override void createLegend()
        {
            // With the legend hidden, only the base behaviour runs and m_legentItemType is left as
            // it was.
            if (!IGfDataCore.isLegendVisible)
            {
                base.createLegend();
                return;
            }

            // Uses the simple legend item by default and the full legend item only when graph
            // properties may be edited.
            m_legentItemType = typeof(IGfWPF.CPointLineGraphSimpleLegendItem);
            if (lineDataCore.isEditGraphPropertiesPossible)
                m_legentItemType = typeof(IGfWPF.CPointLineGraphLegendItem);
        }

        /// <summary>
        /// Stays null until createGraphs has run.
        /// </summary>
        protected override IList<IGfAllBase.IValueTableGraph> valueTableGraphs { get => m_graphs; }

        protected override void createGraphs()
        {
            // One graph per graph info, in the same order, so graph i shows graphInfos[i]; an
            // empty graphInfos gives an empty array and no graphs.
            m_graphs = new IGfWPF.CPointLineGraph[lineDataCore.graphInfos.Length];
            for (int i = 0; i < m_graphs.Length; ++i)
            {
                m_graphs[i] = new IGfWPF.CPointLineGraph()
                {
                    pointLineGraphMetaData = lineDataCore.graphInfos[i].pointLineGraphMetaData,
                    lineGraphMetaData = lineDataCore.graphInfos[i].lineGraphMetaData,
                    graphMetaData = lineDataCore.graphInfos[i].graphMetaData,
                    axeBound = lineDataCore.graphInfos[i].axeBound,
                    dataCore = lineDataCore.graphInfos[i].dataCore,
                    legendItemType = m_legentItemType
                };
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(m_graphs[i]);
            }
        }
        #endregion

        #region ILineXYSIF_Gui
        public void zoomXAxeToContent()
        {
            m_ctrlIGfWPFControl.zoomAllAxesToContent(true,true, false);
        }
        #endregion
    }
}
