namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Which limit of the measuring range a test command sets.
    /// </summary>
    public enum TMinMaxLimit
    {
        /// <summary>lower limit</summary>
        MIN_MAX_LIMIT_MIN = 0,
        /// <summary>upper limit</summary>
        MIN_MAX_LIMIT_MAX = 1
    }
}
