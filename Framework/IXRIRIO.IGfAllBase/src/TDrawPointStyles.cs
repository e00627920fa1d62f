namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// How a point-line graph draws its points. The pulse styles draw steps: the value holds until
    /// the next point (binary values and combo values alike).
    /// </summary>
    public enum TDrawPointStyles
    {
        /// <summary>Lines between the points, no marks.</summary>
        DRAW_STANDARD,
        /// <summary>Lines between the points and a mark on each point.</summary>
        DRAW_WITH_DRAW_POINTS,
        DRAW_PULSES_WITH_DRAW_POINTS_BINARY,
        DRAW_PULSES_NO_DRAW_POINTS_BINARY,
        DRAW_PULSES_WITH_DRAW_POINTS_COMBO,
        DRAW_PULSES_NO_DRAW_POINTS_COMBO,
        /// <summary>A mark on each point, no lines.</summary>
        DrawStarsOnly
    }
}
