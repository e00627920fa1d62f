using IXRIRIO.CommonWPFControls;
using IXRIRIO.IGfWPF;
using IXRIRIO.IGfAllBase;
using IXRIRIO.TermResolver;
using IXRIRIO.TrovisCommonSIF;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// All SIF user interface data like reference controls, buttons, labels etc. are defined here. 
    /// 
    /// Please notice that the base class CBaseSifWPFGUI used in the class does the following things: 
    /// - It creates itself a panel, on which the user interface can arrange controls.
    /// - It provides you with a minimum size, which is equal to the minimum size of the panel. 
    /// - It moves itself to the control reference group, which is given when the panel is initialized. 
    /// 
    /// Normally the programmer must only define the user interface in the 'createGui' and the 'updateGui' methods. 
    /// In these methods he has simply to create controls one time, arrange them and set the minimum size of base panel. 
    /// Each time an update event is fired, the the CUserInterfaceBuilder calls in this class given update method one time. The
    /// user interface should be updated (mountains of memory and CPU time) only the event were fired, i.e. an object in the data
    /// logic changes. 
    /// 
    /// To accomplish this behaviour it is important to notice that both methods are not called by the user of this class.
    /// This update and initialize logic is part of the GUI-interface of the program.
    /// </summary>
    // 
    // IXRIRIO SIF Composer specific XML tags for this code module -- DO NOT CHANGE
    // <refNamespace name="GUIBaseFramework" />
    //
    class CReportSif_WPFGUI : CBaseSifWPFGui<CReportSif>, IReportSIF_GUI
    {
        public override object getMinPrintSize()
        {
            // Builds a separate tree with the same three sections as the screen view; nothing is
            // shared with the on-screen controls.
            DockPanel panel = new DockPanel();

            // reportView
            Border borderReportView = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600,
                MinHeight = 30
            };
            DockPanel.SetDock(borderReportView, Dock.Top);

            CReportOverview oReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            borderReportView.Child = oReportOverview.createView();
            oReportOverview.updateOverview(dataCore.reports);

            panel.Children.Add(borderReportView);

            // reportViewDescription
            CMultiGraphManagerControl ctrlReportView = new CMultiGraphManagerControl();
            Border borderReportViewDescription = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600,
                MinHeight = 100,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Child = ctrlReportView
            };

			ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable, new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver), dataCore.ReportViewLinkResolver, dataCore.ModuleDirectory);

            DockPanel.SetDock(borderReportViewDescription, Dock.Top);
            panel.Children.Add(borderReportViewDescription);

            // reportDiagram
            Border borderReportView2 = new Border
            {
                Margin = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black
            };

            CReportDiagramView ctrlReportDiagram = new CReportDiagramView();
            borderReportView2.Child = ctrlReportDiagram.createDiagram(dataCore);
            panel.Children.Add(borderReportView2);
            // The toolbar is collapsed only after the diagram is built, because createDiagram
            // creates it.
            ctrlReportDiagram.DiagramViewCtrl.toolbar.Visibility = Visibility.Collapsed;

            // The panel is measured without limits, so its desired size reflects the child
            // borders built above.
            panel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return panel.DesiredSize;
        }

        /// <summary>
        /// a_graphics must be a DrawingContext and a_Rect a Rect; any other type makes the casts
        /// throw.
        /// </summary>
        public override void print(object a_graphics, object a_Rect)
        {
            // Draws the report into the given context, scaled to fit a_Rect.
            DrawingContext drawingContext = (DrawingContext)a_graphics;
            Rect rect = (Rect)a_Rect;

            DockPanel panel = new DockPanel();

            // reportView
            Border borderReportView = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600,
                MinHeight = 30
            };
            DockPanel.SetDock(borderReportView, Dock.Top);

            CReportOverview oReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            borderReportView.Child = oReportOverview.createView();
            oReportOverview.updateOverview(dataCore.reports);

            panel.Children.Add(borderReportView);

            // reportViewDescription
            CMultiGraphManagerControl ctrlReportView = new CMultiGraphManagerControl();
            Border borderReportViewDescription = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.White,
                MinWidth = 600,
                MinHeight = 100,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Child = ctrlReportView
            };

            ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable, new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver), dataCore.ReportViewLinkResolver, dataCore.ModuleDirectory);

            DockPanel.SetDock(borderReportViewDescription, Dock.Top);
            panel.Children.Add(borderReportViewDescription);

            // reportDiagram
            Border borderReportView2 = new Border
            {
                Margin = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black
            };

            CReportDiagramView ctrlReportDiagram = new CReportDiagramView();

            {
                // A fresh diagram is built instead of reusing the screen one, because one WPF
                // element cannot sit in two visual trees.
                CIGfWPF diagram2 = new CIGfWPF();
                diagram2.toolbar.Visibility = Visibility.Collapsed;

                // Title
                TextBlock titleElement = new TextBlock()
                {
                    Text = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).Text,
                    FontSize = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).FontSize,
                    Margin = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).Margin,
                    TextAlignment = ((TextBlock)m_ReportDiagramView.DiagramViewCtrl.titleElement).TextAlignment
                };
                diagram2.titleElement = titleElement;

                // Legend items
                diagram2.legendAreaStackPanel.Children.Add(new Border() { Height = 50 });

                // X axis
                CXAxe xAxis = new CXAxe();
                xAxis.keepScalesSmall = false;
                // The axis core is copied from the screen axis, so the printed diagram keeps the
                // current scale without moving the live one.
                xAxis.axeCore = CAxeCore.createFromIAxeCore(m_ReportDiagramView.DiagramViewCtrl.XAxes[0].axeCore);
                // Scrolling is switched off because a printed page cannot scroll.
                xAxis.axeScrollMode = TAxeScrollMode.DISABLED;
                diagram2.XAxes.Add(xAxis);

                // Y axes
                foreach (CYAxe yAxis in m_ReportDiagramView.DiagramViewCtrl.YAxes)
                {
                    CYAxe newYaxis = new CYAxe();
                    newYaxis.axeCore = CAxeCore.createFromIAxeCore(yAxis.axeCore);
                    newYaxis.axeScrollMode = TAxeScrollMode.DISABLED;
                    newYaxis.yAxePlacement = yAxis.yAxePlacement;
                    newYaxis.keepScalesSmall = true;
                    diagram2.YAxes.Add(newYaxis);
                }

                // Add graphs
                var parameters = dataCore.DiagramViewListAxisParameter[0].Values;
                // Counts across both loops so it walks the on-screen graphs flat, e.g. two
                // parameters and three active reports give indices 0 to 5.
                int iGraphCount = 0;
                foreach (CDiagramParameter parameter in parameters)
                {
                    for (int i = 0; i < dataCore.ActiveReportsCount; i++)
                    {
                        // Relies on the on-screen graph panel holding one graph per parameter and
                        // active report, in this same order; with fewer children the index runs
                        // past the end and throws.
                        CPointLineGraph oldGraph = (CPointLineGraph)m_ReportDiagramView.DiagramViewCtrl.foregroundMainGraphPanel.Children[iGraphCount];

                        CPointLineGraph newGraph = new CPointLineGraph();
                        newGraph.legendItemType = typeof(CPointLineGraphSimpleLegendItem);
                        newGraph.foreground = oldGraph.foreground;
                        newGraph.drawPointColor = oldGraph.drawPointColor;
                        newGraph.drawPointStyle = oldGraph.drawPointStyle;
                        newGraph.dashStyle = oldGraph.dashStyle;
                        newGraph.graphName = oldGraph.graphName;
                        newGraph.graphShortName = oldGraph.graphShortName;

                        // The data core is shared with the on-screen graph, so the printed curves
                        // show the same points.
                        newGraph.dataCore = oldGraph.dataCore;
                        newGraph.xAxeCore = xAxis.axeCore;
                        // Each copy is bound to the printed Y axis at the same index as the
                        // original's, so the axes must be copied before the graphs.
                        newGraph.yAxeCore = diagram2.YAxes[m_ReportDiagramView.getYAxeIndex(oldGraph)].axeCore;

                        diagram2.foregroundMainGraphPanel.Children.Add(newGraph);

                        iGraphCount++;
                    }
                }

                borderReportView2.Child = diagram2;
                panel.Children.Add(borderReportView2);
            }

            // The panel is sized to the target rectangle and laid out by hand, because it is never
            // shown in a window and would otherwise have no size.
            panel.Width = rect.Width;
            panel.Height = rect.Height;
            panel.Measure(rect.Size);
            panel.Arrange(new Rect(rect.Size));
            panel.InvalidateVisual();      // Zeichnung erzwingen
            // UpdateLayout finishes the layout synchronously so the brush below captures a drawn
            // tree.
            panel.UpdateLayout();          // Zeichnung erzwingen

            // The Viewbox scales the panel to fit the rectangle while keeping its aspect ratio.
            Viewbox oShowScale = new Viewbox();
            oShowScale.Width = rect.Width;
            oShowScale.Height = rect.Height;
            oShowScale.Child = panel;

            VisualBrush myBrush = new VisualBrush(oShowScale);
            myBrush.Stretch = Stretch.None;
            myBrush.AlignmentX = AlignmentX.Left;
            myBrush.AlignmentY = AlignmentY.Top;
            // With absolute units the brush Viewbox is the print rectangle's size at the content
            // origin, so the content is not stretched again and stays anchored top left.
            myBrush.ViewboxUnits = BrushMappingMode.Absolute;

            myBrush.Viewbox = new Rect(rect.Size);
            drawingContext.DrawRectangle(myBrush, null, rect);
        }

        /// <summary>
        /// The GUI control referent createView, updateView must hold a reference to a control, which visualizes the 
        /// content of this control framework. In the SIF IXRIRIO framework this control is used to place it into a GUI element
        /// </summary>
        CMultiGraphManagerControl m_ctrlReportView;
		CReportOverview m_ReportOverview;
        CReportDiagramView m_ReportDiagramView;
        CBaseValueResolver m_valueResolver;

        public CReportSif_WPFGUI()
        {
        }

        /// <summary>
        /// Update GUI language for controls in reportView and reportDiagram
        /// </summary>
        public void updateLanguage(String a_strLanguage)
        {
            // The null checks let a language change arrive before the GUI has been created.
            if (m_ctrlReportView != null)
                m_ctrlReportView.rebuildContent();

            if (m_ReportDiagramView != null)
            {
                m_ReportDiagramView.DiagramViewCtrl.language = a_strLanguage;
				// Raises an update event so the diagram is redrawn in the new language.
				this.dataCore.WM_UpdateEvent(EventArgs.Empty, this.dataCore);
			}
		}

		public void updateOverview(ObservableCollection<CReportData> a_reports)
		{
			// Throws if called before createGuiObject has created m_ReportOverview.
			m_ReportOverview.updateOverview(a_reports);
		}

		public void updateReportView()
		{
			// On the first call the resolver is created and the table loaded; later calls only
			// refresh the content already loaded.
			if (m_valueResolver == null)
			{
				m_valueResolver = new CBaseValueResolver(dataCore.ReportViewDataModel.rm, dataCore.ReportViewLinkResolver);
				// m_ctrlReportView must already exist, so this must not run before
				// createGuiObject.
				m_ctrlReportView.loadFromDataModel(dataCore.ReportViewDataModel.mainTable, m_valueResolver, dataCore.ReportViewLinkResolver, dataCore.ModuleDirectory);
			}
			else
				m_ctrlReportView.updateContent();
		}

        /// <summary>
        /// Update GUI in reportDiagram
        /// </summary>
        /// <param name="a_tableOfCurrentReportIndex">stores active report indices</param>
        public void updateDiagramView(int[] a_tableOfCurrentReportIndex)
        {
            // Needs createGuiObject to have run first.
            m_ReportDiagramView.updateDiagramView(a_tableOfCurrentReportIndex);
        }

        /// <summary>
        /// hide all scales except the primary one
        /// </summary>
        public void resetDiagramView()
        {
            foreach (CYAxe yaxis in m_ReportDiagramView.DiagramViewCtrl.YAxes)
            {
                yaxis.Visibility = Visibility.Collapsed;
            }
            // Assumes at least one Y axis exists; index 0 is kept visible as the primary scale.
            m_ReportDiagramView.DiagramViewCtrl.YAxes[0].Visibility = Visibility.Visible;
        }
        ////////////////////////////////////////////////////////////////////////////////////
        // ReportSif GUI for reportView
        ////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Initial creation and layout of WPF GUI-Elements of reportView, reportDiagram.
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement createGuiObject()
        {
            // The order of adding matters: the two borders docked to the top stack first, and the
            // diagram, added last, fills the remaining space.
            DockPanel returnElement = new DockPanel();

            // Overview
            m_ReportOverview = new CReportOverview(dataCore, dataCore.ModuleDirectory);
            Border borderReportView = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.LightGray,
                MinWidth = 600,
                MinHeight = 30,
                Child = m_ReportOverview.createView()
            };
            DockPanel.SetDock(borderReportView, Dock.Top);
            returnElement.Children.Add(borderReportView);

            // Report view
            m_ctrlReportView = new CMultiGraphManagerControl
            {
                appRemoteControl = dataCore.applicationRemoteControl
            };

            Border borderReportViewDescription = new Border
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Background = Brushes.LightGray,
                MinWidth = 600,
                MinHeight = 100,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Child = m_ctrlReportView
            };

			DockPanel.SetDock(borderReportViewDescription, Dock.Top);
			returnElement.Children.Add(borderReportViewDescription);

            // reportDiagram
            Border borderReportView2 = new Border
            {
                Margin = new Thickness(5),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black
            };

            m_ReportDiagramView = new CReportDiagramView();
            borderReportView2.Child = m_ReportDiagramView.createDiagram(dataCore);
            returnElement.Children.Add(borderReportView2);

            // A scroll viewer is used because the stacked minimum heights can exceed the space
            // available.
            ScrollViewer scroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = returnElement
            };
            
            return scroll;
		}
	}
}
