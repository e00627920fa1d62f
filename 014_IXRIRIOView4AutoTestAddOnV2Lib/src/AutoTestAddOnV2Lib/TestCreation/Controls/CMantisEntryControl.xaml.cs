/*
 * A user control for one entry that, from its delete click handler, raises DeleteEntry with its
 * DataContext as sender, so listeners receive the entry's data object instead of the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CMantisEntryControl.xaml
    /// </summary>
    public partial class CMantisEntryControl : UserControl
    {
        public event RoutedEventHandler DeleteEntry;

        private void DeleteEntry_Click(object sender, RoutedEventArgs e)
        {
            DeleteEntry?.Invoke(DataContext, e);
        }

        public CMantisEntryControl()
        {
            this.InitializeComponent();
        }
    }
}
