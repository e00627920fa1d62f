namespace IXRIRIO.TrovisU5630CommonTools
{
    /// <summary>
    /// Setting of the district-heating controller: adaption of the control loop (see README for the values).
    /// </summary>
    public enum TAdaptionRegelkreis
    {
        EIN = 1
    }
}
