using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CAxeBoundText
    {
        public FontFamily fontFamily { get; set; } = new FontFamily("Segoe UI");
        public double fontSize { get; set; } = 12.0;
        public FontStyle fontStyle { get; set; } = FontStyles.Normal;
        public Brush foreground { get; set; } = Brushes.Black;

        /// <summary>The text, its place and tool tip as data; setting it takes them over.</summary>
        public CAxeBoundTextData axeBoundTextData
        {
            set
            {
                text = value.text;
                // The point stays in axis values and is turned into screen coordinates only when
                // drawn.
                point = new Point(value.point.x, value.point.y);
                anchorBottom = value.anchorBottom;
                rotationAngle = value.rotationAngle;
                avoidClipping = value.avoidClipping;
                // An empty text sets no tool tip at all, so no empty tool tip pops up.
                ToolTip = string.IsNullOrEmpty(value.toolTip) ? null : value.toolTip;
            }
        }
    }
}
