/*
 * Tree view over an SVD register description that keeps four dependency properties (name, address,
 * mask, shift) in step with the selected tree entry in both directions. A user selection flows
 * through m_ctrlTree_SelectedItemChanged into the properties and raises selectionChanged.
 * updateSelection goes the other way: it looks up an entry from the properties, then expands and
 * selects it in the tree. Two flags stop each direction from re-triggering the other while it
 * runs. The data context is expected to be a CSvdFile, and the root node is expanded whenever the
 * data context changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    public partial class CSvdControl : UserControl
    {
        public event EventHandler selectionChanged;
        /// <summary>
        /// Set while the tree's selection is being copied into the properties.
        /// </summary>
        private bool m_bInSelectedItemChanged;
        /// <summary>
        /// Set while updateSelection is changing the tree selection from the properties.
        /// </summary>
        private bool m_bInUpdate;

        public static DependencyProperty selectedValueNameProperty = DependencyProperty.Register("selectedValueName", typeof(String), typeof(CSvdControl), new FrameworkPropertyMetadata());
        public static DependencyProperty selectedAddrProperty = DependencyProperty.Register("selectedAddr", typeof(UInt32), typeof(CSvdControl), new FrameworkPropertyMetadata());
        public static DependencyProperty selectedMaskProperty = DependencyProperty.Register("selectedMask", typeof(UInt32), typeof(CSvdControl), new FrameworkPropertyMetadata());
        public static DependencyProperty selectedShiftProperty = DependencyProperty.Register("selectedShift", typeof(Int32), typeof(CSvdControl), new FrameworkPropertyMetadata());

        public String selectedValueName
        {
            get
            {
                return (String)GetValue(selectedValueNameProperty);
            }
            set
            {
                 SetValue(selectedValueNameProperty, value);
            }
        }

        public UInt32 selectedAddr
        {
            get
            {
                return (UInt32)GetValue(selectedAddrProperty);
            }
            set
            {
                SetValue(selectedAddrProperty, value);
            }
        }

        public UInt32 selectedMask
        {
            get
            {
                return (UInt32)GetValue(selectedMaskProperty);
            }
            set
            {
                SetValue(selectedMaskProperty, value);
            }
        }

        public Int32 selectedShift
        {
            get
            {
                return (Int32)GetValue(selectedShiftProperty);
            }
            set
            {
                SetValue(selectedShiftProperty, value);
            }
        }

        public CSvdControl()
        {
            InitializeComponent();
            this.DataContextChanged += CSvdControl_DataContextChanged;
        }

        private void CSvdControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            expandRootNode();
        }

        private void expandRootNode()
        {
            // Forces the tree to generate its item containers so the first one can be fetched;
            // without this call the root container may not exist yet, and nothing would be
            // expanded.
            UpdateLayout();
            var tviRoot = m_ctrlTree.ItemContainerGenerator.ContainerFromIndex(0) as TreeViewItem;
            if (tviRoot != null)
            {
                tviRoot.IsExpanded = true;
                tviRoot.UpdateLayout();
            }
        }

        private void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A selection change caused by updateSelection must not write back into the properties
            // that updateSelection is reading.
            if (m_bInUpdate)
            {
                return;
            }

            m_bInSelectedItemChanged = true;
            try
            {
                var newSelection = e.NewValue as ISvdEntry;
                if (newSelection == null)
                {
                    // Clearing the selection resets every property and still raises
                    // selectionChanged.
                    selectedValueName = "";
                    selectedAddr = 0;
                    selectedMask = 0;
                    selectedShift = 0;
                    selectionChanged?.Invoke(this, EventArgs.Empty);
                    return;
                }

                selectedValueName = newSelection.fullName;
                selectedAddr = newSelection.addr;
                selectedMask = newSelection.mask;
                selectedShift = newSelection.shift;

                selectionChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                m_bInSelectedItemChanged = false;
            }
        }

        public void updateSelection()
        {
            // Properties being written by the selection handler must not be fed back into the
            // tree.
            if (m_bInSelectedItemChanged)
            {
                return;
            }
            if (m_bInUpdate)
            {
                return;
            }
            m_bInUpdate = true;

            expandRootNode();

            try
            {
                var svdFile = this.DataContext as CSvdFile;
                if (svdFile == null)
                {
                    return;
                }

                // Address and mask take priority. A match here also overwrites the name, so a
                // stale name is replaced by the entry's full name.
                ISvdEntry selectedEntry = svdFile.findEntryByAddressAndMask(selectedAddr, selectedMask);
                if (selectedEntry != null)
                {
                    selectEntry(selectedEntry);
                    selectedValueName = selectedEntry.fullName;
                    return;
                }

                // Falls back to the dotted name when no address match exists, then takes address,
                // mask and shift from the entry found. If neither lookup succeeds, only the name
                // is cleared.
                selectedEntry = svdFile.findEntryByName(selectedValueName);
                if (selectedEntry != null)
                {
                    selectEntry(selectedEntry);
                    selectedAddr = selectedEntry.addr;
                    selectedMask = selectedEntry.mask;
                    selectedShift = selectedEntry.shift;
                    return;
                }

                selectedValueName = "";
            }
            finally
            {
                m_bInUpdate = false;
            }
        }

        private void selectEntry(ISvdEntry a_entry)
        {
            // Ancestors are expanded root first, because a child's container only exists once its
            // parent has been expanded and laid out. The search stops without error if any
            // container along the way is missing.
            var queue = getQueue(a_entry);
            foreach (var entry in queue)
            {
                var tvi = CSvdControl.findTviFromObjectRecursive(m_ctrlTree, entry);
                if (tvi == null)
                {
                    return;
                }
                tvi.IsExpanded = true;
                tvi.UpdateLayout();
            }

            var item = CSvdControl.findTviFromObjectRecursive(m_ctrlTree, a_entry);
            if (item == null)
            {
                return;
            }
            if (!item.IsSelected)
            {
                item.IsSelected = true;
                item.BringIntoView();
            }
        }

        /// <summary>
        /// Walks the parent links up from the entry and then reverses the list, giving a root-first
        /// chain that ends with the entry itself, for example peripheral, register, field.
        /// </summary>
        private List<ISvdEntry> getQueue(ISvdEntry a_entry)
        {
            var queue = new List<ISvdEntry>();
            while (true)
            {
                queue.Add(a_entry);
                if (a_entry.parent == null)
                {
                    break;
                }

                a_entry = a_entry.parent;
            }
            queue.Reverse();
            return queue;
        }

        /// <summary>
        /// Depth-first search. ContainerFromItem only knows the direct items of one ItemsControl,
        /// so each generated child container is searched in turn. Branches that have no containers
        /// are skipped, and null is returned if nothing matches.
        /// </summary>
        internal static TreeViewItem findTviFromObjectRecursive(ItemsControl a_itemsControl, ISvdEntry a_entry)
        {
            var tvi = a_itemsControl.ItemContainerGenerator.ContainerFromItem(a_entry) as TreeViewItem;
            if (tvi != null)
            {
                return tvi; 
            }

            // Search the next level for the object.
            foreach (object tvci in a_itemsControl.Items)
            {
                TreeViewItem parentTvi = a_itemsControl.ItemContainerGenerator.ContainerFromItem(tvci) as TreeViewItem;
                if (parentTvi != null)
                {
                    tvi = findTviFromObjectRecursive(parentTvi, a_entry);
                }
                if (tvi != null)
                {
                    return tvi;
                }
            }

            return null;
        }
    }
}
