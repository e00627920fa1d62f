namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The program's control of files, communication and views, offered to add-ons through the
    /// additional value "ApplicationRemoteControl".
    /// </summary>
    public interface IApplicationRemoteControl
    {
        string fileName { get; }
        CTV4VersionInfo getVersionInfo();
    }
}
