using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CGrid
    {
        /// <summary>Colour and lines of the grid, as data; setting it takes them over.</summary>
        public CGridMetaData gridMetaData
        {
            set
            {
                foreground = new SolidColorBrush(CColorText.toColor(value.color, Colors.LightGray));
                showXGrid = value.showXGrid;
                showYGrid = value.showYGrid;
            }
        }
    }
}
