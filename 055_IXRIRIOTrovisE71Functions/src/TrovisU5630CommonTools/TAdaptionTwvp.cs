namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: adaption of the flow set point (see README for the values).
    /// </summary>
    public enum TAdaptionTwvp
    {
        AUS = 0,
        EIN = 1
    }
}
