/*
 * Code-behind for the developer window that LorraViaItem opens in DEBUG builds;
 * InitializeComponent loads its XAML markup.
 */
namespace IXRIRIO.View4.LorraVia.Views;

using System.Windows;

/// <summary>
/// Interaction logic for DeveloperWindowView.xaml
/// </summary>
[System.Runtime.InteropServices.Guid("7C1923ED-DAC3-451C-9913-5AA013D44544")]
public partial class DeveloperWindowView : Window
{
    public DeveloperWindowView()
    {
        this.InitializeComponent();
    }
}
