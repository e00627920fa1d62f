/*
 * Code-behind for the developer window. It only loads its XAML, and whoever creates it sets its
 * view model and owner.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Views
{
    [Guid("7C1923ED-DAC3-451C-9913-5AA013D44544")]
    public partial class DeveloperWindowView : Window
    {
        public DeveloperWindowView()
        {
            InitializeComponent();
        }
    }
}
