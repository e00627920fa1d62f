using System.Windows;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// The dialog of the measuring range evaluation; its view model does the work.
    /// </summary>
    public partial class CFillingLevelEvaluationDialogView : Window
    {
        public CFillingLevelEvaluationDialogView()
        {
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
        }
    }
}
