using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Bars (a histogram) in the current ranges of its axes: each value is a bar at its x, as
    /// high as its y, filled with the foreground and outlined with borderPen.
    /// </summary>
    public class CBarGraph : CGraph, IValueTableGraph
    {
        private const double BAR_WIDTH = 0.8;

        private CBarGraphData m_barGraphData = new CBarGraphData();

        public CBarGraph()
        {
            m_barGraphData.values.CollectionChanged += values_CollectionChanged;
        }

        /// <summary>The bars; a change draws the graph again.</summary>
        public ObservableCollection<TBarGraphValue> values
        {
            get { return m_barGraphData.values; }
        }

        /// <summary>The bars and their border colour as data; the graph shows that data's bars.</summary>
        public CBarGraphData barGraphData
        {
            get { return m_barGraphData; }
            set
            {
                m_barGraphData.values.CollectionChanged -= values_CollectionChanged;
                m_barGraphData = value;
                m_barGraphData.values.CollectionChanged += values_CollectionChanged;
                borderPen = new Pen(new SolidColorBrush(CColorText.toColor(value.borderColor, Colors.Black)), 1.0);
                InvalidateVisual();
            }
        }

        public Pen borderPen { get; set; } = new Pen(Brushes.Black, 1.0);

        public int pointCount
        {
            get { return values.Count; }
        }

        public IValueTablePoint getPoint(int a_nIndex)
        {
            return values[a_nIndex];
        }

        private void values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            if (!canDraw)
            {
                return;
            }
            foreach (TBarGraphValue value in values)
            {
                Point topLeft = toScreen(value.x - BAR_WIDTH / 2.0, value.y);
                Point bottomRight = toScreen(value.x + BAR_WIDTH / 2.0, 0.0);
                a_drawingContext.DrawRectangle(foreground, borderPen, new Rect(topLeft, bottomRight));
            }
        }
    }
}
