/*
 * A bindable header object for one directory tree node. updateProperties copies the node's display
 * state into dependency properties. The tree control sets only flashBrush and flashToolTip. A
 * change to help or flashToolTip runs updateToolTipInfos, which recomputes the separator
 * visibility and the tooltip duration.
 */
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	public class CTreeViewEntry : DependencyObject
	{
		/// <summary>
		/// Fixed at construction; every value that updateProperties copies comes from this node.
		/// </summary>
		private ITV4DirectoryTreeNode m_treeNode;

		public static readonly DependencyProperty isItemVisibleProperty = DependencyProperty.Register("isItemVisible", typeof(bool), typeof(CTreeViewEntry));
		public bool isItemVisible
		{
			get
			{
				return (bool)GetValue(isItemVisibleProperty);
			}
			private set
			{
				SetValue(isItemVisibleProperty, value);
			}
		}

		public static readonly DependencyProperty nameProperty = DependencyProperty.Register("name", typeof(string), typeof(CTreeViewEntry));
		public string name
		{
			get
			{
				return (string)GetValue(nameProperty);
			}
			private set
			{
				SetValue(nameProperty, value);
			}
		}

		/// <summary>
		/// The duration is 2000 plus 150 per tooltip character, so an empty tooltip gets 2000.
		/// </summary>
		private static readonly int TOOL_TIP_DURATION_PER_CHAR = 150;
		private static readonly int TOOL_TIP_MIN_DELAY = 2000;
		public static readonly DependencyProperty toolTipDurationProperty = DependencyProperty.Register("toolTipDuration", typeof(int), typeof(CTreeViewEntry));
		public int toolTipDuration
		{
			get
			{
				return (int)GetValue(toolTipDurationProperty);
			}
			private set
			{
				SetValue(toolTipDurationProperty, value);
			}
		}

		/// <summary>
		/// The change callback keeps the duration and separator in step with help.
		/// </summary>
		public static readonly DependencyProperty helpProperty = DependencyProperty.Register("help", typeof(string), typeof(CTreeViewEntry), new PropertyMetadata("", new PropertyChangedCallback((o, a) => {
			CTreeViewEntry ve = (CTreeViewEntry)o;
			ve.updateToolTipInfos();
		})));
		public string help
		{
			get
			{
				return (string)GetValue(helpProperty);
			}
			private set
			{
				SetValue(helpProperty, value);
			}
		}

		public static readonly DependencyProperty showToolTipSeparatorProperty = DependencyProperty.Register("showToolTipSeparator", typeof(Visibility), typeof(CTreeViewEntry));
		public Visibility showToolTipSeparator
		{
			get
			{
				return (Visibility)GetValue(showToolTipSeparatorProperty);
			}
			private set
			{
				SetValue(showToolTipSeparatorProperty, value);
			}
		}

		/// <summary>
		/// Runs only from change callbacks. Until help or flashToolTip changes from "",
		/// toolTipDuration keeps its default of 0.
		/// </summary>
		private void updateToolTipInfos()
		{
			int nTooltipLength = 0;
			if (!string.IsNullOrEmpty(help))
			{
				nTooltipLength += help.Length;
			}
			if (!string.IsNullOrEmpty(flashToolTip))
			{
				// The separator is visible only when both texts are non-empty. With help of 10
				// characters and a flash tooltip of 20, it is Visible and the duration is 2000 +
				// 150 × 30 = 6500.
				if (nTooltipLength > 0)
				{
					showToolTipSeparator = Visibility.Visible;
				}
				else
				{
					showToolTipSeparator = Visibility.Collapsed;
				}
				nTooltipLength += flashToolTip.Length;
			}
			else
			{
				showToolTipSeparator = Visibility.Collapsed;
			}
			toolTipDuration = TOOL_TIP_MIN_DELAY + TOOL_TIP_DURATION_PER_CHAR * nTooltipLength;
		}

		public void updateProperties()
		{
			isItemVisible = m_treeNode.isItemVisible;
			name = m_treeNode.treeItemDirectory.name;
			// A null or empty node help becomes "", which matches the default, so no change
			// callback fires for such nodes.
			if (string.IsNullOrEmpty(m_treeNode.help))
				help = "";
			else
				help = m_treeNode.help;
			isInvalid = m_treeNode.isInvalid;
			hasErrorMessage = m_treeNode.hasErrorMessage;
			// A node without a parent counts as the root.
			isRootNode = m_treeNode.parentTreeNode == null;
		}

		/// <summary>
		/// Shares the tooltip callback with help, so setting or clearing a flash tooltip resizes
		/// the duration.
		/// </summary>
		public static readonly DependencyProperty flashToolTipProperty = DependencyProperty.Register("flashToolTip", typeof(string), typeof(CTreeViewEntry), new PropertyMetadata("", new PropertyChangedCallback((o, a) => {
			CTreeViewEntry ve = (CTreeViewEntry)o;
			ve.updateToolTipInfos();
		})));
		public string flashToolTip
		{
			get
			{
				return (string)GetValue(flashToolTipProperty);
			}
			set
			{
				SetValue(flashToolTipProperty, value);
			}
		}

		public static readonly DependencyProperty isInvalidProperty = DependencyProperty.Register("isInvalid", typeof(bool), typeof(CTreeViewEntry));
		public bool isInvalid
		{
			get
			{
				return (bool)GetValue(isInvalidProperty);
			}
			private set
			{
				SetValue(isInvalidProperty, value);
			}
		}

		public static readonly DependencyProperty hasErrorMessageProperty = DependencyProperty.Register("hasErrorMessage", typeof(bool), typeof(CTreeViewEntry));
		public bool hasErrorMessage
		{
			get
			{
				return (bool)GetValue(hasErrorMessageProperty);
			}
			private set
			{
				SetValue(hasErrorMessageProperty, value);
			}
		}

		public static readonly DependencyProperty isRootNodeProperty = DependencyProperty.Register("isRootNode", typeof(bool), typeof(CTreeViewEntry));
		public bool isRootNode
		{
			get
			{
				return (bool)GetValue(isRootNodeProperty);
			}
			private set
			{
				SetValue(isRootNodeProperty, value);
			}
		}

		/// <summary>
		/// Null means not flashing; the tree control sets a brush or clears it here.
		/// </summary>
		public static readonly DependencyProperty flashBrushProperty = DependencyProperty.Register("flashBrush", typeof(Brush), typeof(CTreeViewEntry));
		public Brush flashBrush
		{
			get
			{
				return (Brush)GetValue(flashBrushProperty);
			}
			set
			{
				SetValue(flashBrushProperty, value);
			}
		}

		public CTreeViewEntry(ITV4DirectoryTreeNode a_treeNode)
		{
			m_treeNode = a_treeNode;
			// Filled right away, so the values are present before the entry is used as an item
			// header.
			updateProperties();
		}

		public ITV4DirectoryTreeNode treeNode
		{
			get
			{
				return m_treeNode;
			}
		}
	}
}
