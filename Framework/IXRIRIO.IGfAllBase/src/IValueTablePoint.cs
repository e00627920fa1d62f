namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A point as a value table shows it: an invisible point has no valid y value.
    /// </summary>
    public interface IValueTablePoint
    {
        double x { get; }
        double y { get; }
        bool isVisible { get; }
    }
}
