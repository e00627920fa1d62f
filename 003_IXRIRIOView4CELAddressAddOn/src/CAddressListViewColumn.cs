/*
 * Supplies an extra list-view column that shows an address string for each tree node, looked up by
 * node id in a dictionary handed in from outside. Assigning that dictionary through treeDict shows
 * or hides the column and asks for its content to be refreshed. The GridViewColumn itself is built
 * lazily on the first read of column. Its cell template binds to the row's addOnColumns entry
 * keyed by this type's full name. getColumnValue and getColumnExportValue share one lookup that
 * first follows virtual link nodes to their targets. Both return an empty string when no
 * dictionary is set or the id is absent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;


namespace IXRIRIO.View4.CELAddressAddOn
{
    public class CAddressListViewColumn : IAddOnListViewColumn
    {
        /// <summary>
        /// Same text as typeof(CAddressListViewColumn).FullName, which the cell template uses as
        /// its addOnColumns key, so the two must stay equal.
        /// </summary>
        private const string INDEXER_NAME = "IXRIRIO.View4.CELAddressAddOn.CAddressListViewColumn";
        private GridViewColumn m_gridViewColumn;
        /// <summary>
        /// Maps node id to address text; null means no address data is loaded, which hides the
        /// column and drops it from export.
        /// </summary>
        private Dictionary<Int32, String> m_treeDict;


        public String bindingIndexerName { get { return INDEXER_NAME; } }


        internal Dictionary<Int32, String> treeDict
        {
            get { return m_treeDict; }
            set
            {
                m_treeDict = value;
                // Every assignment, including null, reapplies visibility and width and requests a
                // refresh of the cell contents.
                updateSettings();
            }
        }


        private void updateSettings()
        {
            // Before column is first read there is nothing to adjust, and the refresh event is
            // skipped too; column calls this again once it has built the column.
            if (m_gridViewColumn == null)
            {
                return;
            }

            if (m_treeDict != null)
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = Visibility.Visible;
                m_gridViewColumn.Width = 80.0;
            }
            else
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = Visibility.Collapsed;
                // Width 0 together with the collapsed header keeps the column in the grid but out
                // of sight.
                m_gridViewColumn.Width = 0.0;
            }

            if (refreshColumnContentEvent != null) { refreshColumnContentEvent(this, EventArgs.Empty); }
        }


        public Object column
        {
            get
            {
                // The column is built once; later reads return the same instance, so the header
                // and template are not recreated.
                if (m_gridViewColumn != null) { return m_gridViewColumn; }

                m_gridViewColumn = new GridViewColumn();
                GridViewColumnHeader header = new GridViewColumnHeader()
                {
                    Content = new TextBlock() { Text = "Code" },
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                m_gridViewColumn.Header = header;

                StringBuilder xaml = new StringBuilder();
                xaml.AppendLine("<DataTemplate");
                xaml.AppendLine("xmlns=" + "\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                xaml.AppendLine("xmlns:x=" + "\"http://schemas.microsoft.com/winfx/2006/xaml\"");
                xaml.AppendLine("xmlns:commonControls=\"clr-namespace:IXRIRIO.CommonWPFControls;assembly=IXRIRIO.CommonWPFControls\"");
                xaml.AppendLine("xmlns:l=" + "\"clr-namespace:" + typeof(CAddressListViewColumn).Namespace + ";assembly=" + "ELAddressAddOn" + "\">");
                xaml.AppendLine("<commonControls:CRemoveParentListViewMargin>");
                // Binds to the row's addOnColumns indexer with this type's full name as the key,
                // the same string that bindingIndexerName returns.
                xaml.AppendLine("<TextBlock Text=\"{Binding addOnColumns["+ typeof(CAddressListViewColumn).FullName + "]}\">");
                xaml.AppendLine("</TextBlock>");
                xaml.AppendLine("</commonControls:CRemoveParentListViewMargin>");
                xaml.AppendLine("</DataTemplate>");
                // XamlReader.Parse throws on malformed markup; the as cast gives null if the root
                // element is not a DataTemplate.
                DataTemplate cellTemplate = XamlReader.Parse(xaml.ToString()) as DataTemplate;

                m_gridViewColumn.CellTemplate = cellTemplate;

                // Applies the current dictionary state, so a dictionary assigned before the column
                // existed takes effect here.
                updateSettings();

                return m_gridViewColumn;
            }
        }


        public String columnExportName
        {
            get { return "Code"; }
        }


        public Boolean includeInExport
        {
            get { return treeDict != null; }
        }


        public Int32 insertIndex { get { return 4; } }


        public Int32 order { get { return 0; } }


        public event EventHandler refreshColumnContentEvent;


        public String getColumnExportValue(ITV4TreeNode a_treeNode)
        {
            if (treeDict == null) { return ""; }

            // Directory links are followed to the end first, then parameter links, so a parameter
            // link that points at a plain node resolves to that node's id.
            while (a_treeNode is CVirtualLinkedDirectoryTreeNode) { a_treeNode = ((CVirtualLinkedDirectoryTreeNode)a_treeNode).linkedTreeNode; }
            while (a_treeNode is CVirtualLinkedParameterTreeNode) { a_treeNode = ((CVirtualLinkedParameterTreeNode)a_treeNode).linkedTreeNode; }

            // Nodes without an entry in the loaded file show and export as empty text.
            if (!treeDict.ContainsKey(a_treeNode.id))
            {
                return "";
            }

            return treeDict[a_treeNode.id];
        }


        public Object getColumnValue(ITV4TreeNode a_treeNode)
        {
            return getColumnExportValue(a_treeNode);
        }
    }
}
