namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// What a tree node stands for.
    /// </summary>
    public enum TTreeItemTypes
    {
        empty,
        cDirectory,
        cParameter,
        Separator,
        cFunction
    }
}
