namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Whether the densities of a medium are calculated or entered.
    /// </summary>
    internal enum TMediumInput
    {
        /// <summary>calculated</summary>
        INPUT_BERECHN = 0,
        /// <summary>entered</summary>
        INPUT_VORGABE = 1
    }
}
