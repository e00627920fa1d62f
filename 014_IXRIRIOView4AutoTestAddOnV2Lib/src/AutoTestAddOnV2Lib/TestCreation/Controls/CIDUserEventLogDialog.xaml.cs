/*
 * Window that collects two integer protocol IDs and two checkbox choices. The button handler
 * parses the text boxes, stores the results in public properties and closes the window, so the
 * code that opened it reads the properties afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CIDUserEventLogDialog.xaml
    /// </summary>
    public partial class CIDUserEventLogDialog : Window
    {
        public CIDUserEventLogDialog()
        {
            InitializeComponent();
        }

        public int ProtocolID1 { get; set; }
        public int ProtocolID2 { get; set; }

        public Boolean isEventSelected { get; set; }
        public Boolean isTypeSelected { get; set; }

        private void buttonClick_Click(object sender, RoutedEventArgs e)
        {

            // Empty or non-numeric text keeps the dialog open and both IDs unchanged.
            if (!int.TryParse(this.textBoxID1.Text, out int id1) || !int.TryParse(this.textBoxID2.Text, out int id2))
                return;
            ProtocolID1 = id1;
            ProtocolID2 = id2;

            // Both flags are cleared before the checkboxes are read, so a reused dialog does not
            // keep choices from an earlier click.
            isEventSelected = false;
            isTypeSelected = false;

            if (this.eventCheckbox.IsChecked.Value)
            {
                isEventSelected = true;
            }
            if (this.typeCheckbox.IsChecked.Value)
            {
                isTypeSelected = true;
            }

            // Close is reached only after both IDs parsed; closing the window another way leaves
            // all four properties as they were.
            Close();
        }

        private void TextBox_TextChanged_ID_2(object sender, TextChangedEventArgs e)
        {

        }

        private void TextBox_TextChanged_ID_1(object sender, TextChangedEventArgs e)
        {

        }

        private void CheckBox_Event_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckBox_Type_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
