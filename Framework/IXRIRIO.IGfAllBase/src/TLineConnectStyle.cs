namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// How a line graph joins two points: a straight line, or a step (the value holds until the
    /// next point).
    /// </summary>
    public enum TLineConnectStyle
    {
        DIRECT,
        STEPS
    }
}
