namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Wrapper class containing medium data. Used to bind the data to GUI controls.
    /// </summary>
    public class CMediumDataRow
    {
        /// <summary>
        /// The name of the medium.
        /// </summary>
        public string mediumName { get; set; }
        /// <summary>
        /// The minimum operating pressure.
        /// </summary>
        public string mediumPressure { get; set; }
        /// <summary>
        /// The liquid density.
        /// </summary>
        public string mediumLiquidDensity { get; set; }
    }
}
