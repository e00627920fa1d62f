using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A graph control: title and tool bar at the top, the graph area with the y scales beside it
    /// (left or right, as each axis is placed) and the x scales below it, and a legend area on the
    /// right. The graph area shows the background panel (grids) under the foreground panel
    /// (graphs); a graph added to the foreground panel with a legendItemType gets a legend item of
    /// that class in the legend area. Its resources "LineGraphImage" and "ValueTableImage" are
    /// icons of a graph and of a value table.
    /// </summary>
    public partial class CIGfWPF : UserControl
    {
        private readonly Grid m_rootGrid = new Grid();
        private readonly ContentControl m_titleContent = new ContentControl();
        private readonly StackPanel m_leftYAxesPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private readonly StackPanel m_rightYAxesPanel = new StackPanel() { Orientation = Orientation.Horizontal };
        private readonly StackPanel m_xAxesPanel = new StackPanel();
        private readonly Grid m_graphArea = new Grid() { ClipToBounds = true };
        private readonly ColumnDefinition m_legendColumn = new ColumnDefinition() { Width = GridLength.Auto };
        private readonly Dictionary<CGraph, UIElement> m_legendItems = new Dictionary<CGraph, UIElement>();
        private CXMarkMainGraphPanel m_foregroundMainGraphPanel;

        public CIGfWPF()
        {
            // Both icons are frozen drawings shared through the resources.
            Resources["LineGraphImage"] = createImage(Geometry.Parse("M 0,14 L 4,6 L 8,10 L 15,2"));
            Resources["ValueTableImage"] = createImage(Geometry.Parse("M 1,1 H 15 V 15 H 1 Z M 1,5 H 15 M 1,10 H 15 M 6,1 V 15"));

            XAxes = new ObservableCollection<CXAxe>();
            YAxes = new ObservableCollection<CYAxe>();
            XAxes.CollectionChanged += axes_CollectionChanged;
            YAxes.CollectionChanged += axes_CollectionChanged;
            toolbar = new CIGfToolBar();
            toolbar.zoomAllEvent += toolbar_zoomAllEvent;
            toolbar.zoomDefaultEvent += toolbar_zoomDefaultEvent;
            legendAreaStackPanel = new StackPanel() { Margin = new Thickness(4, 0, 4, 0) };
            backgroundMainGraphPanel = new CMainGraphPanel();
            // The background panel is added before the foreground setter adds its panel, so grids
            // lie under the graphs.
            m_graphArea.Children.Add(backgroundMainGraphPanel);
            foregroundMainGraphPanel = new CXMarkMainGraphPanel();

            // The rows are title, tool bar, graph area (stretching) and x scales.
            m_rootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            m_rootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            m_rootGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.0, GridUnitType.Star) });
            m_rootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // The columns are left y scales, graph area (stretching), right y scales and legend.
            m_rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            m_rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });
            m_rootGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            m_rootGrid.ColumnDefinitions.Add(m_legendColumn);
            place(m_titleContent, 0, 0, 4);
            place(toolbar, 1, 0, 4);
            place(m_leftYAxesPanel, 2, 0, 1);
            // The graph area clips, so lines drawn beyond the axis ranges stay inside the border.
            place(new Border() { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = m_graphArea }, 2, 1, 1);
            place(m_rightYAxesPanel, 2, 2, 1);
            place(legendAreaStackPanel, 2, 3, 1);
            place(m_xAxesPanel, 3, 1, 1);
            Content = m_rootGrid;
        }

        public ObservableCollection<CXAxe> XAxes { get; private set; }

        public ObservableCollection<CYAxe> YAxes { get; private set; }

        public CIGfToolBar toolbar { get; private set; }

        public StackPanel legendAreaStackPanel { get; private set; }

        public CMainGraphPanel backgroundMainGraphPanel { get; private set; }

        public CXMarkMainGraphPanel foregroundMainGraphPanel
        {
            get { return m_foregroundMainGraphPanel; }
            set
            {
                // The old panel is unhooked, removed, and stripped of its legend items before the
                // new one is attached.
                if (m_foregroundMainGraphPanel != null)
                {
                    m_foregroundMainGraphPanel.childrenChangedEvent -= foregroundMainGraphPanel_childrenChangedEvent;
                    m_graphArea.Children.Remove(m_foregroundMainGraphPanel);
                    foreach (UIElement child in m_foregroundMainGraphPanel.Children)
                    {
                        removeLegendItem(child as CGraph);
                    }
                }
                m_foregroundMainGraphPanel = value;
                m_foregroundMainGraphPanel.childrenChangedEvent += foregroundMainGraphPanel_childrenChangedEvent;
                m_graphArea.Children.Add(m_foregroundMainGraphPanel);
                // The event is hooked only now, so graphs already in the new panel get their
                // legend items here.
                foreach (UIElement child in m_foregroundMainGraphPanel.Children)
                {
                    addLegendItem(child as CGraph);
                }
            }
        }

        public UIElement titleElement
        {
            get { return m_titleContent.Content as UIElement; }
            set { m_titleContent.Content = value; }
        }

        public GridLength legendAreaWidth
        {
            get { return m_legendColumn.Width; }
            set { m_legendColumn.Width = value; }
        }

        /// <summary>
        /// The language of the tool bar's texts (e.g. "deu", "eng").
        /// </summary>
        public string language
        {
            // There is no getter; the language goes straight to the tool bar.
            set { toolbar.setLanguage(value); }
        }

        private void place(UIElement a_element, int a_nRow, int a_nColumn, int a_nColumnSpan)
        {
            Grid.SetRow(a_element, a_nRow);
            Grid.SetColumn(a_element, a_nColumn);
            Grid.SetColumnSpan(a_element, a_nColumnSpan);
            m_rootGrid.Children.Add(a_element);
        }

        private static DrawingImage createImage(Geometry a_geometry)
        {
            DrawingImage image = new DrawingImage(new GeometryDrawing(null, new Pen(Brushes.DarkBlue, 1.5), a_geometry));
            // Freezing makes the drawing unchangeable, which lets it be shared across threads.
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The scales are placed anew whenever an axis comes or goes: x scales below the graph area,
        /// y scales on their side, the first one next to the graph area.
        /// </summary>
        private void axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The scale panels are rebuilt from the whole collections on every change, whatever
            // its kind.
            m_xAxesPanel.Children.Clear();
            m_leftYAxesPanel.Children.Clear();
            m_rightYAxesPanel.Children.Clear();
            foreach (CXAxe xAxe in XAxes)
            {
                m_xAxesPanel.Children.Add(xAxe);
            }
            foreach (CYAxe yAxe in YAxes)
            {
                if (yAxe.yAxePlacement == TYAxePlacement.Left)
                {
                    // Inserting at 0 keeps the first left axis next to the graph area. For
                    // example, left axes A then B end up as B, A from left to right.
                    m_leftYAxesPanel.Children.Insert(0, yAxe);
                }
                else
                {
                    m_rightYAxesPanel.Children.Add(yAxe);
                }
            }
        }

        private void toolbar_zoomAllEvent(object sender, EventArgs e)
        {
            // The x axes take part only while x is not locked.
            zoomMax(!toolbar.isXLocked);
        }

        private void foregroundMainGraphPanel_childrenChangedEvent(object sender, CGraphPanelChildEventArgs e)
        {
            // Removing before adding lets a replace event, with both set, swap the item. A null
            // side is ignored.
            removeLegendItem(e.removed as CGraph);
            addLegendItem(e.added as CGraph);
        }

        private void addLegendItem(CGraph a_graph)
        {
            if (a_graph == null || a_graph.legendItemType == null)
            {
                return;
            }
            // legendItemType needs a public constructor that takes the graph, or Activator throws.
            UIElement legendItem = (UIElement)Activator.CreateInstance(a_graph.legendItemType, a_graph);
            // The item is kept by graph so that removeLegendItem can find it again.
            m_legendItems[a_graph] = legendItem;
            legendAreaStackPanel.Children.Add(legendItem);
        }

        private void removeLegendItem(CGraph a_graph)
        {
            UIElement legendItem;
            if (a_graph != null && m_legendItems.TryGetValue(a_graph, out legendItem))
            {
                legendAreaStackPanel.Children.Remove(legendItem);
                m_legendItems.Remove(a_graph);
            }
        }
    }
}
