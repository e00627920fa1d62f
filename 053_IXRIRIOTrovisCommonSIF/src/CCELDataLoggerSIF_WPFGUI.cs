/*
 * Builds and maintains a WPF operating-screen view of a data logger as a left-docked tab control
 * with a graph tab and a value-table tab, both fed from the shared data core. createGuiObject
 * creates the controls, a seconds-based X axis, a background grid, a pre-trigger shade block and a
 * not-ready message, then runs the update methods in a fixed order. Y axes are rebuilt per
 * parameter group into m_groupAxeList, and graphs per parameter are stored in m_graphDict by
 * parameter id. The value table, language refresh and printing all look graphs up in that
 * dictionary, so graphs must be rebuilt whenever the parameter list changes. Printing renders a
 * separately built copy of the graph through a VisualBrush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.StandardTrovisCommonSIF;
using IXRIRIO.SSGUIF;

namespace IXRIRIO.TrovisCommonSIF
{
    /**
     * This class implements the DataLogger Graph for the Operating screen.
     */
    public class CCELDataLoggerSIF_WPFGUI : CBaseSifWPFGui<CBaseSIFDataCore>, ICELDataLoggerSIF_GUI
    {
        /// <summary>
        /// Casts the base dataCore on each access, so an InvalidCastException follows if the data
        /// core does not implement IDataLoggerSIF_DataCore.
        /// </summary>
        private IDataLoggerSIF_DataCore dataLoggerDataCore { get { return (IDataLoggerSIF_DataCore)dataCore; } }

        /// <summary>
        /// Maps a parameter group index to its Y axis; being sorted, it keeps the on-screen axis
        /// order ascending by group index.
        /// </summary>
        SortedList<int, CYAxe> m_groupAxeList = new SortedList<int, CYAxe>();

        /// IGf control on the GUI
        private CIGfWPF m_ctrlIGfWPFControl;
        /// Value Table on the GUI
        private CValueTableControl m_ctrlValueTableControl;

        /// <summary>
        /// Maps a parameter id to its on-screen graph; rebuildGraphs fills it, and
        /// updateValueTable, updateLanguages and print read it with the indexer, which throws
        /// KeyNotFoundException for an id without a graph.
        /// </summary>
        Dictionary<int, CPointLineGraph> m_graphDict = new Dictionary<int, CPointLineGraph>();

        private TextBlock m_ctrlGraphTabHeaderTextBlock;
        private TextBlock m_ctrlValueTableTabHeaderTextBlock;
        private TextBlock m_ctrlDataLoggerNotReadyTextBlock;
        private CShadeBlock m_ctrlPreTriggerShadeBlock;
        private CGrid m_ctrlGrid;

        protected override FrameworkElement createGuiObject()
        {
            m_ctrlIGfWPFControl = new CIGfWPF();
            m_ctrlIGfWPFControl.language = CStaticLanguage.rm.currentLanguage;
            // The foreground panel holds both the graphs and the not-ready message added later.
            m_ctrlIGfWPFControl.foregroundMainGraphPanel = new CXMarkMainGraphPanel();

            m_ctrlIGfWPFControl.MinWidth = 200.0;
            m_ctrlIGfWPFControl.MinHeight = 100.0;

            m_ctrlValueTableControl = new CValueTableControl();
            m_ctrlValueTableControl.setLanguage(CStaticLanguage.rm.currentLanguage);

            m_ctrlIGfWPFControl.toolbar.isXLockVisible = false;

            TabControl tabControl = new TabControl();
            tabControl.TabStripPlacement = System.Windows.Controls.Dock.Left;
            // Negative padding pulls the hosted control closer to the tab edges.
            TabItem tabGraph = new TabItem() { Content = m_ctrlIGfWPFControl, Padding = new Thickness(-3.0) };
            StackPanel stackPanel = new StackPanel(){ Orientation = Orientation.Horizontal, Margin=new Thickness(0,20,0,20)};
            // Rotating the icon-and-text header by -90 degrees turns it vertical to suit the tab
            // strip docked on the left.
            stackPanel.LayoutTransform = new RotateTransform(-90);
            stackPanel.Children.Add(new Image(){ Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("LineGraphImage"), Width=20, Margin = new Thickness(5,0,5,0)});
            this.m_ctrlGraphTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString("strGraph") };
            stackPanel.Children.Add(this.m_ctrlGraphTabHeaderTextBlock);
            tabGraph.Header = stackPanel;
            TabItem tabValueTable = new TabItem() { Content = m_ctrlValueTableControl, Padding = new Thickness(-3.0) };
            stackPanel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 20, 0, 20) };
            stackPanel.LayoutTransform = new RotateTransform(-90);
            stackPanel.Children.Add(new Image() { Source = (ImageSource)m_ctrlIGfWPFControl.FindResource("ValueTableImage"), Width = 20, Margin = new Thickness(5, 0, 5, 0) });
            this.m_ctrlValueTableTabHeaderTextBlock = new TextBlock() { Text = CStaticLanguage.rm.getString("strValueTable") };
            stackPanel.Children.Add(this.m_ctrlValueTableTabHeaderTextBlock);
            tabValueTable.Header = stackPanel;

            tabControl.Items.Add(tabGraph);
            tabControl.Items.Add(tabValueTable);

            // The single X axis shows time in seconds; every graph, the grid and the shade block
            // bind to XAxes[0], so it must be added before createGrid and
            // createPreTriggerShadeBlock run.
            CXAxe axe = new CXAxe() { axeCore = new CTPlusAxeCore(), axeName = "t", axeUnit = "s", axeScrollMode = TAxeScrollMode.EXTENDABLE };
            m_ctrlIGfWPFControl.XAxes.Add(axe);

            // Grid and shade block go into the background panel and must exist before
            // updateYAxesAndGraphs, because rebuildYAxes passes m_ctrlGrid to updateGrid and
            // repositions the shade block.
            m_ctrlPreTriggerShadeBlock = createPreTriggerShadeBlock(m_ctrlIGfWPFControl);
            m_ctrlGrid = createGrid(m_ctrlIGfWPFControl);

            m_ctrlDataLoggerNotReadyTextBlock = createNewNotReadyTextBlock();

            // Order matters: Y axes precede graphs because rebuildGraphs reads m_groupAxeList;
            // graphs precede updateDataLoggerState and updateValueTable, which walk m_graphDict.
            setXAxeToDefault();
            updateYAxesAndGraphs();
            updatePreTriggerShadeBlock();
            updateDataLoggerState();
            updateTitle();
            updateComment();
            updateValueTable();
            return tabControl;
        }

        TextBlock createNewNotReadyTextBlock()
        {
            TextBlock ctrlNotReadyTextBlock = new TextBlock()
            {
                FontSize = 14.0,
                Foreground = Brushes.Red,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(20.0),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // Added to the foreground panel so the message is drawn over the plot area where the
            // hidden graphs would be.
            m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(ctrlNotReadyTextBlock);
            return ctrlNotReadyTextBlock;
        }

        public void updateYAxes()
        {
            updateYAxesAndGraphs();
        }

        public void updateXAxe()
        {
            setXAxeToDefault();
        }

        public void updatePreTriggerTime()
        {
            updatePreTriggerShadeBlock();
        }

        /// <summary>
        /// Axes are rebuilt first since each new graph binds to the axis core of its group in
        /// m_groupAxeList.
        /// </summary>
        private void updateYAxesAndGraphs()
        {
                rebuildYAxes();
                rebuildGraphs();
        }

        private void updatePreTriggerShadeBlock()
        {
            // Cleared first so that, with no Y axes, the block keeps no binding to an axis that
            // has been removed.
            m_ctrlPreTriggerShadeBlock.yAxeCore = null;
            
            if (m_ctrlIGfWPFControl.YAxes.Count > 0)
            {
                m_ctrlPreTriggerShadeBlock.yAxeCore = m_ctrlIGfWPFControl.YAxes[0].axeCore;
                m_ctrlPreTriggerShadeBlock.startPoint = new Point(0.0, m_ctrlPreTriggerShadeBlock.yAxeCore.absoluteMin);
                // The block spans the whole Y range of the first axis and runs from 0 to the
                // pre-trigger time converted from milliseconds to seconds, e.g. preTriggerTime
                // 2500 gives an end X of 2.5 s.
                m_ctrlPreTriggerShadeBlock.endPoint = new Point(dataLoggerDataCore.preTriggerTime / 1000.0, m_ctrlPreTriggerShadeBlock.yAxeCore.absoluteMax);
            }
        }

        CGrid createGrid(CIGfWPF a_ctrlIGfWPFControl)
        {
            CGrid ctrlGrid = new CGrid();
            // Reads XAxes[0], so the X axis must already exist on the passed control; print relies
            // on this too after adding its own X axis.
            ctrlGrid.xAxeCore = a_ctrlIGfWPFControl.XAxes[0].axeCore;
            ctrlGrid.foreground = System.Windows.Media.Brushes.LightGray;
            a_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(ctrlGrid);
            return ctrlGrid;
        }

        void updateGrid(CIGfWPF a_ctrlIGfWPFControl, CGrid a_ctrlGrid)
        {
            // The grid follows the first Y axis only; with no Y axes its Y binding is cleared.
            a_ctrlGrid.yAxeCore = null;
            if (a_ctrlIGfWPFControl.YAxes.Count > 0)
            {
                a_ctrlGrid.yAxeCore = a_ctrlIGfWPFControl.YAxes[0].axeCore;
            }
        }

        private void rebuildYAxes()
        {
            m_ctrlIGfWPFControl.YAxes.Clear();
            m_groupAxeList.Clear();

            //assign axes to groups
            foreach (IBaseParameter data in dataLoggerDataCore.parameters)
            {
                // Every parameter must have an entry in parameterGroupsDict, otherwise the
                // dictionary lookup throws.
                int nGroupIndex = dataLoggerDataCore.parameterGroupsDict[data.id];

                // Only the first parameter met in a group decides the axis type for that whole
                // group.
                if (!m_groupAxeList.ContainsKey(nGroupIndex))
                {
                    if (data is IBaseValueParameter)
                    {
                        // The group's axis core is copied into a new core via createFromIAxeCore
                        // before it backs the on-screen axis.
                        m_groupAxeList.Add(nGroupIndex, new CYAxe(CAxeCore.createFromIAxeCore(dataLoggerDataCore.groupYAxeList[nGroupIndex])));
                    }
                    else
                    {
                        CAxeCore coreClone = CAxeCore.createFromIAxeCore(dataLoggerDataCore.groupYAxeList[nGroupIndex]);
                        // Non-value parameters get a fixed axis with an inverted screen direction,
                        // shown on the right with an arrow.
                        coreClone.inverseScreenDirection = true;
                        m_groupAxeList.Add(nGroupIndex, new CFixedYAxe(coreClone) { keepScalesSmall=false, isArrowVisible = true, yAxePlacement = TYAxePlacement.Right});
                    }
                }
            }

            HashSet<CYAxe> axeSet = new HashSet<CYAxe>();
            // create the group axes
            foreach (KeyValuePair<int, CYAxe> kvp in m_groupAxeList)
            {
                int nGroupIndex = kvp.Key;
                CYAxe axe = kvp.Value;

                // The axis at sorted position 1, i.e. the second-lowest group index, is moved to
                // the right side; the first stays at its default placement.
                if (m_groupAxeList.IndexOfValue(kvp.Value) == 1)
                {
                    axe.yAxePlacement = TYAxePlacement.Right;
                }
                m_ctrlIGfWPFControl.YAxes.Add(axe);
            }
            // The grid and shade block are rebound because the old axis cores they pointed to were
            // just cleared.
            updateGrid(m_ctrlIGfWPFControl, m_ctrlGrid);
            updatePreTriggerShadeBlock();
        }

        /// <summary>
        /// execute initially
        /// </summary>
        private void setXAxeToDefault()
        {
            // Without parameters the X axis is left as it is, so a previous range survives an
            // empty parameter list.
            if (dataLoggerDataCore.parameterCount <= 0)
            {
                return;
            }
            m_ctrlIGfWPFControl.XAxes[0].absoluteMin = 0.0;
            // maxTime is in milliseconds and the range has a floor of 0.1 s, e.g. maxTime 30000
            // gives 30 s, while maxTime 50 gives 0.05 and is raised to 0.1.
            m_ctrlIGfWPFControl.XAxes[0].absoluteRange = Math.Max(0.1, dataLoggerDataCore.maxTime / 1000.0);
            // Current and default views are set to the full absolute range so that resetting the
            // view returns to the whole recording.
            m_ctrlIGfWPFControl.XAxes[0].currentMin = m_ctrlIGfWPFControl.XAxes[0].absoluteMin;
            m_ctrlIGfWPFControl.XAxes[0].currentRange = m_ctrlIGfWPFControl.XAxes[0].absoluteRange;
            m_ctrlIGfWPFControl.XAxes[0].defaultMin = m_ctrlIGfWPFControl.XAxes[0].absoluteMin;
            m_ctrlIGfWPFControl.XAxes[0].defaultRange = m_ctrlIGfWPFControl.XAxes[0].absoluteRange;
            m_ctrlIGfWPFControl.XAxes[0].minimumRange = 0.01;
        }

        /// <summary>
        /// Refreshes all the values in the table
        /// </summary>
        private void updateValueTable()
        {
            // The array follows the order of the parameter list, not the dictionary, so table rows
            // match the parameter order.
            IGfWPF.CPointLineGraph[] graphArray = new IGfWPF.CPointLineGraph[dataLoggerDataCore.parameters.Count];
            for (int nGraphIndex = 0; nGraphIndex < dataLoggerDataCore.parameters.Count; nGraphIndex++)
            {
                graphArray[nGraphIndex] = m_graphDict[dataLoggerDataCore.parameters[nGraphIndex].id];
            }

            m_ctrlValueTableControl.refreshRows(graphArray);
        }

        public void updateDataLoggerState()
        {
            // Graphs are shown only in the Off state; in any other state they are hidden and the
            // message explains why.
            if (dataLoggerDataCore.dataLoggerState == DataLoggerState.Off)
            {
                foreach (CPointLineGraph graph in m_graphDict.Values)
                {
                    graph.Visibility = Visibility.Visible;
                }
                m_ctrlDataLoggerNotReadyTextBlock.Visibility = Visibility.Collapsed;
            }
            else 
            {
                foreach (CPointLineGraph graph in m_graphDict.Values)
                {
                    graph.Visibility = Visibility.Collapsed;
                }
                m_ctrlDataLoggerNotReadyTextBlock.Visibility = Visibility.Visible;

                // WaitTrigger gets its own text; every other non-Off state shows the logging-data
                // text.
                if (dataLoggerDataCore.dataLoggerState == DataLoggerState.WaitTrigger)
                {
                    m_ctrlDataLoggerNotReadyTextBlock.Text = CStaticLanguage.rm.getString("strWaitingForTrigger");
                }
                else
                {
                    m_ctrlDataLoggerNotReadyTextBlock.Text = CStaticLanguage.rm.getString("strLoggingData");
                }
            }
        }

        private void updateLanguages()
        {
            updateTitle();
            //parameters don't know changes in language, we have to take care here of changing the language
            foreach (IBaseParameter parameter in dataLoggerDataCore.parameters)
            {
                CPointLineGraph graph = m_graphDict[parameter.id];

                // Here graphName is set to the name alone, while rebuildGraphs appends the short
                // name when one is present.
                graph.graphName = parameter.name;
                if (String.IsNullOrEmpty(parameter.shortName))
                    graph.graphShortName = parameter.name;
                else
                    graph.graphShortName = parameter.shortName;
            }
            updateDataLoggerState();

            updateComment();
        }

        /// <summary>
        /// Returns the position of the Y axis whose core equals the graph's Y core, or -1 when none
        /// matches; print uses it to find the matching clone axis.
        /// </summary>
        private int getYAxeIndex(CAxeBoundGraphPanelContent a_axeBoundContent)
        {
            int result = 0;
            
            foreach (CYAxe axeCtrl in m_ctrlIGfWPFControl.YAxes)
            {
                if (axeCtrl.axeCore == a_axeBoundContent.yAxeCore)
                {
                    return result;
                }
                result++;
            }
            return -1;
        }

        private CShadeBlock createPreTriggerShadeBlock(CIGfWPF a_ctrlIGfWPFControl)
        {
            CShadeBlock ctrlPreTriggerShadeBlock = new CShadeBlock
            {
                xAxeCore = m_ctrlIGfWPFControl.XAxes[0].axeCore,
                startColor = Colors.FloralWhite,
                endColor = Colors.DarkSalmon
            };
            a_ctrlIGfWPFControl.backgroundMainGraphPanel.Children.Add(ctrlPreTriggerShadeBlock);

            return ctrlPreTriggerShadeBlock;
        }
        #region Graphic_Export_to_Clipboard_and_Printing

        public override Object getMinPrintSize()
        {
            return new Size(600.0, 300.0);
        }
        
        /// <summary>
        /// initial contribution to implement printing
        /// </summary>
        public override void print(Object a_graphics, Object a_Rect)
        {
            // The caller must pass a WPF DrawingContext and a Rect boxed as Object; other types
            // make the casts throw.
            DrawingContext dc = (DrawingContext)a_graphics;
            CIGfWPF ctrDataLoggerGraphControl = new CIGfWPF();
            ctrDataLoggerGraphControl.Width = ((Rect)a_Rect).Width;
            ctrDataLoggerGraphControl.Height = ((Rect)a_Rect).Height;

            ctrDataLoggerGraphControl.toolbar.Visibility = Visibility.Collapsed;
            // A new TextBlock is built with copied properties because a WPF element can have only
            // one parent; this assumes the on-screen title is a TextBlock, as updateTitle sets it.
            ctrDataLoggerGraphControl.titleElement = new TextBlock() { Text = ((TextBlock)(m_ctrlIGfWPFControl.titleElement)).Text, FontSize = ((TextBlock)(m_ctrlIGfWPFControl.titleElement)).FontSize, Margin = ((TextBlock)(m_ctrlIGfWPFControl.titleElement)).Margin, TextAlignment = ((TextBlock)(m_ctrlIGfWPFControl.titleElement)).TextAlignment };
            // A fixed-height spacer is put into the print copy's legend area.
            ctrDataLoggerGraphControl.legendAreaStackPanel.Children.Add(new Border() {Height = 50});

            ctrDataLoggerGraphControl.comment = dataLoggerDataCore.comment;

            // The print X axis copies the on-screen core, so it prints the currently shown time
            // window, with scrolling disabled.
            CXAxe axe = new CXAxe() { keepScalesSmall=false, axeCore = CTPlusAxeCore.createFromIAxeCore(m_ctrlIGfWPFControl.XAxes[0].axeCore), axeScrollMode = TAxeScrollMode.DISABLED };
            ctrDataLoggerGraphControl.XAxes.Add(axe);

            foreach (CYAxe yAxe in m_ctrlIGfWPFControl.YAxes)
            {
                CYAxe axeClone;
                if (yAxe is CFixedYAxe)
                {
                    // Fixed axes are rebuilt from their pure fixed core's items and step width,
                    // and the absolute and current ranges are copied across by hand.
                    CPureFixedAxeCore coreClone = (CPureFixedAxeCore)(yAxe.axeCore.pureAxeCore);
                    axeClone = new CFixedYAxe(coreClone.items,coreClone.stepWidth);
                    axeClone.axeScrollMode = TAxeScrollMode.DISABLED;

                    axeClone.absoluteMin = coreClone.absoluteMin;
                    axeClone.absoluteRange = coreClone.absoluteRange;
                    axeClone.currentMin = coreClone.currentMin;
                    axeClone.currentRange = coreClone.currentRange;
                    axeClone.minimumRange = coreClone.minimumRange;
                }
                else
                {
                    axeClone = new CYAxe();
                    axeClone.axeCore = CAxeCore.createFromIAxeCore(yAxe.axeCore);
                    axeClone.axeScrollMode = TAxeScrollMode.DISABLED;

                    axeClone.yAxePlacement = yAxe.yAxePlacement;
                    axeClone.keepScalesSmall=true;
                }
                // Clones are added in the same order as the on-screen axes, so the index found by
                // getYAxeIndex selects the matching clone.
                ctrDataLoggerGraphControl.YAxes.Add(axeClone);
            }

            updateGrid(ctrDataLoggerGraphControl, createGrid(ctrDataLoggerGraphControl));
            
            foreach (IBaseParameter parameter in dataLoggerDataCore.parameters)
            {
                //Search for assigned graph
                CPointLineGraph originalGraph = m_graphDict[parameter.id];
                CPointLineGraph graph = new CPointLineGraph();
                graph.legendItemType = typeof(CPointLineGraphSimpleLegendItem);

                graph.foreground = originalGraph.foreground;
                graph.drawPointColor = originalGraph.drawPointColor;
                graph.drawPointStyle = originalGraph.drawPointStyle;

                graph.dashStyle = originalGraph.dashStyle;
                graph.graphName = originalGraph.graphName;
                graph.graphShortName = originalGraph.graphShortName;

                // The print graph shares the on-screen graph's data core rather than copying the
                // samples.
                graph.dataCore = originalGraph.dataCore;

                graph.xAxeCore = axe.axeCore;
                graph.yAxeCore = ctrDataLoggerGraphControl.YAxes[getYAxeIndex(originalGraph)].axeCore;
                ctrDataLoggerGraphControl.foregroundMainGraphPanel.Children.Add(graph);
            }

            // The copy never enters a visual tree, so layout is forced by hand to the target size
            // before it can be drawn.
            ctrDataLoggerGraphControl.Measure(((Rect)a_Rect).Size);
            ctrDataLoggerGraphControl.Arrange(new Rect(((Rect)a_Rect).Size));
            ctrDataLoggerGraphControl.InvalidateVisual();
            ctrDataLoggerGraphControl.UpdateLayout();

                    // The brush draws the laid-out control unscaled from the top left, with the
                    // viewbox set to the target rectangle's size at the control's origin.
                    VisualBrush viewBrush = new VisualBrush(ctrDataLoggerGraphControl);
                    // Placement
                    viewBrush.Stretch = Stretch.None;
                    viewBrush.AlignmentX = AlignmentX.Left;
                    viewBrush.AlignmentY = AlignmentY.Top;
                    viewBrush.ViewboxUnits = BrushMappingMode.Absolute;
                    viewBrush.Viewbox = new Rect(((Rect)a_Rect).Size);
                    // Fills the target rectangle with the brush, which draws the laid-out copy at
                    // its own size.
                    dc.DrawRectangle(viewBrush, null, (Rect)a_Rect);
        }
        #endregion

        #region Language
        /// <summary>
        /// setLanguage
        /// </summary>
        public void setLanguage(string a_strLanguage)
        {
            // The graph control's language is set directly from the argument, while the tab
            // headers are filled only if they have been created.
            m_ctrlIGfWPFControl.language = a_strLanguage;
            CStaticLanguage.rm.setLanguage(a_strLanguage);
            if (m_ctrlGraphTabHeaderTextBlock != null)
            {
                m_ctrlGraphTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strGraph");
            }
            if (m_ctrlValueTableTabHeaderTextBlock != null)
            {
                m_ctrlValueTableTabHeaderTextBlock.Text = CStaticLanguage.rm.getString("strValueTable");
            }
            if (m_ctrlValueTableControl != null)
            {
                m_ctrlValueTableControl.setLanguage(a_strLanguage);
            }
            // Finishes with the title, graph names, state message and comment, which read the data
            // core and the resource manager.
            updateLanguages();
        }
        #endregion

        #region Data

        public void updatedData()
        {
            foreach (CPointLineGraph pointLineGraph in m_graphDict.Values)
            {
                // Each graph is told its data changed, then the table is refreshed from the same
                // graphs.
                pointLineGraph.dataUpdated();
            }
            updateValueTable();
        }
        #endregion
    
        #region Title

        public void updateTitle()
        {
            // A new TextBlock replaces the title element on each call instead of editing the old
            // one.
            m_ctrlIGfWPFControl.titleElement =  new TextBlock() { Text=dataLoggerDataCore.title, FontSize = 14.0, Margin = new Thickness(5.0), TextAlignment=TextAlignment.Center };
        }


        /// <summary>
        /// rebuild graphs
        /// order of yaxes and xaxes indicate wich component the graph belongs to
        /// </summary>
        public void rebuildGraphs()
        {
            // Old graphs are removed from the panel before the dictionary is cleared, so no stale
            // graph stays drawn.
            foreach (CPointLineGraph graphToClear in m_graphDict.Values)
            {
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Remove(graphToClear);
            }
            m_graphDict.Clear();

            foreach (IBaseParameter parameter in dataLoggerDataCore.parameters)
            {
                int nGroupIndex = dataLoggerDataCore.parameterGroupsDict[parameter.id];
                CPointLineGraph graph = new CPointLineGraph();

                // The data core lookup throws if the parameter id has no entry in dataCoreDict.
                graph.dataCore = dataLoggerDataCore.dataCoreDict[parameter.id];
                graph.fixedXFormatString = "0.000";
                if (parameter is IBaseValueParameter)
                {
                    // Only value parameters get a Y format, converted from their C-style format
                    // string; other graphs keep the default format.
                    graph.fixedYFormatString = CAnsiCFormatter.getNETFormatString(((IBaseValueParameter)parameter).formatConversion);
                }
                graph.Tag = parameter;

                graph.graphName = parameter.name;

                if (String.IsNullOrEmpty(parameter.shortName))
                    graph.graphShortName = parameter.name;
                else
                {
                    // With a short name, the long name becomes name plus short name, e.g. name
                    // "Flow" and short name "F" give "Flow F".
                    graph.graphName = graph.graphName + " " + parameter.shortName;
                    graph.graphShortName = parameter.shortName;
                }

                graph.xAxeCore = m_ctrlIGfWPFControl.XAxes[0].axeCore;
                graph.yAxeCore = m_groupAxeList[nGroupIndex].axeCore;
                System.Windows.Media.Color col = System.Windows.Media.Colors.Black;
                // The cast throws if a parameter does not implement IParameterLayout.
                int paramColor = ((IParameterLayout)parameter).defaultColor;
                if (paramColor != 0)
                {
                    // The int is split as ARGB from the high byte down, e.g. 0x80FF0000 gives
                    // alpha 128 and red 255; a value of 0 keeps black instead.
                    col = System.Windows.Media.Color.FromArgb((byte)((paramColor >> 24) & 0xff), (byte)((paramColor >> 16) & 0xff), (byte)((paramColor >> 8) & 0xff), (byte)(paramColor & 0xff));
                }
                graph.foreground = new SolidColorBrush(col);
                m_ctrlIGfWPFControl.foregroundMainGraphPanel.Children.Add(graph);
                m_graphDict.Add(parameter.id, graph);
            }
            // The table is refreshed here because it holds references to the graphs just replaced.
            updateValueTable();
        }
        #endregion

        #region Handlers

        /// <summary>
        /// The index counts X or Y axes of the on-screen control depending on the flag; minimum and
        /// maximum are in axis units.
        /// </summary>
        public void setAxeCurrentRangeCommandHandler(bool a_bYAxe, int a_nAxeIndex, double a_fMin, double a_fMax)
        {
            CAxeCore axeCore = null;
            if (a_bYAxe)
            {
                axeCore = m_ctrlIGfWPFControl.YAxes[a_nAxeIndex].axeCore;
            }
            else
            {
                axeCore = m_ctrlIGfWPFControl.XAxes[a_nAxeIndex].axeCore;
            }
            
            axeCore.currentMin = a_fMin;
            axeCore.currentRange = a_fMax - a_fMin;
            
            //client and underlying gui do not do the checks
            if (axeCore.currentRange < axeCore.minimumRange) axeCore.currentRange = axeCore.minimumRange;
            // E.g. absolute range 0 to 10, request -2 to 3 gives range 5, min is raised to 0, and
            // max 5 then fits, leaving 0 to 5.
            if (axeCore.currentMin < axeCore.absoluteMin) axeCore.currentMin = axeCore.absoluteMin;
            if (axeCore.currentMax > axeCore.absoluteMax) axeCore.currentRange = axeCore.absoluteMax - axeCore.currentMin;
        }
        #endregion
    
        #region Comment
        public void updateComment()
        {
            m_ctrlIGfWPFControl.comment = dataLoggerDataCore.comment;
        }
        #endregion
    }
}
