namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The operating mode of the device.
    /// </summary>
    internal enum TOperatingMode
    {
        /// <summary>filling level of a tank</summary>
        MODE_FILLING_LEVEL = 0,
        /// <summary>flow rate</summary>
        MODE_FLOW_RATE = 1,
        /// <summary>flow rate with counter</summary>
        MODE_FLOW_RATE_COUNTER = 2,
        /// <summary>differential pressure</summary>
        MODE_PRESSURE_DIFF = 3,
        /// <summary>filling level of a tank on a truck</summary>
        MODE_FILLING_LEVEL_TRUCK = 4
    }
}
