namespace IXRIRIO.SSGUIF
{
    /// <summary>
    /// The pattern a line is drawn with; the names are those written to files (e.g. the trend
    /// viewer's "DashStyle" columns).
    /// </summary>
    public enum DashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }
}
