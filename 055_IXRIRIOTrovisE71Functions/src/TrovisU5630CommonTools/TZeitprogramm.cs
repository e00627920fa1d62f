namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: time programme (see README for the values).
    /// </summary>
    public enum TZeitprogramm
    {
        OFF = 0,
        ON = 1
    }
}
