using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
  /// <summary>
  /// Interaction logic for CTestDeviceWindow.xaml
  /// </summary>
  public partial class CTestDeviceWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
  }
}
