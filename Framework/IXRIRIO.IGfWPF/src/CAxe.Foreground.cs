using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    public partial class CAxe
    {
        private Brush m_foreground = Brushes.Black;

        /// <summary>The brush of the axis line, marks and texts.</summary>
        public Brush Foreground
        {
            get { return m_foreground; }
            set { m_foreground = value; InvalidateVisual(); }
        }
    }
}
