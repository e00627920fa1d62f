/*
 * A window that shows a CEditLineUserControl built from the application info and axis names,
 * exposed through editLineUserControl. Its size is scaled by the global zoom factor. When it
 * loads, it refreshes the range text boxes and minimum range; each time it becomes visible, it
 * trims repeated last points and zooms the X axis.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TrovisView4Logic;


namespace IXRIRIO.TrovisCommonTools3.EditLineDialog
{
    /// <summary>
    /// Interaktionslogik für CWPFEditLineDlg.xaml
    /// </summary>
    public partial class CWPFEditLineDlg : Window
    {
        public CEditLineUserControl editLineUserControl { get; private set; }


        public CWPFEditLineDlg(IXRIRIO.CoreObjects.IApplicationInfo a_appInfo, string a_strXName, string a_strYName)
        {
            InitializeComponent();
            editLineUserControl = new CEditLineUserControl(a_appInfo, a_strXName, a_strYName);
            // Replacing Content discards whatever the XAML placed in the window.
            this.Content = editLineUserControl;

            // Application.Current is null when no WPF Application exists.
            if (Application.Current != null)
            {
                this.Icon = Application.Current.MainWindow.Icon;
            }

            // Scales the XAML size, e.g. width 600 at zoom 1.5 becomes 900.
            this.Width *= IXRIRIO.CommonWPFControls.CZoomFactor.globalZoomFactor.zoomFactor;
            this.Height *= IXRIRIO.CommonWPFControls.CZoomFactor.globalZoomFactor.zoomFactor;
        }

        private void mySelf_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Also fires on hiding, so only act when shown.
            if (this.IsVisible)
            {
                editLineUserControl.removeEqualLastPointsIfRequired();
                editLineUserControl.zoomXAxe();
            }

        }

        private void mySelf_Loaded(object sender, RoutedEventArgs e)
        {
            editLineUserControl.updateRangeTextBoxesAndLabels();
            editLineUserControl.updateMinmumRange();
        }
    }
}
