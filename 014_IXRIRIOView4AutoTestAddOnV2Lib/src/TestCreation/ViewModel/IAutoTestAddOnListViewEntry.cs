/*
 * Describes one list-view entry: its framework element, parameter and tree node, raw and processed
 * values, a validity flag, and the cell template type it picks.
 */
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    public interface IAutoTestAddOnListViewEntry
    {
        FrameworkElement frameworkElement { get; set; }

        bool hasValidEntries { get; }

        IAutoTestAddOnParameter parameter { get; }

        string processedValue { get; set; }

        string processedComboValue { get; }

        string rawValue { get; set; }

        IBaseTreeNode treeNode { get; }
        /// <summary>
        /// Returns one of ComboBox, Empty or TextBox.
        /// </summary>
        EAutoTestAddOnEntryCellTemplateType determineCellTemplateType();
    }
}
