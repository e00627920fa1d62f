using System.Windows;

using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.ViewModels;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// The overview of a tank and its medium with the tank's drawing; OK takes the media
    /// parameters over, Cancel does not.
    /// </summary>
    public partial class COverviewWindowView : Window
    {
        public COverviewWindowView(IApplicationInfo a_applicationInfo)
        {
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
            Title = a_applicationInfo.applicationTitle;
            DataContextChanged += (s, e) =>
            {
                if (DataContext is COverviewWindowViewModel viewModel)
                {
                    m_ctrlTankImage.Content = CContainerDrawing.drawContainerImage(viewModel.tank.container, "D", "H", "Hz", viewModel.tank.container.measuringLineHeight, "Hs", viewModel.tank.containerSystem.nominalCapacity, viewModel.tank.characteristic);
                }
            };
        }

        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
