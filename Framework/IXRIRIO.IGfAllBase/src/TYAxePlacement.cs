namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The side of the graph area a y axis is drawn on.
    /// </summary>
    public enum TYAxePlacement
    {
        Left,
        Right
    }
}
