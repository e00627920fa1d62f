namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Where "zoom all" puts the visible part of an axis.
    /// </summary>
    public enum TAxeScrollMode
    {
        /// <summary>The whole absolute range is shown.</summary>
        EXTENDABLE,
        /// <summary>The visible range keeps its size and is moved to the end of the absolute range
        /// (the newest values of a time axis).</summary>
        RIGHT_MOST,
        /// <summary>The visible range stays as it is (a copy of an axis for printing).</summary>
        DISABLED
    }
}
