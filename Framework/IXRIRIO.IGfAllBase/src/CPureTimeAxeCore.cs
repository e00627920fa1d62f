namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// An axis whose values are times; its scale is labelled as times of day.
    /// </summary>
    public class CPureTimeAxeCore : CPureAxeCore
    {
    }
}
