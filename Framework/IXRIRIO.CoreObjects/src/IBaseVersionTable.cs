namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The versions of the module and the current one.
    /// </summary>
    public interface IBaseVersionTable
    {
        int currentVersionIndex { get; }
        int currentVersionNr { get; }
        string currentVersionName { get; }
        bool isVersionReleased(int a_nIndex);
        void updateUserLevelInNewVersion();
    }
}
