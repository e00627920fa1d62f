namespace IXRIRIO.SSGUIF
{
    /// <summary>
    /// How the line of a graph is drawn. Screen modules and log files give it as its number.
    /// </summary>
    public enum DashStyle
    {
        SOLID = 0,
        DASH = 1,
        DOT = 2,
        DASHDOT = 3,
        DASHDOTDOT = 4
    }
}
