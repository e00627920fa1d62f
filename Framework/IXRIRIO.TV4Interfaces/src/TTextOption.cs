namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// How text is laid out on screen: ideal (resolution independent) or sharp for the display.
    /// </summary>
    public enum TTextOption
    {
        Ideal,
        Display
    }
}
