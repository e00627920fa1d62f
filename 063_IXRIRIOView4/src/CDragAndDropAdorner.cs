using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Shows the drag symbol above the main visual; the symbol follows the mouse through position.
    /// </summary>
    class CDragAndDropAdorner : Adorner
    {
        private UIElement m_visual;
        private Point m_position;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_visual">the visual object shown as drag symbol</param>
        /// <param name="a_adornedElement">the element whose adorner layer shows the symbol</param>
        public CDragAndDropAdorner(UIElement a_visual, UIElement a_adornedElement)
            : base(a_adornedElement)
        {
            m_visual = a_visual;
            // the symbol must not catch the mouse, or the drop target below would never see it
            IsHitTestVisible = false;
            AddVisualChild(m_visual);
        }

        /// <summary>
        /// The mouse position relative to the adorned element; setting it moves the symbol.
        /// </summary>
        public Point position
        {
            get
            {
                return m_position;
            }
            set
            {
                m_position = value;
                InvalidateArrange();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int a_nIndex)
        {
            return m_visual;
        }

        protected override Size MeasureOverride(Size a_constraint)
        {
            m_visual.Measure(a_constraint);
            return m_visual.DesiredSize;
        }

        protected override Size ArrangeOverride(Size a_finalSize)
        {
            // the symbol sits right below the mouse pointer
            m_visual.Arrange(new Rect(m_position, m_visual.DesiredSize));
            return a_finalSize;
        }
    }
}
