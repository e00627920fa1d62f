namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A directory of the module database; it may name a screen module (SIF).
    /// </summary>
    public interface IBaseDirectory
    {
        string name { get; }
        IBaseDatabase database { get; }
        bool hasSIF { get; }
        string SIFClassName { get; }
        string SIFAssemblyName { get; }

        event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;
    }
}
