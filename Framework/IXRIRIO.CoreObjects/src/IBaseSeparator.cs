namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A separator line between the nodes of a directory.
    /// </summary>
    public interface IBaseSeparator
    {
        string name { get; }
    }
}
