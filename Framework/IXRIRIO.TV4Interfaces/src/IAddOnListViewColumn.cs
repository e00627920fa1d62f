using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A column an add-on adds to the parameter list.
    /// </summary>
    public interface IAddOnListViewColumn
    {
        /// <summary>The column (a GUI object).</summary>
        object column { get; }
        int order { get; }
        int insertIndex { get; }
        string bindingIndexerName { get; }
        object getColumnValue(ITV4TreeNode a_treeNode);
        bool includeInExport { get; }
        string columnExportName { get; }
        string getColumnExportValue(ITV4TreeNode a_treeNode);
        event EventHandler refreshColumnContentEvent;
    }
}
