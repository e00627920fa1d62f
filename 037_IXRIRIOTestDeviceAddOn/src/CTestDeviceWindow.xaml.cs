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
    /// <summary>
    /// A double click on a test entry shows its parameter in the main program's tree and list.
    /// </summary>
    private void m_ctrlListViewItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      CTreeNodeTestEntry entry = (CTreeNodeTestEntry)((ListViewItem)sender).DataContext;
      m_applicationRemoteControl.ensureVisibilityOfTreeNode(entry.treeNode);
      e.Handled = true;
    }
  }
}
