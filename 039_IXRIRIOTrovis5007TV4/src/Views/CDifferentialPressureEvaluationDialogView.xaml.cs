using System.Windows;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// The dialog of the measuring range evaluation; its view model does the work.
    /// </summary>
    public partial class CDifferentialPressureEvaluationDialogView : Window
    {
        public CDifferentialPressureEvaluationDialogView()
        {
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
        }
    }
}
