namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The device menu entries of the module.
    /// </summary>
    public interface IBaseMenuTable
    {
        string[] names { get; }
        bool isVisible(int a_nIndex);
        bool isSeparator(int a_nIndex);
        bool isButton(int a_nIndex);
    }
}
