using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CGraph : IAxeBound
    {
        IAxeCore IAxeBound.xAxeCore
        {
            get { return xAxeCore; }
            // The stored core is what CAxeCore.getSharedAxeCore returns for the given one, not
            // necessarily the given object.
            set { xAxeCore = CAxeCore.getSharedAxeCore(value); }
        }

        IAxeCore IAxeBound.yAxeCore
        {
            get { return yAxeCore; }
            set { yAxeCore = CAxeCore.getSharedAxeCore(value); }
        }

        private IGraphMetaData m_graphMetaData = new CGraphMetaData();

        /// <summary>
        /// Names, formats, colour and visibility of the graph as data; setting it takes them over.
        /// </summary>
        public IGraphMetaData graphMetaData
        {
            get { return m_graphMetaData; }
            set
            {
                // The getter returns this same object, while the graph's own properties hold
                // copies taken at this point.
                m_graphMetaData = value;
                graphName = value.graphName;
                graphShortName = value.graphShortName;
                fixedXFormatString = value.fixedXFormatString;
                fixedYFormatString = value.fixedYFormatString;
                // Black is passed as the fallback colour for a colour text.
                foreground = new SolidColorBrush(CColorText.toColor(value.color, Colors.Black));
                // Collapsed rather than Hidden, so the graph takes no layout space, and
                // zoomAllAxesToContent with a_bOnlyVisible skips it.
                Visibility = value.isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
