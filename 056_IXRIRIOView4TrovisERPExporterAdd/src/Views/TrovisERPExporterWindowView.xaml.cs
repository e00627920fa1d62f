/*
 * Code-behind for a window that only loads its XAML; no view model is assigned here.
 */
using System.Windows;
using System.Runtime.InteropServices;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Views
{
    [Guid("B6466C44-C4E7-4080-92B5-70A78964D071")]
    public partial class TrovisERPExporterWindowView : Window
    {
        public TrovisERPExporterWindowView()
        {
            InitializeComponent();
        }
    }
}
