namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The ranges of an axis: the absolute range holds all values, the current range is the part
    /// shown, the default range the part shown after a reset.
    /// </summary>
    public interface IAxeCore
    {
        string axeName { get; }
        string axeUnit { get; }
        double absoluteMin { get; }
        double absoluteRange { get; }
        double currentMin { get; }
        double currentRange { get; }
        double defaultMin { get; }
        double defaultRange { get; }
        double minimumRange { get; }
    }
}
