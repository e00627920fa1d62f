using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Events;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// The page of the watch (monitoring) parameters of a test instruction: parameters dropped from
    /// the tree are watched while the test runs; Delete removes the selected ones.
    /// </summary>
    public partial class CPageTestMonitoring : CPageBase
    {
        private ITestInstruction m_testInstruction = null;

        public CPageTestMonitoring()
        {
            InitializeComponent();
        }

        protected override IAutoTestAddOnParameter CreateOneParameterFrom(CAutoTestAddOnBaseListViewEntry a_item)
        {
            IBaseTreeNode node = (a_item as IAutoTestAddOnListViewEntry)?.treeNode;
            return node == null ? null : new CWatchParameterItem(a_item.baseParameter.TestInstruction, a_item.id, node.treeItemParameter.id, node.id, node.treeItemParameter.name);
        }

        /// <summary>
        /// Any single parameter node of the tree (or of another list) can be watched.
        /// </summary>
        protected override bool DoCheckNodes(object a_listNodes)
        {
            if (a_listNodes is List<IBaseTreeNode> nodes)
                return nodes.Count == 1 && nodes[0].treeItemType == TTreeItemTypes.cParameter;
            if (a_listNodes is List<CAutoTestAddOnBaseListViewEntry> entries)
                return entries.Count == 1 && m_base_database.currentTreeTable.nodeDictionary.GetValueOrDefault(entries[0].baseParameter.treeId)?.treeItemType == TTreeItemTypes.cParameter;
            return false;
        }

        protected override void HandleAddTreeNodes(EAutoTestAddonParameterType a_ParaTyp, List<IBaseTreeNode> a_listTreeNode)
        {
            if (a_ParaTyp == EAutoTestAddonParameterType.MonitoringParameter)
                InsertTreeNodeList(m_ctrlMonitoringListView, m_testInstruction.OListWatchParam, a_ParaTyp, a_listTreeNode, true);
        }

        protected override void UpdateLanguageListView()
        {
            if (m_testInstruction?.OListWatchParam != null)
                UpdateTranslateListView(m_ctrlMonitoringListView, m_testInstruction.OListWatchParam, EAutoTestAddonParameterType.MonitoringParameter);
        }

        protected override void ClearItem(CAutoTestAddOnBaseListViewEntry a_ListViewEntry)
        {
            a_ListViewEntry?.Dispose();
            base.ClearItem(a_ListViewEntry);
        }

        public override void CleanUp(IEventsAutoTestAddOnV2 a_inst)
        {
            ClearItems(m_ctrlMonitoringListView);
            base.CleanUp(a_inst);
        }

        /// <summary>
        /// Shows the watch parameters of the test instruction; one whose tree node the database
        /// lacks is listed too (as invalid), so that it is not lost.
        /// </summary>
        public override bool ApplyData(IBaseDatabase a_database, object a_data)
        {
            base.ApplyData(a_database, a_data);
            m_testInstruction = a_data as ITestInstruction;
            if (m_testInstruction == null)
                return false;
            foreach (IAutoTestAddOnParameter para in m_testInstruction.OListWatchParam)
            {
                IBaseTreeNode node = a_database.currentTreeTable.nodeDictionary.GetValueOrDefault(para.treeId);
                m_ctrlMonitoringListView.Items.Add(new CMonitoringListViewEntry(node, (CWatchParameterItem)para));
            }
            return true;
        }

        public override List<int> CalcInvalidTreeNodes()
        {
            List<int> listInvalidNodes = new List<int>();
            foreach (CMonitoringListViewEntry item in m_ctrlMonitoringListView.Items)
            {
                if (!item.isTreeNodeValid)
                    listInvalidNodes.Add(item.parameter.itemId);
            }
            return listInvalidNodes;
        }

        private void ListView_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            if (a_keyEventArgs.Key == Key.Delete && m_testInstruction != null)
                removeSelectedItemListView(m_ctrlMonitoringListView, m_testInstruction.OListWatchParam, EAutoTestAddonParameterType.MonitoringParameter);
        }

        private void ListView_MouseMove(object a_sender, MouseEventArgs a_mouseEventArgs)
        {
            a_mouseEventArgs.Handled = DoMouseMove(a_sender, a_mouseEventArgs);
        }

        private void ListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            a_dragEventArgs.Effects = DragDropEffects.None;
            a_dragEventArgs.Handled = DoDragOver(a_sender, a_dragEventArgs);
        }

        private void ListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            a_dragEventArgs.Handled = DoDrop(m_ctrlMonitoringListView, m_testInstruction.OListWatchParam, EAutoTestAddonParameterType.MonitoringParameter, a_sender, a_dragEventArgs, true);
        }
    }
}
