namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A point in axis values.
    /// </summary>
    public struct TPoint
    {
        public TPoint(double a_fX, double a_fY)
        {
            x = a_fX;
            y = a_fY;
        }

        public double x { get; set; }
        public double y { get; set; }
    }
}
