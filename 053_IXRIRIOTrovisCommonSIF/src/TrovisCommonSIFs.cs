/*
 * Builds the WPF chart GUI for a SIF data core. The abstract base creates a chart control with a
 * title, axes, legend, grids, graphs and shade marks, and can wrap it in a left-docked tab control
 * with a second tab for a value table. Subclasses supply the axes, the graphs and the graphs
 * listed in the value table. createGuiObject fixes the build order, and later calls refresh the
 * language, title, comment, shade marks and value table. Printing rebuilds a separate copy of the
 * live chart from its axes and panel children, then lays it out and paints it into a
 * DrawingContext through a VisualBrush.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using IXRIRIO.Common;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.IGfAllBase;
using IXRIRIO.IGfWPF;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using Path = System.Windows.Shapes.Path;


namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Base for chart SIF GUIs. Subclasses must implement createXaxe, createYaxes, createGraphs and
    /// valueTableGraphs, and every member reads the data core through the IGfDataCore cast.
    /// </summary>
    public abstract class CIGfWPF_SIFBase : CBaseSifWPFGui<CBaseSIFDataCore>, IIGf_GUI_SIFBase
    {
        #region region protected members
        /// <summary>
        /// The chart control created in createIGfWPF. Every other method uses it without a null
        /// check, so createGuiObject must run before any update, print or language call.
        /// </summary>
        protected CIGfWPF m_ctrlIGfWPFControl;
        /// <summary>
        /// Always created in createIGfWPF, even when the value table is hidden; it is only placed
        /// in the visual tree when the tab control is built.
        /// </summary>
        protected CValueTableControl m_ctrlValueTableControl;
        /// <summary>
        /// Set only when the value table tab exists and null otherwise, which is why
        /// onLanguageChanged checks it before retranslating.
        /// </summary>
        protected TextBlock m_ctrlGraphTabHeaderTextBlock;
        protected TextBlock m_ctrlValueTableTabHeaderTextBlock;

        /// <summary>
        /// Cleared to null by createLegend when the legend is hidden.
        /// </summary>
        protected Type m_legentItemType;
        #endregion

        #region GUI creation methods
        /// <summary>
        /// The order matters: createIGfWPF creates m_ctrlIGfWPFControl, which every later step adds
        /// to, and createGraphs runs before updateValueTable so that the subclass graph list
        /// already holds the created graphs.
        /// </summary>
        protected override FrameworkElement createGuiObject()
        {
            // May be the tab control rather than the chart itself, depending on
            // isValueTableVisible.
            FrameworkElement result = createIGfWPF();
            createXaxe();
            createYaxes();
            createLegend();
            createGrids();
            createGraphs();
            // In the histogram subclass the first read of valueTableGraphs caches a list
            // containing m_graph, so this call must come after createGraphs or the cached list
            // would hold null.
            updateValueTable();
            // Shade marks are appended to the foreground panel after the graphs, and they are
            // tracked in m_shadeBlockElements so later calls can replace them.
            updateShadeMarks();
            return result;
        }
        
        /// <summary>
        /// Creating the xaxe.
        /// </summary>
        protected abstract void createXaxe();

        /// <summary>
        /// Creating the yaxes.
        /// </summary>
        protected abstract void createYaxes();

        /// <summary>
        /// Creating the grids.
        /// </summary>
        protected void createGrids()
        {
            // Creates one CGrid per gridInfos entry; an empty gridInfos array adds no grids.
            CGrid[] grids = new CGrid[IGfDataCore.gridInfos.Length];
            for (int i = 0; i < grids.Length; i++)
            {
                CGrid[] currentGrids = grids;
                int currentIndex = i;
                // Each grid takes its axis binding and metadata directly from the matching grid
                // info.
                currentGrids[currentIndex] = new CGrid
                {
                    axeBound = IGfDataCore.gridInfos[i].axeBound,
                    gridMetaData = IGfDataCore.gridInfos[i].gridMetaData
                };
                // Grids go into the background panel, while graphs and shade marks go into the
                // foreground panel.
                m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(grids[i]);
            }
        }

        /// <summary>
        /// Creating the graphs.
        /// </summary>
        protected abstract void createGraphs();

        /// <summary>
        /// A hard cast, so a data core that does not implement IIGf_DataCoreBase throws
        /// InvalidCastException on the first access.
        /// </summary>
        protected IIGf_DataCoreBase IGfDataCore { get { return (IIGf_DataCoreBase)dataCore; } }

        /// <summary>
        /// Creating the TrovisViewIGf item, the value table control, the optional tabs and the title and comment.
        /// </summary>
        /// <returns>The container holding the created controls.</returns>
        protected FrameworkElement createIGfWPF()
        {
            #region igf ctrl creation
            // 1. Create the igf ctrl
            m_ctrlIGfWPFControl = new CIGfWPF
            {
                foregroundMainGraphPanel = new CXMarkMainGraphPanel(),
                language = IGfDataCore.language,
                MinWidth = 200,
                MinHeight = 100,
                titleElement = new TextBlock
                {
                    Text = IGfDataCore.title,
                    FontSize = 14,
                    Margin = new Thickness(5),
                    TextAlignment = TextAlignment.Center
                }
            };

            // 2. Creating the values tables
            m_ctrlValueTableControl = new CValueTableControl();

            // The table follows the data core language from the start; onLanguageChanged updates
            // it again later.
            m_ctrlValueTableControl.setLanguage(IGfDataCore.language);

            #endregion

            // create the container for the controls
            FrameworkElement container = m_ctrlIGfWPFControl;

            #region tabs creation
            // When the value table is visible, the chart and the table become two tabs. Otherwise
            // the chart itself is returned and both header text blocks stay null.
            if (IGfDataCore.isValueTableVisible)
            {
                TabControl tabControl = new TabControl { TabStripPlacement = Dock.Left };
                container = tabControl;
                TabItem graphTabItem = new TabItem
                {
                    Content = m_ctrlIGfWPFControl,
                    Padding = new Thickness(-3)
                };
                // The header panel is rotated by -90 degrees so the icon and text run vertically
                // along the tab strip, which is docked on the left.
                StackPanel graphHeaderPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 20, 0, 20),
                    LayoutTransform = new RotateTransform(-90)
                };
                graphHeaderPanel.Children.Add(
                    new Image
                    {
                        Source = (ImageSource) m_ctrlIGfWPFControl.FindResource("LineGraphImage"),
                        Width = 20,
                        Margin = new Thickness(5, 0, 5, 0)
                    });
                // Kept in a field so onLanguageChanged can replace the text with the translated
                // string.
                m_ctrlGraphTabHeaderTextBlock = new TextBlock
                {
                    Text =
                        CStaticLanguage.rm.getString("strGraph")
                };
                graphHeaderPanel.Children.Add(m_ctrlGraphTabHeaderTextBlock);
                graphTabItem.Header = graphHeaderPanel;

                var valueTabItem = new TabItem
                {
                    Content = m_ctrlValueTableControl,
                    Padding = new Thickness(-3)
                };
                var valueTableHeaderPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 20, 0, 20),
                    LayoutTransform = new RotateTransform(-90)
                };
                valueTableHeaderPanel.Children.Add(
                    new Image
                    {
                        Source = (ImageSource) m_ctrlIGfWPFControl.FindResource("ValueTableImage"),
                        Width = 20,
                        Margin = new Thickness(5, 0, 5, 0)
                    });
                m_ctrlValueTableTabHeaderTextBlock = new TextBlock
                {
                    Text =
                        CStaticLanguage.rm.getString("strValueTable")
                };
                valueTableHeaderPanel.Children.Add(m_ctrlValueTableTabHeaderTextBlock);
                valueTabItem.Header = valueTableHeaderPanel;

                // The graph tab is added before the value table tab.
                tabControl.Items.Add(graphTabItem);
                tabControl.Items.Add(valueTabItem);
            }
            #endregion

            // The comment is set the same way in both layouts, because the chart control is shared
            // by both.
            m_ctrlIGfWPFControl.comment = IGfDataCore.comment;

            return container;
        }
        /// <summary>
        /// Creating the legend.
        /// </summary>
        protected virtual void createLegend()
        {
            // set the legend to not be visible if isLegendVisible property is false
            if(!IGfDataCore.isLegendVisible)
            {
                // With the legend hidden, its area gets zero width and cannot be resized, so the
                // graph uses the full width. The base class supports only a hidden legend; a
                // visible legend throws NotSupportedException unless a subclass overrides this
                // method.
                m_ctrlIGfWPFControl.legendAreaWidth = new GridLength(0);
                m_ctrlIGfWPFControl.isLegendAreaResizeable = false;
                m_ctrlIGfWPFControl.isLegendAreaVisible = false;
                m_legentItemType = null;
            }
            else
                throw new NotSupportedException();
        }
        #endregion

        #region printing methods
        /// <summary>
        /// Helper method to recrate a new instance of ctrlIGfWPF for printing control.
        /// </summary>
        /// <returns> A instance for the printing flow of the control.</returns>
        private CIGfWPF createPrintIGfWPF()
        {
            // Builds a separate control for printing so the live chart is left untouched; the
            // print copy has its toolbar collapsed.
            var newCIGfWPF = new CIGfWPF();
            newCIGfWPF.toolbar.Visibility = Visibility.Collapsed;
            // The title is copied property by property. The cast requires titleElement to be a
            // TextBlock, as createIGfWPF sets it.
            newCIGfWPF.titleElement = new TextBlock
            {
                Text = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text,
                FontSize = ((TextBlock)m_ctrlIGfWPFControl.titleElement).FontSize,
                Margin = ((TextBlock)m_ctrlIGfWPFControl.titleElement).Margin,
                TextAlignment = ((TextBlock)m_ctrlIGfWPFControl.titleElement).TextAlignment
            };
            // For a visible legend, the copy gives the legend area a star width and adds a spacer
            // border 50 units high.
            if (m_ctrlIGfWPFControl.isLegendAreaVisible)
            {
                newCIGfWPF.legendAreaWidth = new GridLength(1,GridUnitType.Star);
                newCIGfWPF.legendAreaStackPanel.Children.Add(new Border() {Height = 50});
            }
            else
            {
                newCIGfWPF.legendAreaWidth = new GridLength(0);
                newCIGfWPF.isLegendAreaResizeable = false;
                newCIGfWPF.isLegendAreaVisible = false;
            }
            CXAxe xAxe;
            // Only the first x axis is copied. A fixed axis reuses the same pure fixed core with
            // range strings, while any other axis gets a core created from the live axis core.
            if (m_ctrlIGfWPFControl.XAxes[0] is CFixedXAxe)
            {
                var fixedXAxe = (CFixedXAxe)m_ctrlIGfWPFControl.XAxes[0];
                var xAxeCore = (CPureFixedAxeCore)fixedXAxe.axeCore.pureAxeCore;
                xAxe = new CFixedXAxe(xAxeCore) { rangeStrings = true };
            }
            else
            {
                xAxe = new CXAxe();
                xAxe.axeCore = CAxeCore.createFromIAxeCore(m_ctrlIGfWPFControl.XAxes[0].axeCore);
            }
            // All copied axes are made extendable and are not kept small, so their scales are not
            // compressed in the printed layout.
            xAxe.axeScrollMode = TAxeScrollMode.EXTENDABLE;
            xAxe.keepScalesSmall = false;
            newCIGfWPF.XAxes.Add(xAxe);
            // Y axes are copied in their original order. Because of this, an index returned by
            // getYAxeIndex against the live control also selects the matching copy in
            // newCIGfWPF.YAxes.
            foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes)
            {
                var newYAxe = new CYAxe();
                    newYAxe.axeCore = CAxeCore.createFromIAxeCore(yAxe.axeCore);
                newYAxe.axeScrollMode = TAxeScrollMode.EXTENDABLE;
                newYAxe.yAxePlacement = yAxe.yAxePlacement;
                newYAxe.keepScalesSmall = false;
                newCIGfWPF.YAxes.Add(newYAxe);
            }
            // From the background panel, only grids and shade blocks are copied; children of any
            // other type are left out of the print copy.
            foreach (UIElement graphElement in m_ctrlIGfWPFControl.backgroundMainGraphPanel.Children)
            {
                if (graphElement is CGrid)
                {
                    var grid = (CGrid) graphElement;
                    var newGrid = new CGrid();
                    newGrid.foreground = grid.foreground;
                    newGrid.showXGrid = grid.showXGrid;
                    newGrid.showYGrid = grid.showYGrid;
                    newGrid.xAxeCore = xAxe.axeCore;
                    // The y axis index is looked up on the live control and then used on the
                    // copy's y axes, relying on the order being kept above.
                    newGrid.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(grid)].axeCore;
                    newCIGfWPF.backgroundMainGraphPanel.Children.Add(newGrid);
                }
                else if (graphElement is CShadeBlock)
                {
                    var shadeBlock = (CShadeBlock) graphElement;
                    var newShadeBlock = new CShadeBlock();
                    newShadeBlock.startColor = shadeBlock.startColor;
                    newShadeBlock.endColor = shadeBlock.endColor;
                    newShadeBlock.startPoint = shadeBlock.startPoint;
                    newShadeBlock.endPoint = shadeBlock.endPoint;
                    newShadeBlock.colorAngle = shadeBlock.colorAngle;
                    newShadeBlock.xAxeCore = xAxe.axeCore;
                    newShadeBlock.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(shadeBlock)].axeCore;
                    newCIGfWPF.backgroundMainGraphPanel.Children.Add(newShadeBlock);
                }
            }
            // Text, shade blocks and line graphs from the foreground panel are moved to the
            // background panel of the copy; only bar graphs stay in the foreground.
            foreach (UIElement graphElement in m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children)
            {
                if (graphElement is CAxeBoundText)
                {
                    var axeBoundText = (CAxeBoundText) graphElement;
                    var newAxeBoundText = new CAxeBoundText();
                    newAxeBoundText.fontFamily = axeBoundText.fontFamily;
                    newAxeBoundText.fontSize = axeBoundText.fontSize;
                    newAxeBoundText.fontStyle = axeBoundText.fontStyle;
                    newAxeBoundText.foreground = axeBoundText.foreground;
                    newAxeBoundText.text = axeBoundText.text;
                    newAxeBoundText.point = axeBoundText.point;
                    newAxeBoundText.anchorBottom = axeBoundText.anchorBottom;
                    newAxeBoundText.rotationAngle = axeBoundText.rotationAngle;
                    newAxeBoundText.avoidClipping = axeBoundText.avoidClipping;
                    newAxeBoundText.xAxeCore = xAxe.axeCore;
                    newAxeBoundText.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(axeBoundText)].axeCore;
                    newCIGfWPF.backgroundMainGraphPanel.Children.Add(newAxeBoundText);
                }
                if (graphElement is CShadeBlock)
                {
                    var shadeBlock = (CShadeBlock) graphElement;
                    var newShadeBlock = new CShadeBlock();
                    newShadeBlock.startColor = shadeBlock.startColor;
                    newShadeBlock.endColor = shadeBlock.endColor;
                    newShadeBlock.startPoint = shadeBlock.startPoint;
                    newShadeBlock.endPoint = shadeBlock.endPoint;
                    newShadeBlock.colorAngle = shadeBlock.colorAngle;
                    newShadeBlock.isLine = shadeBlock.isLine;
                    newShadeBlock.xAxeCore = xAxe.axeCore;
                    newShadeBlock.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(shadeBlock)].axeCore;
                    newCIGfWPF.backgroundMainGraphPanel.Children.Add(newShadeBlock);
                }
                if (graphElement is CPointLineGraph)
                {
                    var pointLineGraph = (CPointLineGraph) graphElement;
                    var newPointLineGraph = new CPointLineGraph();
                    newPointLineGraph.foreground = pointLineGraph.foreground;
                    newPointLineGraph.drawPointStyle = pointLineGraph.drawPointStyle;
                    newPointLineGraph.drawPointColor = pointLineGraph.drawPointColor;
                    newPointLineGraph.dashStyle = pointLineGraph.dashStyle;
                    newPointLineGraph.graphName = pointLineGraph.graphName;
                    newPointLineGraph.graphShortName = pointLineGraph.graphShortName;
                    newPointLineGraph.fixedXFormatString = pointLineGraph.fixedXFormatString;
                    newPointLineGraph.fixedYFormatString = pointLineGraph.fixedYFormatString;
                    // The legend item type is always set to CPointLineGraphSimpleLegendItem,
                    // whatever the original graph used.
                    newPointLineGraph.legendItemType = typeof (CPointLineGraphSimpleLegendItem);
                    newPointLineGraph.dataCore = pointLineGraph.dataCore;
                    newPointLineGraph.xAxeCore = xAxe.axeCore;
                    newPointLineGraph.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(pointLineGraph)].axeCore;
                    newCIGfWPF.backgroundMainGraphPanel.Children.Add(newPointLineGraph);
                }
                if (graphElement is CBarGraph)
                {
                    var barGraph = (CBarGraph) graphElement;
                    var newBarGraph = new CBarGraph();
                    newBarGraph.legendItemType = barGraph.legendItemType;
                    // Bar graphs are the only foreground elements added back to the copy's
                    // foreground panel.
                    newBarGraph.barGraphData = barGraph.barGraphData;
                    newBarGraph.graphMetaData = barGraph.graphMetaData;
                    newBarGraph.xAxeCore = xAxe.axeCore;
                    newBarGraph.yAxeCore = newCIGfWPF.YAxes[getYAxeIndex(barGraph)].axeCore;
                    newCIGfWPF.foregroundMainGraphPanel.Children.Add(newBarGraph);
                }
            }
            return newCIGfWPF;
        }
        /// <summary>
        /// Getting the minimum print size for the control (needed for the multi printing).
        /// </summary>
        /// <returns> The minimum size for the control.</returns>
        public override object getMinPrintSize()
        {
            // The whole print copy is built only to measure its legend stack panel at unlimited
            // size.
            var newCIGfWPF = createPrintIGfWPF();
            newCIGfWPF.legendAreaStackPanel.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // Width 0 places no width requirement. The height is the legend height plus 50, but at
            // least 250: a legend of 300 gives 350, while one of 120 gives max(250, 170) = 250.
            return new Size(0,Math.Max(250,newCIGfWPF.legendAreaStackPanel.DesiredSize.Height+50));
        }

        /// <summary>
        ///  Printing the control at given bounds.
        /// </summary>
        /// <param name="a_graphics">The graphics to print on.</param>
        /// <param name="a_Rect"> The bounds of the print area for the control.</param>
        public override void print(Object a_graphics, Object a_Rect)
        {
            // The arguments are passed as object and cast here, so a_graphics must be a
            // DrawingContext and a_Rect a System.Windows.Rect, otherwise an InvalidCastException
            // is thrown.
            var drawingContext = (DrawingContext) a_graphics;
            var newCIGfWPF = createPrintIGfWPF();
            // The copy is sized to the target rectangle, then measured and arranged at the origin,
            // so it has a layout without ever being shown in a window.
            newCIGfWPF.Width = ((System.Windows.Rect)a_Rect).Width;
            newCIGfWPF.Height = ((System.Windows.Rect)a_Rect).Height;
            newCIGfWPF.Measure(((System.Windows.Rect)a_Rect).Size);
            newCIGfWPF.Arrange(new System.Windows.Rect(((System.Windows.Rect)a_Rect).Size));
            newCIGfWPF.InvalidateVisual();
            newCIGfWPF.UpdateLayout();
            // With no stretching, top-left alignment and an absolute viewbox of the rectangle
            // size, the brush maps the laid-out copy one to one onto the target area.
            var printBrush = new VisualBrush(newCIGfWPF)
            {
                Stretch = Stretch.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                ViewboxUnits = BrushMappingMode.Absolute,
                Viewbox = new System.Windows.Rect(((System.Windows.Rect)a_Rect).Size)
            };
            // The brush is painted at the rectangle's own position, while the copy itself was
            // arranged at the origin.
            drawingContext.DrawRectangle(printBrush, null, (System.Windows.Rect)a_Rect);
        }
        #endregion

        /// <summary>
        /// Handle to the language change.
        /// </summary>
        public virtual void onLanguageChanged()
        {
            // Pushes the data core language to the chart and the value table, then re-reads both
            // tab header strings from the resource manager when those headers exist.
            m_ctrlIGfWPFControl.language = IGfDataCore.language;

            if (m_ctrlValueTableControl != null)
            {
                m_ctrlValueTableControl.setLanguage(IGfDataCore.language);
            }

            if (m_ctrlGraphTabHeaderTextBlock != null)
            {
                m_ctrlGraphTabHeaderTextBlock.Text =
                        CStaticLanguage.rm.getString("strGraph");
            }
            if (m_ctrlValueTableTabHeaderTextBlock != null)
            {
                m_ctrlValueTableTabHeaderTextBlock.Text =
                        CStaticLanguage.rm.getString("strValueTable");
            }
            // The title and comment are also re-read, because they come from the data core and may
            // change with the language.
            updateTitleAndComment();
        }

        /// <summary>
        /// Called when the title or comment need to be updated.
        /// </summary>
        public void updateTitleAndComment()
        {
            ((TextBlock)m_ctrlIGfWPFControl.titleElement).Text = IGfDataCore.title;
            // Assigns the title text above through a TextBlock cast, which requires titleElement
            // to still be the TextBlock set in createIGfWPF.
            m_ctrlIGfWPFControl.comment = IGfDataCore.comment;
        }

        /// <summary>
        /// Called when the shademarks need to be updated.
        /// </summary>
        public void updateShadeMarks()
        {
            // Removes the elements added by the previous call before rebuilding them, so repeated
            // calls replace the shade marks rather than stacking them up.
            foreach (var shadeBlockElement in m_shadeBlockElements)
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Remove(shadeBlockElement);
            m_shadeBlockElements.Clear();

            // Each shade mark info produces three foreground elements: a shade block, a line shade
            // block and a text. For example, two infos add six elements, all of them tracked for
            // the next removal.
            foreach (var shadeMarkInfo in IGfDataCore.shadeMarkInfos)
            {
                var shadeBlock = new CShadeBlock
                {
                    axeBound = shadeMarkInfo.axeBound,
                    shadeBlockData = shadeMarkInfo.shadeBlockData
                };
                var lineShadeBlock = new CShadeBlock
                {
                    axeBound = shadeMarkInfo.axeBound,
                    shadeBlockData = shadeMarkInfo.lineShadeBlockData
                };
                var textBlock = new CAxeBoundText
                {
                    axeBound = shadeMarkInfo.axeBound,
                    axeBoundTextData = shadeMarkInfo.textData
                };
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(shadeBlock);
                m_shadeBlockElements.Add(shadeBlock);
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(lineShadeBlock);
                m_shadeBlockElements.Add(lineShadeBlock);
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(textBlock);
                m_shadeBlockElements.Add(textBlock);
            }
        }
        /// <summary>
        /// Initialized at its declaration, so the first updateShadeMarks call, made from
        /// createGuiObject, finds an empty list with nothing to remove.
        /// </summary>
        protected List<FrameworkElement> m_shadeBlockElements = new List<FrameworkElement>();

        /// <summary>
        /// Called when the value table need to be updated.
        /// </summary>
        public void updateValueTable()
        {
            // The table control is always created by createIGfWPF; it is refreshed here even when
            // its tab is not shown.
            if (m_ctrlValueTableControl != null)
            {
                m_ctrlValueTableControl.refreshRows(valueTableGraphs);  
            }
        }

        /// <summary>
        /// Read on every updateValueTable call; implementations decide whether the list is cached.
        /// </summary>
        protected abstract IList<IValueTableGraph> valueTableGraphs { get; }

        /// <summary>
        /// Helper method to get the index of the axe.
        /// </summary>
        /// <param name="a_axeBoundContent">The CAxeBoundGraphPanelContent from we want to obtain the axe from.</param>
        /// <returns>The index of the axe, if the axe has been found, -1 otherwise.</returns>
        protected int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            // Returns the position of the first y axis whose pureAxeCore equals the content's, or
            // -1 when none matches or there are no y axes.
            var index = 0;
            foreach (var yAxe in m_ctrlIGfWPFControl.YAxes)
            {
                if (yAxe.axeCore.pureAxeCore == a_axeBoundContent.yAxeCore.pureAxeCore)
                    return index;
                index++;
            }
            return -1;
        }
    }


    /// <summary>
    /// Histogram GUI that shows a single bar graph on a fixed x axis with one y axis and a hidden
    /// toolbar.
    /// </summary>
    public class CHistogramSIF_BaseWPFGUI : CIGfWPF_SIFBase
    {
        #region private members
        private CBarGraph m_graph;
        #endregion

        /// <summary>
        /// Built once, on the first read, as m_graph followed by the data core's additional value
        /// table graphs; for example, two additional graphs give three entries with m_graph at
        /// index 0. Later changes to the additional graphs are not picked up.
        /// </summary>
        protected override IList<IValueTableGraph> valueTableGraphs
        {
            get
            {
                if (m_valueTableGraphs == null)
                {
                    m_valueTableGraphs = new IValueTableGraph[] { m_graph }
                        .Concat(histogramDataCore.additionalValueTableGraphs).ToList();
                }
                return m_valueTableGraphs;
            }
        }
        private IList<IValueTableGraph> m_valueTableGraphs;

        private IHistogramSIF_DataCore histogramDataCore
        {
            get { return (IHistogramSIF_DataCore) IGfDataCore; }
        }

        #region GUI creation methods

        /// <summary>
        /// Runs the full base build first, then collapses the toolbar of the chart created there.
        /// </summary>
        protected override FrameworkElement createGuiObject()
        {
            var result = base.createGuiObject();

            m_ctrlIGfWPFControl.toolbar.Visibility = Visibility.Collapsed;

            return result;
        }

        protected override void createXaxe()
        {
            // Subscribes to the axis binding's PropertyChanged event so the x axis can be rebuilt
            // whenever the binding reports a change.
            histogramDataCore.axeBound.PropertyChanged += AxeBound_PropertyChanged;
            // The cast requires the x axis core of the binding to be a CPureFixedAxeCore.
            var xAxe = new CFixedXAxe((CPureFixedAxeCore)histogramDataCore.axeBound.xAxeCore) {rangeStrings = true};
            m_ctrlIGfWPFControl.XAxes.Add(xAxe);
        }

        private void AxeBound_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change replaces x axis 0 with a new fixed axis and reassigns the
            // binding to the bar graph. This needs m_graph, which createGraphs sets after
            // createXaxe has already subscribed.
            var xAxe = new CFixedXAxe((CPureFixedAxeCore)histogramDataCore.axeBound.xAxeCore) {rangeStrings = true};
            m_ctrlIGfWPFControl.XAxes[0] = xAxe;
            m_graph.axeBound = histogramDataCore.axeBound;
        }

        protected override void createYaxes()
        {
            // The y axis gets a core created from the y axis core of the binding.
            var yAxe = new CYAxe(CAxeCore.createFromIAxeCore(histogramDataCore.axeBound.yAxeCore));
            m_ctrlIGfWPFControl.YAxes.Add(yAxe);
        }

        protected override void createGraphs()
        {
            // The single bar graph takes its data, metadata and axis binding from the histogram
            // data core and is the element placed first in valueTableGraphs.
            m_graph = new CBarGraph { barGraphData = histogramDataCore.barGraphData, graphMetaData = histogramDataCore.graphMetaData, axeBound = histogramDataCore.axeBound };
            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(m_graph);
        } 
        #endregion
    }
}
