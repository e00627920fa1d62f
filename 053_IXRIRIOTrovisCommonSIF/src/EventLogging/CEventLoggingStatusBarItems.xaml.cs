/*
 * Code-behind for a status bar control whose layout comes from its XAML; constructing it only
 * loads that markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.TrovisCommonSIF.EventLogging
{
    /// <summary>
    /// Interaction logic for CEventLoggingStatusBar.xaml
    /// </summary>
    public partial class CEventLoggingStatusBar : StatusBar
    {
        public CEventLoggingStatusBar()
        {
            InitializeComponent();
        }
    }
}
