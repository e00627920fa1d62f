namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// An item of the module tree as the device hooks and the views see it.
    /// </summary>
    public interface ITreeItem
    {
        string name { get; }
        string shortName { get; }
        string unit { get; }
        string comment { get; }
        string help { get; }
        string errorMessage { get; set; }
        int iconIndex { get; }

        /// <summary>The raw value of a parameter item, the text of a constant item.</summary>
        string Value { get; set; }

        /// <summary>The raw value as a number.</summary>
        double doubleValue { get; set; }

        /// <summary>The raw value as an integer.</summary>
        int intValue { get; set; }

        /// <summary>The device item of a parameter ("" for other items).</summary>
        string communicationItem { get; }

        /// <summary>The default value of a parameter ("" for other items).</summary>
        string defaultValue { get; }

        /// <summary>State bits of a parameter (hidden, read-only, write-protected ...).</summary>
        TParameterFlags parameterFlags { get; set; }

        /// <summary>State bits of the item in the tree (visible, writeable).</summary>
        TTreeItemFlags treeItemFlags { get; set; }

        /// <summary>The module database of the item (null for a constant hook argument).</summary>
        IBaseDatabase database
        {
            get { return null; }
        }

        /// <summary>State bits of a directory item (None for other items).</summary>
        TDirectoryFlags directoryFlags
        {
            get { return TDirectoryFlags.None; }
            set { }
        }

        /// <summary>
        /// The lower limit of the value; an item without a range has none.
        /// </summary>
        double minValue
        {
            get { return double.MinValue; }
        }

        /// <summary>
        /// The upper limit of the value; an item without a range has none.
        /// </summary>
        double maxValue
        {
            get { return double.MaxValue; }
        }
    }
}
