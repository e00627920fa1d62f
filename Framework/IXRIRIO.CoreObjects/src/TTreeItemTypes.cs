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
        cFunction,
        /// <summary>
        /// The attributes of a tree node rather than the node itself.
        /// </summary>
        Attributes
    }
}
