/*
 * Declares three message modes, numbered 0 to 2 in the listed order.
 */
namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    public enum CompatibilityMessageMode
    {
        ERROR,
        INFO,
        WARNING,
    }
}
