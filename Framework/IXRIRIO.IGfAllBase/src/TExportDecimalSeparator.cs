namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// COMMA makes the exporter swap each '.' of a formatted number for ','.
    /// </summary>
    public enum TExportDecimalSeparator
    {
        DOT,
        COMMA
    }
}
