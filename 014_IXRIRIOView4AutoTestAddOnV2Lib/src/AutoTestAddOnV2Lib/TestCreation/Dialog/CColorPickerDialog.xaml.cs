using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Dialog
{
    /// <summary>
    /// Asks for a colour, starting from a_color; after OK its ColorPickerControl holds the chosen
    /// one.
    /// </summary>
    public partial class CColorPickerDialog : Window
    {
        public CColorPickerDialog(Color a_color)
        {
            InitializeComponent();
            ColorPickerControl.SelectedColor = a_color;
        }

        private void BtnClick_OK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
