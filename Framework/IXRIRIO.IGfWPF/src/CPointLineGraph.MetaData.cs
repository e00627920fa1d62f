using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CPointLineGraph
    {
        /// <summary>How the points are drawn, as data; setting it takes it over.</summary>
        public CPointLineGraphMetaData pointLineGraphMetaData
        {
            set
            {
                drawPointColor = CColorText.toColor(value.drawPointColor, Colors.Black);
                drawPointStyle = value.drawPointStyle;
            }
        }

        /// <summary>How the line is drawn, as data; setting it takes it over.</summary>
        public CLineGraphMetaData lineGraphMetaData
        {
            set { dashStyle = value.dashStyle; }
        }
    }
}
