using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog
{
    /// <summary>
    /// Edits the public properties of an object in place (the caller hands in a copy and keeps it
    /// when the dialog ends with OK).
    /// </summary>
    public partial class DlgEditPropertiesGrid : Window
    {
        public DlgEditPropertiesGrid(object a_object)
        {
            InitializeComponent();
            m_ctrlPropertyGrid.SelectedObject = a_object;
        }

        private void BtnClick_OK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
