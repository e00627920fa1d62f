/*
 * Code-behind for a conversion view: double-clicking a list row whose data is a converted-field
 * log entry asks that entry to select itself in the GUI.
 */
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CTestConversionView.xaml
    /// </summary>
    public partial class CTestConversionView : UserControl
    {
        public CTestConversionView()
        {
            InitializeComponent();
        }

        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Rows bound to any other data type are ignored; the sender must be a ListViewItem, or
            // the cast throws.
            if (((ListViewItem)(sender)).DataContext is CTestConversionViewModel.CConvertedFieldLogViewModel a_Item == false)
            {
                return;
            }

            a_Item.SelectInGui();
        }
    }
}
