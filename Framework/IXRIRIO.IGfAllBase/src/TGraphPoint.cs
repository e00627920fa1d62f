namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A point of a graph. An invisible point marks a gap: the line is broken there and its y value
    /// is not valid.
    /// </summary>
    public struct TGraphPoint : IValueTablePoint
    {
        public double x { get; set; }
        public double y { get; set; }
        public bool isVisible { get; set; }
    }
}
