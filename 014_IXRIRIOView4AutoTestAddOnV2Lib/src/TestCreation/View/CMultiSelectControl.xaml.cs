using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View
{
    /// <summary>
    /// UserControl class which implements the IValueEditCtrl-Interface that offers implementations for such controls.
    /// This implementation enables the selection of multiple values for an e.g. Boolean (True, False) parameter.
    /// </summary>
    public partial class CMultiSelectControl : UserControl, IValueEditCtrl
    {
        /// <summary>
        /// Watch EnumTestStep
        /// </summary>
        public CWatchTestStep.EWatchTestStep WatchTestStep { get; set; }

        /// <summary>
        /// GUI MultiSelect SetParameter ViewModel
        /// </summary>
        public CWatchParameterInfoViewModel GetSetParameterValuesViewModel { get; set; }

        /**
         * Private member
         */
        private IList<int> m_selectedIndices = new List<int>();

        /**
         * public properties
         */

        private static readonly DependencyProperty checkedItemsProperty = DependencyProperty.Register(
            "checkedItems",
            typeof(string),
            typeof(CMultiSelectControl),
            new FrameworkPropertyMetadata(string.Empty)
        );

        /// <summary>
        /// Comma-separated text of the ticked entries, shown by the TextBlock. It is recomputed on
        /// every CheckBox toggle and whenever entries is replaced.
        /// </summary>
        public string checkedItems
        {
            get { return (string)GetValue(checkedItemsProperty); }
            set { SetValue(checkedItemsProperty, value); }
        }

        /// <summary>
        /// The callback runs only when a different list is assigned. Changing items inside the same
        /// list from code refreshes neither checkedItems nor selectedIndices.
        /// </summary>
        private static readonly DependencyProperty entriesProperty = DependencyProperty.Register(
            "entries",
            typeof(IList<CMultiSelectItem>),
            typeof(CMultiSelectControl),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(entries_Changed))
        );

        public IList<CMultiSelectItem> entries
        {
            get { return (IList<CMultiSelectItem>)GetValue(entriesProperty); }
            set { SetValue(entriesProperty, value); }
        }

        /// <summary>
        /// Implementation of the IValueEditCtrl-Interface.
        /// Must always be ListBox-State, because the MultiSelection simply has 0>n selectedIndicies.
        /// </summary>
        public StateValueEditCtrl state { get { return StateValueEditCtrl.ListBox; } }

        /// <summary>
        /// Implementation of the IValueEditCtrl-Interface.
        /// The SelectionChanged event handler for the MultiSelection.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;

        /// <summary>
        /// Implementation of the IValueEditCtrl-Interface.
        /// Not used in this implementation.
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// Implementation of the IValueEditCtrl-Interface.
        /// The baseParameter to the TestStep.
        /// </summary>
        object IValueEditCtrl.Tag
        {
            // Routes the interface Tag to FrameworkElement.Tag, so both names read and write the
            // same value.
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        /// <summary>
        /// Property for the MultiSelect-Indices
        /// </summary>
        public IList<int> selectedIndices
        {
            get
            {
                // Holds the ascending indices into entries of the ticked items, rebuilt by
                // getCheckedItemString.
                return m_selectedIndices;
            }
            private set
            {
                m_selectedIndices = value;
            }
        }

        public CAutoTestBasisParameter Parameter { get; set; }

        public CMultiSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Implementation of the change event for each CheckBox.
        /// Updates the checkedItems string consisting of all selectedItems 
        /// and fires the SelectionChanged event.
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_routedEventArgs"></param>
        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Recompute before raising SelectionChanged so handlers already see the new
            // checkedItems and selectedIndices.
            checkedItems = getCheckedItemString();

            if (SelectionChanged != null)
            {
                SelectionChanged(this, a_routedEventArgs);
            }
        }

        /// <summary>
        /// Implementation of the change callback for the entries which occurs only 
        /// the data source i.e. through setting the property itemsSource for this MultiSelection.
        /// Updates the checkedItems string consisting of all selectedItems.
        /// </summary>
        /// <param name="a_dependencyObject"></param>
        /// <param name="a_dependencyPropertyChangedEventArgs"></param>
        private static void entries_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
        {
            // The cast holds because the property is registered with CMultiSelectControl as owner.
            CMultiSelectControl control = (CMultiSelectControl)a_dependencyObject;
            control.checkedItems = control.getCheckedItemString();
        }

        /// <summary>
        /// Builds the display string and, as a side effect, refills selectedIndices. A null entries
        /// list yields an empty string.
        /// </summary>
        private string getCheckedItemString()
        {
            if (entries == null) { return ""; }
            // Cleared first so unticked entries drop out of the indices.
            selectedIndices.Clear();
            string checkedItemString = string.Empty;

            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].isSelected)
                {
                    checkedItemString += entries[i].text + ", ";
                    if (!(selectedIndices.Contains(i))) { selectedIndices.Add(i); }
                }
            }
            // Drops the trailing separator: ticking True and False gives "True, False, " and then
            // "True, False". Trailing commas or spaces of the last text are trimmed too.
            return checkedItemString.TrimEnd(new char[] { ',', ' ' });
        }
    }
}
