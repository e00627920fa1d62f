namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// What a communication server tells about itself; nothing reads more of it yet.
    /// </summary>
    public struct TServerProperties
    {
    }
}
