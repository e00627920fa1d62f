namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// One bar of a bar graph: its position on the x axis and its height.
    /// </summary>
    public struct TBarGraphValue : IValueTablePoint
    {
        public double x { get; set; }
        public double y { get; set; }

        /// <summary>A bar is always shown.</summary>
        public bool isVisible
        {
            get { return true; }
        }
    }
}
