namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: lock of the circuit (see README for the values).
    /// </summary>
    public enum TKreisSperren
    {
        AUS = 0
    }
}
