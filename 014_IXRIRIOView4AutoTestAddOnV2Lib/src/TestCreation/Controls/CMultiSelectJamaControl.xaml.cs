/*
 * Shows a list of checkable CMultiSelectItem entries and derives two views of the selection from
 * the items' own isSelected flags: checkedItems, a display string of the checked texts, and
 * selectedIndices, their positions. Both are recomputed when the entries list is replaced and
 * whenever a checkbox changes; after a checkbox change the SelectionChanged event fires.
 * Subscribers call getCheckedItemValues to get the checked values. The control keeps no selection
 * state apart from the items' flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CMultiSelectJamaControl.xaml
    /// </summary>
    public partial class CMultiSelectJamaControl : UserControl
    {
        /// <summary>
        /// Holds the checked texts joined by ", ", for example "Status, Priority"; it is empty when
        /// nothing is checked or entries is null.
        /// </summary>
        private static readonly DependencyProperty checkedItemsProperty =
            DependencyProperty.Register("checkedItems", typeof(string),
            typeof(CMultiSelectJamaControl), new FrameworkPropertyMetadata(string.Empty));


        public string checkedItems
        {
            get { return (string)GetValue(checkedItemsProperty); }
            set { SetValue(checkedItemsProperty, value); }
        }

        /// <summary>
        /// The callback runs only when a different list is assigned; toggling items in the current
        /// list is covered by the checkbox handler instead.
        /// </summary>
        private static readonly DependencyProperty entriesProperty =
            DependencyProperty.Register("entries", typeof(IList<CMultiSelectItem>),
            typeof(CMultiSelectJamaControl), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(entries_Changed)));

        public CMultiSelectJamaControl()
        {
            InitializeComponent();
        }

        public IList<CMultiSelectItem> entries
        {
            get { return (IList<CMultiSelectItem>)GetValue(entriesProperty); }
            set { SetValue(entriesProperty, value); }
        }

        /// <summary>
        /// Cleared and refilled by getCheckedItemString, in ascending index order.
        /// </summary>
        private IList<int> m_selectedIndices = new List<int>();

        public IList<int> selectedIndices
        {
            get { return this.m_selectedIndices; }
            private set { this.m_selectedIndices = value; }
        }

        public event RoutedEventHandler SelectionChanged;

        #region internal methods

        /// <summary>
        /// checkbox checked+unchecked handler
        /// </summary>
        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // The string is updated before the event fires, so subscribers already see the new
            // selection.
            this.checkedItems = this.getCheckedItemString();

            if (this.SelectionChanged != null)
                this.SelectionChanged(this, a_routedEventArgs);

        }

        /// <summary>
        /// entries collection changed handler
        /// </summary>
        private static void entries_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {

            CMultiSelectJamaControl multiSelectControl = (CMultiSelectJamaControl)a_dependencyObject;
            multiSelectControl.checkedItems = multiSelectControl.getCheckedItemString();
        }

        /// <summary>
        /// read status of checkboxes and generate text string
        /// </summary>
        private string getCheckedItemString()
        {
            // With a null list the method returns "" before clearing, so selectedIndices keeps its
            // previous contents.
            if(entries == null)
                return "";

            this.selectedIndices.Clear();
            string strCheckedItems = string.Empty;
            for(int n = 0; n < entries.Count; n++)
            {
                if(entries[n].isSelected)
                {
                    strCheckedItems += entries[n].text + ", ";
                    if (!this.selectedIndices.Contains(n))
                        this.selectedIndices.Add(n);
                }
            }
            // Example: with texts A, B and C and only A and C checked, the string "A, C, " becomes
            // "A, C". TrimEnd also strips commas or spaces at the end of the last text itself.
            return strCheckedItems.TrimEnd(new char[] { ',', ' ' });
        }

        // returns the items values as comma separated list
        public string getCheckedItemValues()
        {
            if(entries == null)
                return "";

            string strCheckedItems = string.Empty;
            for(int n = 0; n < entries.Count; n++)
            {
                if(entries[n].isSelected)
                {
                    strCheckedItems += entries[n].value + ",";
                }
            }
            return strCheckedItems.TrimEnd(new char[] { ',', ' ' });
        }
        #endregion
    }
}
