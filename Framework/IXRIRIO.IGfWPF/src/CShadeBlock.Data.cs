using System.Windows;
using System.Windows.Media;
using IXRIRIO.IGfAllBase;

namespace IXRIRIO.IGfWPF
{
    public partial class CShadeBlock
    {
        /// <summary>Points and colours as data; setting it takes them over (a block with no width or height is a line).</summary>
        public CShadeBlockData shadeBlockData
        {
            set
            {
                startPoint = new Point(value.startPoint.x, value.startPoint.y);
                endPoint = new Point(value.endPoint.x, value.endPoint.y);
                startColor = CColorText.toColor(value.startColor, Colors.LightGray);
                endColor = CColorText.toColor(value.endColor, startColor);
                colorAngle = value.colorAngle;
                isLine = startPoint.X == endPoint.X || startPoint.Y == endPoint.Y;
            }
        }
    }
}
