using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.CommonTreeAddOn
{
  public partial class CCommonBaseTreeControl : UserControl
  {
    // Constructor

    public CCommonBaseTreeControl()
    {
    }
  }
}
