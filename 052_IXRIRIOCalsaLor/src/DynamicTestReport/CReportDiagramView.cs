/*
 * Builds and refreshes a WPF chart that compares the diagram curves of several active reports on
 * one shared X axis and a set of Y axes. createDiagram must run first: it sets up the axes and
 * grid from the settings in CReportSif, then creates one hidden or visible point-line graph per
 * assigned parameter for each active report slot. updateDiagramView then refills those graphs: it
 * widens the X range to the longest sampling duration, and updateGraph matches each slot's graphs,
 * in creation order, to the courses of the chosen report. getDiagramParameter and getYAxeIndex map
 * parameter IDs and graphs back to Y axis positions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.SSGUIF;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.StandardTrovisCommonTools3;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public class CReportDiagramView
    {

        private const double GRAPH_MIN_ABSOLUTE_RANGE = 1.0;
        private CReportSif m_dataCore;

        /// <summary>
        /// Null until createDiagram has run.
        /// </summary>
        internal IGfWPF.CIGfWPF DiagramViewCtrl
        {
            get
            {
                return m_ctrlIGfWPF;
            }
        }

        private CIGfWPF m_ctrlIGfWPF = null;
        private List<CPointLineGraph>[] m_listOfGraphs = null;

        public CReportDiagramView()
        {
        }

        internal UIElement createDiagram(CReportSif a_dataCore)
        {

            m_dataCore = a_dataCore;

            // General class initialization
            m_ctrlIGfWPF = new CIGfWPF();
            // The marker panel must be in place before graphs are added to
            // foregroundMainGraphPanel further down.
            m_ctrlIGfWPF.foregroundMainGraphPanel = new CXMarkMainGraphPanel();
            // we initialize the CIGfWPF control with the current language
            m_ctrlIGfWPF.language = CStaticLanguage.rm.currentLanguage;

            // overall aspects
            m_ctrlIGfWPF.MinWidth = 300;
            m_ctrlIGfWPF.HorizontalAlignment = HorizontalAlignment.Stretch;
            m_ctrlIGfWPF.VerticalAlignment = VerticalAlignment.Stretch;
            m_ctrlIGfWPF.toolbar.Visibility = Visibility.Visible;
            m_ctrlIGfWPF.toolbar.isXLockVisible = false;

            // The legend starts at zero width and only gets Auto width when ShowLegend is set.
            m_ctrlIGfWPF.legendAreaWidth = new GridLength(0);
            m_ctrlIGfWPF.isLegendAreaResizeable = true;
            m_ctrlIGfWPF.isLegendAreaVisible = true;

            // Mode definitions for data presentation
            TGraphViewFlags flags = m_dataCore.DiagramViewGraphViewFlags;

            // isotrope x and y (default?)
            if ((TGraphViewFlags.squareSize & flags) == TGraphViewFlags.squareSize)
            {
                // A square plot also turns on Isotrope in the local flags, so isIsotrope below
                // becomes true even when only squareSize was requested.
                m_ctrlIGfWPF.graphAspectRatio = 1;
                flags |= TGraphViewFlags.Isotrope;
            }
            
            // legend area
            if ((TGraphViewFlags.ShowLegend & flags) == TGraphViewFlags.ShowLegend)
            {
                m_ctrlIGfWPF.legendAreaWidth = GridLength.Auto;
            }
            
            // isotropic horizontal and vertical axis (default?)
            m_ctrlIGfWPF.isIsotrope = ((TGraphViewFlags.Isotrope & flags) == TGraphViewFlags.Isotrope);

            // title
            if ((TGraphViewFlags.ShowName & flags) == TGraphViewFlags.ShowName)
            {
                m_ctrlIGfWPF.titleElement = new TextBlock() { Text = m_dataCore.DiagramViewTitle, FontSize = 14, Margin = new Thickness(5), TextAlignment = TextAlignment.Center };
            }

            // Graph presentation flags
            TGraphPresentationFlags presentationFlags = m_dataCore.DiagramViewGraphPresentationFlags;

            // x axis
            //
            CXAxe xAxe = new CXAxe() { keepScalesSmall = true, minimumRange = 0.01 };
            xAxe.axeName = m_dataCore.DiagramViewXAxisParameterData.Name;
            xAxe.axeUnit = m_dataCore.DiagramViewXAxisParameterData.Unit;

            xAxe.absoluteMin = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMin;
            // The range is stored as max minus min; for example, limits 2 and 12 give absoluteMin
            // 2 and absoluteRange 10. Default and current views start out equal to the full range.
            xAxe.absoluteRange = m_dataCore.DiagramViewXAxisParameterData.AbsoluteMax - xAxe.absoluteMin;
            xAxe.defaultMin = xAxe.absoluteMin;
            xAxe.defaultRange = xAxe.absoluteRange;
            xAxe.currentMin = xAxe.absoluteMin;
            xAxe.currentRange = xAxe.absoluteRange;
            xAxe.isArrowVisible = (TGraphViewFlags.ShowArrows & flags) == TGraphViewFlags.ShowArrows;
            xAxe.axeCore.absoluteScaleValues = (TGraphViewFlags.AbsoluteXValues & flags) == TGraphViewFlags.AbsoluteXValues;
 
            // set the mode for the axis

            if ((TGraphPresentationFlags.ShowAxis & presentationFlags) != TGraphPresentationFlags.ShowAxis)
            {
                xAxe.Visibility = Visibility.Collapsed;
            }

            // EXTENDABLE lets the axis range grow; updateDiagramView later enlarges absoluteRange
            // to the longest sampling duration.
            xAxe.axeScrollMode = TAxeScrollMode.EXTENDABLE;

            m_ctrlIGfWPF.XAxes.Add(xAxe);

            // y axes
            //
            TYAxePlacement yAxePlacement = TYAxePlacement.Left;

            // One Y axis is created per entry, in list order. Graph creation and
            // getDiagramParameter both rely on axis position N matching dictionary N of
            // DiagramViewListAxisParameter.
            foreach (CAxisParameterData paramData in m_dataCore.DiagramViewYAxisParameterDataList)
            {
                CYAxe yAxe = new CYAxe() { keepScalesSmall = true };

                yAxe.axeName = paramData.Name;
                yAxe.axeUnit = paramData.Unit;

                yAxe.absoluteMin = paramData.AbsoluteMin;
                yAxe.absoluteRange = paramData.AbsoluteMax - yAxe.absoluteMin;
                yAxe.defaultMin = yAxe.absoluteMin;
                yAxe.defaultRange = yAxe.absoluteRange;
                yAxe.currentMin = yAxe.absoluteMin;
                yAxe.currentRange = yAxe.absoluteRange;
                yAxe.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                yAxe.isArrowVisible = (TGraphViewFlags.ShowArrows & flags) == TGraphViewFlags.ShowArrows;
                yAxe.axeCore.absoluteScaleValues = (TGraphViewFlags.AbsoluteYValues & flags) == TGraphViewFlags.AbsoluteYValues;
                    

                // show the first y axis as default
                if (m_ctrlIGfWPF.YAxes.Count == 0)
                {
                    yAxe.Visibility = Visibility.Visible;
                }
                // non primary axes are hidden as default
                else
                {
                    yAxe.Visibility = Visibility.Collapsed;
                }

                yAxe.yAxePlacement = yAxePlacement;
                // Placement alternates, so axes 0, 2, 4 go left and 1, 3 go right.
                yAxePlacement = (yAxePlacement == TYAxePlacement.Left) ? TYAxePlacement.Right : TYAxePlacement.Left;

                m_ctrlIGfWPF.YAxes.Add(yAxe);
            }

            // add grid
            //
            CGrid grid;
            // The grid is tied to the first Y axis, so this needs at least one Y axis entry;
            // otherwise YAxes[0] throws.
            grid = new CGrid()
            {
                xAxeCore = xAxe.axeCore,
                yAxeCore = m_ctrlIGfWPF.YAxes[0].axeCore
            };
            grid.showXGrid = (TGraphPresentationFlags.ShowGridX & presentationFlags) == TGraphPresentationFlags.ShowGridX;
            grid.showYGrid = (TGraphPresentationFlags.ShowGridY & presentationFlags) == TGraphPresentationFlags.ShowGridY;
            // Not supported
            if ((TGraphPresentationFlags.ShowGridYMask & presentationFlags) == TGraphPresentationFlags.ShowGridYMask)
            {
                throw new System.NotSupportedException();
            }
            m_ctrlIGfWPF.backgroundMainGraphPanel.Children.Add(grid);

            
            // initialize available graphs
            m_listOfGraphs = new List<CPointLineGraph>[m_dataCore.ActiveReportsCount];
            for (int i = 0; i < m_dataCore.ActiveReportsCount; i++)
            {
                m_listOfGraphs[i] = new List<CPointLineGraph>();
            }

            // Graphs are appended in a fixed order: by axis index, then in dictionary value order,
            // then once per report slot. updateGraph pairs each slot's graphs with diagram courses
            // in this same order.
            for (int axeIndex = 0; axeIndex < m_dataCore.DiagramViewListAxisParameter.Count; axeIndex++)
            {
                Dictionary<int, CDiagramParameter>.ValueCollection collection;
                collection = m_dataCore.DiagramViewListAxisParameter[axeIndex].Values;
                foreach (CDiagramParameter diagramParameter in collection)
                {
                    for (int nReportNr = 0; nReportNr < m_dataCore.ActiveReportsCount; nReportNr++)
                    {
                        
                        // we create all graphs for all diagrams
                        if (diagramParameter.defaultAssignement == CDiagramParameter.ParameterDefaultAssignement.Assigned)
                        {
                            CPointLineGraph graph = new CPointLineGraph()
                            {
                                xAxeCore = xAxe.axeCore,
                                yAxeCore = m_ctrlIGfWPF.YAxes[axeIndex].axeCore,
                                legendItemType = typeof(CPointLineGraphLegendItem),
                                drawPointStyle = TDrawPointStyles.DRAW_STANDARD,
                                graphShortName = "---",
                                dataCore = new COptimizingLoggingDataCore()
                            };
                            m_ctrlIGfWPF.foregroundMainGraphPanel.Children.Add(graph);
                            graph.foreground = createFrozenBrush(diagramParameter.color);
                            // The cast holds because createFrozenBrush always returns a
                            // SolidColorBrush.
                            graph.drawPointColor = ((SolidColorBrush)graph.foreground).Color;
                            
                            // The per-report dash and point styles let curves from different
                            // reports be told apart when they share a parameter colour.
                            graph.dashStyle = (SSGUIF.DashStyle)m_dataCore.ActiveReportsDashStyle[nReportNr];
                            graph.drawPointStyle = (TDrawPointStyles)m_dataCore.ActiveReportsDrawPointStyle[nReportNr];

                            graph.Visibility = diagramParameter.isDefaultVisible ? Visibility.Visible : Visibility.Hidden;
      
                            m_listOfGraphs[nReportNr].Add(graph);
                        }
                    }
                }
            }

            return m_ctrlIGfWPF;
        }

        /// <summary>
        /// The table holds the report indices to show; position i in the table selects graph slot i
        /// in m_listOfGraphs.
        /// </summary>
        internal void updateDiagramView(int[] a_tableOfCurrentReportIndex)
        {
            CXAxe xAxe = m_ctrlIGfWPF.XAxes[0];

            // Takes the largest sampling duration of the selected reports, counting 10.0 for a
            // report without a diagram, together with the current range. As a result the range
            // never shrinks. For example, a range of 5 with durations 8 and 3 gives 8, so the view
            // resets to start at 0 with width 8.
            double max = m_dataCore.reports
                          .Where((r, i) => a_tableOfCurrentReportIndex.Contains(i))
                          .Select(r => r.diagram != null ? r.diagram.samplingDuration : 10.0).Concat(new double[]{
                          xAxe.absoluteRange}).Max();
            if (max != xAxe.absoluteRange)
            {
                xAxe.absoluteRange = max;
                xAxe.currentMin = 0;
                xAxe.currentRange = max;
            }

            for (int nReportIndex = 0; nReportIndex < a_tableOfCurrentReportIndex.Length; nReportIndex++)
            {
                updateGraph(m_dataCore.getReportData(a_tableOfCurrentReportIndex[nReportIndex]), nReportIndex);

                foreach (CPointLineGraph graph in m_listOfGraphs[nReportIndex])
                {
                    // dataUpdated is called after all points are refilled, so the graph redraws
                    // once per update.
                    graph.dataUpdated();
                }
            }

            // Title
            m_ctrlIGfWPF.titleElement = new TextBlock() { Text = m_dataCore.DiagramViewTitle, FontSize = 14, Margin = new Thickness(5), TextAlignment = TextAlignment.Center };
        }

        /// <summary>
        /// Graphs are walked in creation order, and nCourseIndex moves one course forward per
        /// graph. This keeps graph k paired with course k, including when a course has no matching
        /// parameter.
        /// </summary>
        private void updateGraph(CReportData a_report, int a_nActiveReportIndex)
        {
            int nCourseIndex = 0;
            foreach (CPointLineGraph graph in m_listOfGraphs[a_nActiveReportIndex])
            {
                graph.dataCore.graphPoints.Clear();
                // report index without differnet diagrams for the same index
                graph.graphName = "(" + m_dataCore.getCurrentReportIndex(a_nActiveReportIndex).ToString("00") + ") ";

                // A report without a diagram leaves every graph of this slot empty and labelled
                // "---".
                if (a_report.diagram == null)
                {
                    graph.graphName += "---";
                    continue;
                }

                CDiagramParameter activeDiagramParameter;
                // The course's reference parameter ID finds its axis dictionary; the returned
                // index is the Y axis the curve is drawn against.
                int nYAxeIndex = getDiagramParameter(a_report.diagram.courses[nCourseIndex].getReferenceParameterID(), out activeDiagramParameter);

                if (activeDiagramParameter == null)
                {
                    graph.graphName += "---";
                    // Here nCourseIndex is increased, so the next graph is matched with the
                    // next course.
                    nCourseIndex++;
                    continue;
                }

                // assure the visiblity of the corresponding y axis
                m_ctrlIGfWPF.YAxes[nYAxeIndex].Visibility = Visibility.Visible;

                // set the corresponding y axis to this diagram
                graph.yAxeCore = m_ctrlIGfWPF.YAxes[nYAxeIndex].axeCore;

                // graph name
                graph.graphShortName = getParameter(activeDiagramParameter.descriptor.parameterStartID).shortName;
                graph.graphName += getParameter(activeDiagramParameter.descriptor.parameterStartID).name + " [" + getParameter(activeDiagramParameter.descriptor.parameterStartID).unit + "]";

                // set the graph properties
                graph.foreground = createFrozenBrush(activeDiagramParameter.color);
                graph.drawPointColor = ((SolidColorBrush)graph.foreground).Color;

                graph.dashStyle = (SSGUIF.DashStyle)m_dataCore.ActiveReportsDashStyle[a_nActiveReportIndex];
                graph.drawPointStyle = (TDrawPointStyles)m_dataCore.ActiveReportsDrawPointStyle[a_nActiveReportIndex];

                // fill data
                //
                int samplingRate = a_report.diagram.getSamplingRate();
                // One point is added per sample. The x value is the index times the sampling rate
                // divided by 1000; with a rate of 20, sample 50 lands at x = 1.0. Raw values pass
                // through the parameter's raw-to-processed conversion as text.
                for (int dataIndex = 0; dataIndex < a_report.diagram.courseSize; dataIndex++)
                {
                    IBaseParameter dataParameter = getParameter(activeDiagramParameter.descriptor.parameterStartID);
                    double value = dataParameter.getProcessedFromRaw(a_report.diagram.courses[nCourseIndex].getRawData(dataIndex).ToString()).convertedValue;
                    graph.dataCore.graphPoints.Add(new TGraphPoint()
                    {
                        x = dataIndex * samplingRate / 1000.0,
                        y = value,
                        isVisible = m_dataCore.isDiagramViewValueValid(a_report.diagram.courses[nCourseIndex].getRawData(dataIndex))
                    });
                }

                nCourseIndex++;
            }
        }

        private IBaseParameter getParameter(int a_nParameterID)
        {
            return m_dataCore.applicationInfo.getDatabase().currentParameterTable.parameters[a_nParameterID];
        }

        /// <summary>
        /// Unpacks an int as ARGB, with alpha in the top byte; for example, 0xFF0000FF gives alpha
        /// 255, red 0, green 0, blue 255. Freezing makes the brush immutable, which WPF allows to
        /// be shared and used across threads.
        /// </summary>
        private static SolidColorBrush createFrozenBrush(int a_nColor)
        {
            Color color = Color.FromArgb((byte)(a_nColor >> 24 & 0xFF), (byte)(a_nColor >> 16 & 0xFF), (byte)(a_nColor >> 8 & 0xFF), (byte)(a_nColor & 0xFF));
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Searches the axis dictionaries in order and returns the position of the first one that
        /// contains the ID. If none does, it outputs null and returns 0, so callers must check the
        /// out value rather than the index.
        /// </summary>
        private int getDiagramParameter(int a_nID, out CDiagramParameter a_diagramParameter)
        {

            int i = 0;
            foreach (Dictionary<int, CDiagramParameter> paramList in m_dataCore.DiagramViewListAxisParameter)
            {
                if (paramList.TryGetValue(a_nID, out a_diagramParameter))
                {
                    return i;
                }
                i++;
            }
            a_diagramParameter = null;
            return 0;
        }


        /// <summary>
        /// Gets the Y axe index for a CAxeBoundGraphPanelContent.
        /// </summary>
        /// <param name="a_axeBoundContent"></param>
        /// <returns></returns>
        internal int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            // Matches by axis core reference; -1 means the content is bound to no Y axis of this
            // control.
            int i = 0;
            foreach (CYAxe axe in m_ctrlIGfWPF.YAxes)
            {
                if (axe.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
    }
}
