namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The settings of an axis as plain values, without events (see CAxeCore for the axis that the
    /// graphs follow).
    /// </summary>
    public class CPureAxeCore : IAxeCore
    {
        public string axeName { get; set; } = "";
        public string axeUnit { get; set; } = "";
        public double absoluteMin { get; set; }
        public double absoluteRange { get; set; } = 100.0;
        public double currentMin { get; set; }
        public double currentRange { get; set; } = 100.0;
        public double defaultMin { get; set; }
        public double defaultRange { get; set; } = 100.0;
        public double minimumRange { get; set; }

        /// <summary>
        /// When true the axis runs against the screen's direction (a y axis with its minimum at
        /// the bottom).
        /// </summary>
        public bool inverseScreenDirection { get; set; }

        /// <summary>
        /// Shows the default range again.
        /// </summary>
        public void setToDefault()
        {
            currentMin = defaultMin;
            currentRange = defaultRange;
        }

        public double absoluteMax
        {
            get { return absoluteMin + absoluteRange; }
        }
    }
}
