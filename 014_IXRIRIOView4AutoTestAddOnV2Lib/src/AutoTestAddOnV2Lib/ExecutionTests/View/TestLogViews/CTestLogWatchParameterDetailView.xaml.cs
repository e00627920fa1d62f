/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * the generated InitializeComponent call.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View.TestLogViews {
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CTestLogWatchParameterDetailView.xaml
    /// </summary>
    public partial class CTestLogWatchParameterDetailView : UserControl {
        public CTestLogWatchParameterDetailView() {
            InitializeComponent();
        }
    }
}
