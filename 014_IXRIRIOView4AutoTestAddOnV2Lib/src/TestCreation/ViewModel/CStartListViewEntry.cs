using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel
{
    /// <summary>
    /// A row of the start parameter page: the value a start parameter is written with, shown
    /// processed by its tree node's parameter (a combo parameter in its combo box by its raw value).
    /// </summary>
    class CStartListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry
    {
        private readonly CStartParameterItem m_startParameter;

        public CStartListViewEntry(IBaseTreeNode a_treeNode, CStartParameterItem a_startParameter) : base(a_startParameter)
        {
            treeNode = a_treeNode;
            m_startParameter = a_startParameter;
        }

        protected override string GetParameterName => isTreeNodeValid ? treeNode.treeItemParameter.name : base.GetParameterName;

        public bool isTreeNodeValid => treeNode != null;

        public System.Windows.FrameworkElement frameworkElement { get; set; }

        /// <summary>
        /// A combo parameter whose linked table names its value.
        /// </summary>
        public bool hasValidEntries => isTreeNodeValid && treeNode.treeItemParameter is CComboParameter combo
            && !string.IsNullOrEmpty(combo.getLinkedTable()?.getCurrentNameColumn(combo.id, combo.getValueColumn(), combo.getNameColumn(), combo.rangeString)[0] ?? " ");

        public IAutoTestAddOnParameter parameter => baseParameter;

        /// <summary>
        /// Without a tree node the raw value is shown and kept; a combo parameter keeps the raw value.
        /// </summary>
        public string processedValue
        {
            get => isTreeNodeValid && !(treeNode.treeItemParameter is CComboParameter) ? (string)treeNode.treeItemParameter.getProcessedFromRaw(rawValue) : rawValue;
            set
            {
                if (isTreeNodeValid)
                    rawValue = treeNode.treeItemParameter is CComboParameter ? value : treeNode.treeItemParameter.getRawFromProcessed(value);
            }
        }

        public string processedComboValue => isTreeNodeValid ? (string)treeNode.treeItemParameter.getProcessedFromRaw(rawValue) : rawValue;

        public string rawValue
        {
            get => m_startParameter.rawValue;
            set => m_startParameter.rawValue = value;
        }

        public IBaseTreeNode treeNode { get; private set; }

        public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
        {
            if (!isTreeNodeValid)
                return EAutoTestAddOnEntryCellTemplateType.Empty;
            return treeNode.treeItemParameter is CComboParameter && hasValidEntries ? EAutoTestAddOnEntryCellTemplateType.ComboBox : EAutoTestAddOnEntryCellTemplateType.TextBox;
        }
    }
}
