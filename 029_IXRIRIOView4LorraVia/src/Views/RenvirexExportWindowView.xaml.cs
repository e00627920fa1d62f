/*
 * Code-behind for the floating window that OpenAddOnWindow fills with the export view;
 * InitializeComponent loads its XAML markup.
 */
namespace IXRIRIO.View4.LorraVia.Views;

using System.Windows;

/// <summary>
/// Interaction logic for RenvirexExportWindowView.xaml
/// </summary>
[System.Runtime.InteropServices.Guid("B6466C44-C4E7-4080-92B5-70A78964D071")]
public partial class RenvirexExportWindowView : Window
{
    public RenvirexExportWindowView()
    {
        this.InitializeComponent();
    }
}
