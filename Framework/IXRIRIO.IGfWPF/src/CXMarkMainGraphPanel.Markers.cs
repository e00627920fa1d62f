using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    public partial class CXMarkMainGraphPanel
    {
        /// <summary>The x markers (the user's marks of x values) on the panel.</summary>
        public IList<CXMarker> xMarkers
        {
            get { return Children.OfType<CXMarker>().ToList(); }
        }

        public void clearXMarkers()
        {
            foreach (CXMarker marker in xMarkers)
            {
                Children.Remove(marker);
            }
        }

        /// <summary>The graphs' data changed: the graphs and markers draw again.</summary>
        public void updatedGraphData()
        {
            foreach (UIElement child in Children)
            {
                child.InvalidateVisual();
            }
        }
    }
}
