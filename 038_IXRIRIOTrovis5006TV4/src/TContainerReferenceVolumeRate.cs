namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The volume that 100 % refers to.
    /// </summary>
    internal enum TContainerReferenceVolumeRate
    {
        /// <summary>the maximum capacity (nominal)</summary>
        VOLUME_RATE_MCN = 0,
        /// <summary>the safe capacity (up to the permissible filling)</summary>
        VOLUME_RATE_SCN = 1
    }
}
