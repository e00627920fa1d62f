namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The user levels of the module.
    /// </summary>
    public interface IBaseLevelTable
    {
        int[] ids { get; }
        string[] names { get; }
        bool isVisible(int a_nLevelId);
    }
}
