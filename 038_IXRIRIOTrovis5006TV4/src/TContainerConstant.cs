namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Which of diameter, length and volume the user entered; the other two are derived from it.
    /// </summary>
    internal enum TContainerConstant
    {
        /// <summary>the diameter is given</summary>
        D_LOCKED = 0,
        /// <summary>the length is given</summary>
        L_LOCKED = 1,
        /// <summary>the volume is given</summary>
        V_LOCKED = 2
    }
}
