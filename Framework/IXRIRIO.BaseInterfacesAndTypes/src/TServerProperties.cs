namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// What a communication server tells about itself: the time in ms it leaves between two
    /// commands to the device (0 where it leaves none).
    /// </summary>
    public struct TServerProperties
    {
        public int nServerCommandDelay;
    }
}
