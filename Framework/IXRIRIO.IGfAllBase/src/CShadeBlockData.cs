namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A rectangle between two points in axis values, filled with a colour gradient from
    /// startColor to endColor in the direction colorAngle (degrees: 0 left to right, 90 bottom to
    /// top); colours as text, as IGraphMetaData.color.
    /// </summary>
    public class CShadeBlockData
    {
        public TPoint startPoint { get; set; }
        public TPoint endPoint { get; set; }
        public string startColor { get; set; } = "";
        public string endColor { get; set; } = "";
        public double colorAngle { get; set; }
    }
}
