namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A text placed at a point in axis values: above the point (anchorBottom) or below it, turned
    /// by rotationAngle degrees; with avoidClipping it is moved inside the graph area.
    /// </summary>
    public class CAxeBoundTextData
    {
        public string text { get; set; } = "";
        public string toolTip { get; set; } = "";
        public TPoint point { get; set; }
        public bool anchorBottom { get; set; }
        public double rotationAngle { get; set; }
        public bool avoidClipping { get; set; }
    }
}
