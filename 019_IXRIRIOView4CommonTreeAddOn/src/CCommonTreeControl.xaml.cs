/*
 * A tree view that marks directory nodes on request from other callers. After the base database
 * setup, the control subscribes to flash events. Each event replaces that caller's node list,
 * keyed by the caller's GUID, and then every tree item is checked again. An item found in a list
 * gets a flashing brush, its ancestors are expanded, it is scrolled into view and it gets that
 * list's tooltip; every other item is cleared. A tree rebuild applies the stored lists again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	/// <summary>
	/// Interaction logic for CCommonTreeControl.xaml
	/// </summary>
	public partial class CCommonTreeControl : CCommonBaseTreeControl
	{
		/// <summary>
		/// Fixed identity that the guid override returns.
		/// </summary>
		private static readonly Guid GUID = new Guid("0C69FDA4-A25F-4b14-85E6-2D0BEEA12456");

		/// <summary>
		/// Each caller's latest list is kept separately, so one caller's request never replaces
		/// another's markings.
		/// </summary>
		private Dictionary<Guid, IEnumerable<CFlashInfo>> m_flashingNodes = new Dictionary<Guid, IEnumerable<CFlashInfo>>();

		public CCommonTreeControl()
		{
			InitializeComponent();

			m_ctrlTree = m_ctrlCommonTree;
			m_rm = new CWPFLanguageResourceManager("CommonTreeAddOnLanguages.xml");

			init();
		}

		public override Guid guid
		{
			get
			{
				return CCommonTreeControl.GUID;
			}
		}

		public override int order
		{
			get
			{
				return 100;
			}
		}

		public override void setDatabase(IBaseDatabase a_database)
		{
			base.setDatabase(a_database);
			m_applicationRemoteControl.flashItemsEvent += new EventHandler<CFlashItemsEventArgs>(m_applicationRemoteControl_flashItemsEvent);
		}

		private void updateFlashingTreeNodes()
		{
			foreach (KeyValuePair<ITV4DirectoryTreeNode, TreeViewItem> kvp in m_directoryTreeNodesDict)
			{
				bool bFlashItemFound = false;
				// When several callers list the same node, the first match in dictionary order
				// supplies the colour and tooltip, and the rest are ignored.
				foreach (var flashCaller in m_flashingNodes.Values)
				{
					CFlashInfo flashInfo = flashCaller.FirstOrDefault(ftn => ftn.treeNode == kvp.Key);
					if (flashInfo != null)
					{
						// An empty colour string falls back to orange with alpha 50 out of 255,
						// which makes it largely transparent.
						var color = string.IsNullOrEmpty(flashInfo.color) ? Color.FromArgb(50, 255, 165, 0) : CColorHelper.colorFromString(flashInfo.color);
						enableflashTreeViewItem(kvp, color, flashInfo.toolTip);
						bFlashItemFound = true;
						break;
					}
				}
				// Nodes missing from every list are cleared, so a caller that sends a shorter list
				// removes the flashing from the nodes it dropped.
				if (!bFlashItemFound)
				{
					disableFlashTreeViewItem(kvp);
				}
			}
		}

		private void enableflashTreeViewItem(KeyValuePair<ITV4DirectoryTreeNode, TreeViewItem> a_kvp, Color a_color, string a_strToolTip)
		{
			CTreeViewEntry visE = (CTreeViewEntry)a_kvp.Value.Header;
			visE.flashBrush = CColorHelper.getOrCreateFlashingBrush(a_color);
			expandTreeNode(a_kvp.Key);
			// Forces layout after the ancestors are expanded, so the transform below measures the
			// item at its current position.
			m_ctrlTree.UpdateLayout();
			ScrollViewer? sv = m_ctrlTree.getVisualChildByType(typeof(ScrollViewer)) as ScrollViewer;
			// If no ScrollViewer is found, the method returns after setting the brush but before
			// setting the tooltip.
			if (sv == null) return;
			Point p = a_kvp.Value.TransformToVisual(sv).Transform(new Point(0, 0));
			// p.Y is the item's position relative to the viewport, and adding the current offset
			// makes it absolute. An item 40 below the top with offset 300 scrolls to 340, which
			// puts the item at the top.
			sv.ScrollToVerticalOffset(p.Y + sv.VerticalOffset);
			visE.flashToolTip = a_strToolTip;
		}

		private void disableFlashTreeViewItem(KeyValuePair<ITV4DirectoryTreeNode, TreeViewItem> a_kvp)
		{
			CTreeViewEntry visE = (CTreeViewEntry)a_kvp.Value.Header;
			visE.flashBrush = null;
			visE.flashToolTip = "";
		}

		private void m_applicationRemoteControl_flashItemsEvent(object? sender, CFlashItemsEventArgs e)
		{
			if (!m_flashingNodes.ContainsKey(e.callerGUID))
			{
				// The null placeholder is overwritten on the next line, so the entry always ends
				// up holding the event's list.
				m_flashingNodes.Add(e.callerGUID, null);
			}
			m_flashingNodes[e.callerGUID] = e.flashTreeNodes;
			updateFlashingTreeNodes();
		}

		protected override void rebuildTree(bool a_bExpandRoot, bool a_bForceRebuild)
		{
			base.rebuildTree(a_bExpandRoot, a_bForceRebuild);
			// Applies the current flash lists to whatever items the rebuild leaves in
			// m_directoryTreeNodesDict.
			updateFlashingTreeNodes();
		}

		private void expandTreeNode(ITV4DirectoryTreeNode a_node)
		{
			// Nodes without a tree item are ignored.
			if (!m_directoryTreeNodesDict.ContainsKey(a_node))
				return;
			TreeViewItem tvi = m_directoryTreeNodesDict[a_node];
			// Walks up the logical parents while they are TreeViewItems and expands each one,
			// which makes the node visible; the node's own item is left as it is.
			while (tvi.Parent is not null and TreeViewItem tviParent)
			{
				tviParent.IsExpanded = true;
				tvi = tviParent;
			}
		}
	}
}
