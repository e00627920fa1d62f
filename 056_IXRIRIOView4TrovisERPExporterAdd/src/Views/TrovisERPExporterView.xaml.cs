/*
 * Code-behind for the export view, which receives its view model through the constructor.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Views
{
    [Guid("E220FE75-111D-4F37-B123-7C499E7B0CD8")]
    public partial class TrovisERPExporterView : UserControl
    {
        public TrovisERPExporterView(TrovisERPExporterViewModel a_exportWindowViewModel)
        {
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads already find the view model.
            DataContext = a_exportWindowViewModel;

            InitializeComponent();
        }
    }
}
