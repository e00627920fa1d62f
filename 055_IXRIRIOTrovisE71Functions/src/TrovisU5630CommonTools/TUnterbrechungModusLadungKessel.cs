namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: interruption of the boiler charging (see README for the values).
    /// </summary>
    public enum TUnterbrechungModusLadungKessel
    {
        ohneUnterbrechung = 0
    }
}
