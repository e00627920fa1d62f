namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// One bar of a bar graph: its position on the x axis and its height.
    /// </summary>
    public struct TBarGraphValue
    {
        public double x { get; set; }
        public double y { get; set; }
    }
}
