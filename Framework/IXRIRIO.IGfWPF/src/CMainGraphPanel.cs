using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The panel of the graph area: each child (graph, grid) covers the whole area. Raises
    /// childrenChangedEvent when a child is added or removed.
    /// </summary>
    public class CMainGraphPanel : Panel
    {
        public event EventHandler<CGraphPanelChildEventArgs> childrenChangedEvent;

        protected override Size MeasureOverride(Size a_availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(a_availableSize);
            }
            return new Size(0.0, 0.0);
        }

        protected override Size ArrangeOverride(Size a_finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(a_finalSize));
            }
            return a_finalSize;
        }

        protected override void OnVisualChildrenChanged(DependencyObject a_added, DependencyObject a_removed)
        {
            base.OnVisualChildrenChanged(a_added, a_removed);
            childrenChangedEvent?.Invoke(this, new CGraphPanelChildEventArgs(a_added as UIElement, a_removed as UIElement));
        }
    }
}
