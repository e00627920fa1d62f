/*
 * Supplies the host list view with a compare column that marks each parameter as equal to, rising
 * from, falling from or differing from the history held by the shared comparer. The cell is a XAML
 * template parsed at runtime, whose bindings read the CFileCompareListViewColumnValue built by
 * getColumnValue; export reuses the same classification as plain text. Whenever the comparer
 * raises PropertyChanged, updatedDict shows or collapses the column, flashes differing nodes and
 * their directories, requests a cell refresh and hides unchanged nodes when asked. Host rebuild
 * events repeat the refresh and flashing. setDatabase has to run before setComparer, because the
 * change handler uses the database and remote control.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.View4.FileCompareAddOn
{
    class CFileCompareListViewColumn : IAddOnListViewColumn
    {

        private GridViewColumn m_gridViewColumn;

        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;

        private CTroFileComparer m_comparer;
        
        public int order { get { return 0; } }
        public int insertIndex { get { return 3; } }

        public Object column
        {
            get
            {
                // Built once and then reused, so the width and header changes made in updatedDict
                // apply to the same column object the host received.
                if (m_gridViewColumn != null)
                {
                    return m_gridViewColumn;
                }

                m_gridViewColumn = new GridViewColumn();
                // Zero width together with the hidden header set below keeps the column invisible
                // until a comparison is loaded; updatedDict then widens it to 100.
                m_gridViewColumn.Width = 0;
                GridViewColumnHeader header = new GridViewColumnHeader();
                header.Content = "CompareColumn";
                m_gridViewColumn.Header = header;

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine("<DataTemplate");
                stringBuilder.AppendLine("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                stringBuilder.AppendLine("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
                stringBuilder.AppendLine("xmlns:commonControls=\"clr-namespace:IXRIRIO.CommonWPFControls;assembly=IXRIRIO.CommonWPFControls\"");
                stringBuilder.AppendLine("xmlns:l=\"clr-namespace:IXRIRIO.View4.FileCompareAddOn;assembly=FileCompareAddOn\">");
                stringBuilder.AppendLine("<commonControls:CRemoveParentListViewMargin>");
                // Each binding indexes addOnColumns with this class's full name, the same string
                // bindingIndexerName returns, so renaming or moving the class means editing these
                // paths as well. The tooltip is enabled only through hasToolTip.
                stringBuilder.AppendLine("<TextBlock Text=\"{Binding addOnColumns[IXRIRIO.View4.FileCompareAddOn.CFileCompareListViewColumn].text}\" Foreground=\"{Binding addOnColumns[IXRIRIO.View4.FileCompareAddOn.CFileCompareListViewColumn].foreground}\" Margin=\"4,3,0,0\" ToolTipService.ShowDuration=\"60000\" ToolTipService.IsEnabled=\"{Binding addOnColumns[IXRIRIO.View4.FileCompareAddOn.CFileCompareListViewColumn].hasToolTip}\">");
                stringBuilder.AppendLine("<TextBlock.ToolTip>");
                stringBuilder.AppendLine("<ToolTip UseLayoutRounding=\"true\" >");
                stringBuilder.AppendLine("<l:CTreeNodeLineGraph parameterTreeNode=\"{Binding addOnColumns[IXRIRIO.View4.FileCompareAddOn.CFileCompareListViewColumn].treeNode}\" values=\"{Binding addOnColumns[IXRIRIO.View4.FileCompareAddOn.CFileCompareListViewColumn].values}\" Margin=\"5\"/>");
                stringBuilder.AppendLine("</ToolTip>");
                stringBuilder.AppendLine("</TextBlock.ToolTip>");
                stringBuilder.AppendLine("</TextBlock>");
                stringBuilder.AppendLine("</commonControls:CRemoveParentListViewMargin>");
                stringBuilder.AppendLine("</DataTemplate>");

                // The l: prefix names the FileCompareAddOn assembly, so CTreeNodeLineGraph
                // resolves only if the built assembly carries that name. Because of the `as` cast,
                // the template is null if the parsed root is not a DataTemplate.
                DataTemplate template = System.Windows.Markup.XamlReader.Parse(stringBuilder.ToString()) as DataTemplate;
                m_gridViewColumn.CellTemplate = template;

                header.Visibility = Visibility.Hidden;

                return m_gridViewColumn;
            }
        }

        public string bindingIndexerName { get { return this.GetType().FullName; } }




        public object getColumnValue(ITV4TreeNode a_treeNode)
        {
            // With no comparison loaded, no value object is produced, so the cell's bindings have
            // nothing to read.
            if (m_comparer.dict == null)
            {
                return null;
            }

            CompareResult treeCompareResult = compareTreeNodes(a_treeNode);
            // This covers non-parameter nodes and parameters whose full name has no stored
            // history; they get an empty value with the tooltip off.
            if (treeCompareResult == CompareResult.NOT_COMPAREABLE)
            {
                return new CFileCompareListViewColumnValue()
                {
                    hasToolTip = false,
                };
            }

            CFileCompareListViewColumnValue view = new CFileCompareListViewColumnValue()
            {
                hasToolTip = false,
                values = m_comparer.dict[m_comparer.getFullName(a_treeNode)],
            };

            DateTime nowDate;

            // Reached only for cParameter nodes that have stored history, because compareTreeNodes
            // returned NOT_COMPAREABLE for every other case.
            ITV4Parameter parameter = (ITV4Parameter)a_treeNode.treeItemParameter;
            // The timestamp of the live value depends on where the parameter came from: the
            // project's last-modified time for a file, the last device time for a device,
            // otherwise the current clock.
            if (parameter.parameterSource == TParameterDataSource.file)
            {
                nowDate = m_applicationRemoteControl.projectData.lastModifiedTime;
            }
            else if (parameter.parameterSource == TParameterDataSource.device)
            {
                nowDate = parameter.lastDeviceTime;
            }
            else
            {
                nowDate = DateTime.Now;
            }


            // If the live timestamp is later than the last stored key, the live value is appended
            // as a final point. Concat plus ToList builds a new list, so the comparer's dictionary
            // entry keeps its original length.
            if (nowDate > view.values.Last().Key)
            {
                //add the actual value when the parameter has another value, so we have an up-to-date graph
                view.values = view.values.Concat(new KeyValuePair<DateTime, TConvertInResult>[] {
                    new KeyValuePair<DateTime,TConvertInResult>(
                        nowDate,
                        a_treeNode.treeItemParameter.getProcessedFromRaw(a_treeNode.treeItemParameter.Value)) }).ToList();
                
            }

            view.treeNode = a_treeNode;

            // The graph tooltip appears only for differing value or combo parameters with more
            // than two points. For example, one stored entry plus the appended live value makes
            // two points, which gives no tooltip.
            if (treeCompareResult != CompareResult.EQUAL)
            {
                if (a_treeNode.treeItemParameter is CTV4ValueParameter ||
                    a_treeNode.treeItemParameter is CTV4ComboParameter)
                {
                    if (view.values.Count > 2)
                    {
                        view.hasToolTip = true;
                    }
                }
            }


            // The text after the symbol is the first list entry. Appending only adds at the end,
            // so this is the same entry the export shows.
            switch (treeCompareResult)
            {
                case CompareResult.EQUAL:
                    view.text = "=";
                    view.foreground = Brushes.Black;
                    break;
                case CompareResult.NOT_EQUAL_DIFF:
                    view.text = "!= " + (string)view.values[0].Value;
                    view.foreground = Brushes.Black;
                    break;
                case CompareResult.NOT_EQUAL_RISING:
                    view.text = "▲ " + (string)view.values[0].Value;
                    view.foreground = Brushes.Black;
                    break;
                case CompareResult.NOT_EQUAL_FALLING:
                    view.text = "▼ " + (string)view.values[0].Value;
                    view.foreground = Brushes.Black;
                    break;
                default:
                    throw new NotImplementedException();
            }

            return view;
        }

        public event EventHandler refreshColumnContentEvent;

        /// <summary>
        /// The column is exported only while a comparison is loaded.
        /// </summary>
        public bool includeInExport { get { return m_comparer.dict != null; } }

        /// <summary>
        /// Produces the same symbols as the cell text, but reads the stored list directly, without
        /// appending the live value.
        /// </summary>
        public string getColumnExportValue(ITV4TreeNode a_treeNode)
        {
            if (m_comparer.dict == null)
            {
                return "";
            }

            CompareResult treeCompareResult = compareTreeNodes(a_treeNode);

            switch (treeCompareResult)
            {
                case CompareResult.EQUAL:
                    return "=";
                case CompareResult.NOT_EQUAL_DIFF:
                    return "!= " + (string)m_comparer.dict[m_comparer.getFullName(a_treeNode)][0].Value;
                case CompareResult.NOT_EQUAL_FALLING:
                    return "▼ " + (string)m_comparer.dict[m_comparer.getFullName(a_treeNode)][0].Value;
                case CompareResult.NOT_EQUAL_RISING:
                    return "▲ " + (string)m_comparer.dict[m_comparer.getFullName(a_treeNode)][0].Value;
                case CompareResult.NOT_COMPAREABLE:
                    return "";
                default:
                    throw new NotImplementedException();
            }

        }

        public string columnExportName { get { return "Compare"; } }



        /// <summary>
        /// Runs on every comparer PropertyChanged, whatever property changed. It flashes first,
        /// then refreshes the cells, then applies hiding.
        /// </summary>
        private void updatedDict()
        {
            if (m_comparer.dict != null)
            {
                m_gridViewColumn.Width = 100;
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = Visibility.Visible;
            }
            else
            {
                m_gridViewColumn.Width = 0;
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = Visibility.Hidden;
            }

            flashTreeNodes();
            requestRefresh();
            hideEqualTreeNodes();
        }

        /// <summary>
        /// Nodes are hidden by subscribing a handler that vetoes visibility, and shown again by
        /// unsubscribing it.
        /// </summary>
        private void hideEqualTreeNodes()
        {
            if (m_comparer.dict == null || !m_comparer.hideEqualNodes)
            {
                // Clearing the dict or switching hiding off unsubscribes the override from every
                // node, which shows all nodes again.
                foreach (IBaseTreeNode node in m_database.currentTreeTable.nodeList)
                {
                    ((ITV4TreeNode)node).isItemVisibleOverrideEvent -= Node_isItemVisibleOverrideEvent;
                }
                m_applicationRemoteControl.fireEvents(true);
                return;
            }
            if (!m_comparer.hideEqualNodes)
            {
                return;
            }

            // The sets are computed before any subscription changes, so nodes already hidden are
            // left out of them because they are not visible.
            createDifferentTreeNodesCollections(out List<IBaseTreeNode> differentNodes, out HashSet<IBaseTreeNode> differentDirectoryTreeNodes);

            foreach (ITV4TreeNode node in m_database.currentTreeTable.nodeList)
            {
                // Nodes that differ, every directory above a differing node, and separators stay
                // visible, so the path down to each difference remains shown.
                if (!differentNodes.Contains(node) &&
                    !differentDirectoryTreeNodes.Contains(node) &&
                    node.treeItemType != TTreeItemTypes.Separator)
                {
                    // Removing first keeps a single subscription per node on repeated updates.
                    node.isItemVisibleOverrideEvent -= Node_isItemVisibleOverrideEvent;
                    node.isItemVisibleOverrideEvent += Node_isItemVisibleOverrideEvent;
                }
            }
            m_applicationRemoteControl.fireEvents(true);
        }

        /// <summary>
        /// Whenever the host asks, the answer is forced to invisible for every node that carries
        /// this subscription.
        /// </summary>
        private void Node_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            e.result = false;
        }

        private void flashTreeNodes()
        {
            if (m_comparer.dict == null)
            {
                // Passing an empty set under this column's flashGUID stops the flashes that
                // earlier calls started.
                m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[0], flashGUID);
                return;
            }
            createDifferentTreeNodesCollections(out List<IBaseTreeNode> differentNodes, out HashSet<IBaseTreeNode> differentDirectoryTreeNodes);

            differentNodes.AddRange(differentDirectoryTreeNodes);

            // The same Guid is used on every call, so each call's set is tied to this column
            // instance.
            m_applicationRemoteControl.flashTreeNodes(differentNodes.Select(tn => new CFlashInfo(tn)), flashGUID);
        }

        /// <summary>
        /// Examines only nodes whose isItemVisible is true. The HashSet collects each ancestor
        /// directory once, even when several differing nodes share it.
        /// </summary>
        private void createDifferentTreeNodesCollections(out List<IBaseTreeNode> a_differentNodes, out HashSet<IBaseTreeNode> a_differentDirectoryTreeNodes)
        {
            a_differentNodes = new List<IBaseTreeNode>();
            a_differentDirectoryTreeNodes = new HashSet<IBaseTreeNode>();
            foreach (ITV4TreeNode node in m_database.currentTreeTable.nodeList.Where(n => n.isItemVisible))
            {
                CompareResult compareResult = compareTreeNodes(node);
                if (compareResult == CompareResult.NOT_EQUAL_DIFF ||
                    compareResult == CompareResult.NOT_EQUAL_RISING ||
                    compareResult == CompareResult.NOT_EQUAL_FALLING)
                {
                    a_differentNodes.Add(node);

                    for (IBaseTreeNode dirNode = node.parentDirectoryTreeNode; dirNode != null; dirNode = dirNode.parentDirectoryTreeNode)
                    {
                        if (!a_differentDirectoryTreeNodes.Contains(dirNode))
                        {
                            a_differentDirectoryTreeNodes.Add(dirNode);
                        }
                    }
                }
            }
        }

        private void requestRefresh()
        {
            refreshColumnContentEvent?.Invoke(this, EventArgs.Empty);
        }

        internal enum CompareResult
        {
            NOT_COMPAREABLE,
            EQUAL,
            NOT_EQUAL_DIFF,
            NOT_EQUAL_RISING,
            NOT_EQUAL_FALLING,
        }

        /// <summary>
        /// The caller must ensure the comparer's dict is non-null, since it is dereferenced here
        /// without a check.
        /// </summary>
        internal CompareResult compareTreeNodes(ITV4TreeNode a_node)
        {
            if (a_node.treeItemType != TTreeItemTypes.cParameter)
            {
                return CompareResult.NOT_COMPAREABLE;
            }

            if (!m_comparer.dict.ContainsKey(m_comparer.getFullName(a_node)))
            {
                return CompareResult.NOT_COMPAREABLE;
            }

            List<KeyValuePair<DateTime, TConvertInResult>> data = m_comparer.dict[m_comparer.getFullName(a_node)];

            if (a_node.treeItemParameter is CTV4ValueParameter)
            {
                double val = a_node.treeItemParameter.getProcessedFromRaw(a_node.treeItemParameter.Value).convertedValue; ;

                bool allRising = true;
                bool allFalling = true;
                bool allEquals = true;

                // Compares each stored value with its successor and the last stored value with the
                // live value, giving data.Count pairs. Example with precision 0.01: stored values
                // [1, 2] and live value 3 give two rising pairs, so the result is
                // NOT_EQUAL_RISING. Stored values [1, 3, 2] with live value 2 give one rising pair
                // and one falling pair, so the result is NOT_EQUAL_DIFF. Empty data skips the loop
                // and returns EQUAL.
                for (int i = 1; i <= data.Count; i++)
                {
                    double cell = data[i - 1].Value.convertedValue; ;
                    double next;
                    if (i == data.Count)
                    {
                        next = val;
                    }
                    else
                    {
                        next = data[i].Value.convertedValue;
                    }

                    // Differences within plus or minus precision count as no change. Only a
                    // strictly larger difference clears the flags.
                    if (cell < next - m_database.currentMainTable.precision)
                    {
                        allFalling = false;
                        allEquals = false;
                    }
                    if (cell > next + m_database.currentMainTable.precision)
                    {
                        allRising = false;
                        allEquals = false;
                    }
                }

                // EQUAL is checked first: a series that is flat within precision leaves allRising
                // and allFalling true as well, but it still reports EQUAL.
                if (allEquals)
                {
                    return CompareResult.EQUAL;
                }
                else if (allRising)
                {
                    return CompareResult.NOT_EQUAL_RISING;
                }
                else if (allFalling)
                {
                    return CompareResult.NOT_EQUAL_FALLING;
                }
                return CompareResult.NOT_EQUAL_DIFF;
            }
            else
            {
                //string typical for CTV4ComboParameter
                string val = a_node.treeItemParameter.getProcessed();

                // Non-value parameters are compared as processed strings; any mismatch gives
                // NOT_EQUAL_DIFF, and they are never rising or falling.
                for (int i = 0; i < data.Count; i++)
                {
                    if (val != (string)data[i].Value)
                    {
                        return CompareResult.NOT_EQUAL_DIFF;
                    }
                }
                return CompareResult.EQUAL;
            }

        }

        /// <summary>
        /// Each column instance gets its own Guid, which keys its flash requests to the host.
        /// </summary>
        internal Guid flashGUID { get; private set; } = Guid.NewGuid();

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            // Both host rebuild events refresh the cells and recompute flashing, but neither one
            // changes node hiding.
            m_applicationRemoteControl.allChangedEvent += m_applicationRemoteControl_allChangedEvent;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent;
        }



        private void m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            requestRefresh();
            flashTreeNodes();
        }

        private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            requestRefresh();
            flashTreeNodes();
        }

        internal void setComparer(CTroFileComparer a_comparer)
        {
            m_comparer = a_comparer;
            // The lambda is not stored, so it cannot be removed, and each setComparer call adds
            // one more handler to the comparer it receives.
            m_comparer.PropertyChanged += (s, e) => { updatedDict(); };
        }
    }
}
