/*
 * Code-behind for the export view. Its Guid attribute repeats LorraViaWindow's window GUID, and
 * InitializeComponent loads the XAML.
 */
namespace IXRIRIO.View4.LorraVia.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for RenvirexExportView.xaml
/// </summary>
[System.Runtime.InteropServices.Guid("E220FE75-111D-4F37-B123-7C499E7B0CD8")]
public partial class RenvirexExportView : UserControl
{
    public RenvirexExportView()
    {
        this.InitializeComponent();
    }
}
