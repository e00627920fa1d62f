/*
 * Code-behind for a control that edits the Jama entries of a CControlDescriptionEntry data
 * context. The item-ID text box opens a popup when it gains focus, accepts only digit input, and
 * pushes its text to the binding source after a debounce delay. Card events add an entry only when
 * no entry with the same unique ID exists, or remove the entry matching that ID.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CJamaEntries.xaml
    /// </summary>
    public partial class CJamaEntries : UserControl
    {
        public CJamaEntries()
        {
            InitializeComponent();
        }

        private void m_ctrlJamaItemIdTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            m_ctrlJamaItemPopup.IsOpen = true;
            // Marks the focus event handled so it does not route further up the tree.
            e.Handled = true;
        }

        private async void m_ctrlJamaItemIdTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                string result = null;
                // Waits through Debouncer with a 500 ms delay; result stays null unless the
                // callback assigns the text.
                await Debouncer.DelayProcessing(textBox.Text, x => result = x, 500);
                if (result != null)
                {
                    (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
            }
        }

        private void m_ctrlJamaItemIdTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("^[0-9]+");
            // Setting Handled cancels the input: typing "7" is kept, typing "a" is dropped because
            // the pattern needs a leading digit.
            e.Handled = !regex.IsMatch((e.Text));
        }

        private void CJamaEntryCard_RemoveJamaItem(object sender, RoutedEventArgs e)
        {
            // The routed event's sender is cast to the entry view model, so these handlers expect
            // the card to raise them with its view model as the source.
            CJamaEntryViewModel jamaItem = (CJamaEntryViewModel)sender;
            CControlDescriptionEntry curControlDescription = DataContext as CControlDescriptionEntry;
            curControlDescription.JamaEntries.Remove(curControlDescription.JamaEntries.FirstOrDefault(
                entry => entry.JamaUniqueId == jamaItem.JamaUniqueId));
        }

        private void CJamaEntryCard_AddJamaItem(object sender, RoutedEventArgs e)
        {
            CJamaEntryViewModel jamaItem = (CJamaEntryViewModel)sender;
            CControlDescriptionEntry curControlDescription = DataContext as CControlDescriptionEntry;
            // Entries are matched by JamaUniqueId, so adding an ID already in the list changes
            // nothing and each ID appears at most once.
            if (curControlDescription.JamaEntries.FirstOrDefault(j => j.JamaUniqueId == jamaItem.JamaUniqueId) == null)
            {
                curControlDescription.JamaEntries.Add(jamaItem);
            }
        }
    }
}
