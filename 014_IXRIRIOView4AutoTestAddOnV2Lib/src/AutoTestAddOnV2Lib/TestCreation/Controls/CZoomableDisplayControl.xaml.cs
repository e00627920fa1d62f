/*
 * Code-behind for a control that shows a scaled image and makes a zoom element visible only while
 * the mouse is over that image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    ///     Interaction logic for CZoomableDisplayControl.xaml
    /// </summary>
    public partial class CZoomableDisplayControl : UserControl
    {
        /// <summary>
        /// The property is registered as an attached property with a default of false, and the
        /// ShowCoordinates instance property wraps it for use on this control.
        /// </summary>
        public static DependencyProperty ShowCoordinatesProperty =
            DependencyProperty.RegisterAttached(nameof(ShowCoordinates), typeof(bool), typeof(CZoomableDisplayControl),
                                                new PropertyMetadata(false));

        public CZoomableDisplayControl()
        {
            InitializeComponent();
        }

        public bool ShowCoordinates
        {
            get => (bool) GetValue(ShowCoordinatesProperty);
            set => SetValue(ShowCoordinatesProperty, value);
        }

        private void DisplayImageScaled_MouseEnter(object sender, MouseEventArgs e)
        {
            m_ctrlDisplayImageZoom.Visibility = Visibility.Visible;
        }

        private void DisplayImageScaled_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the zoom element's layout space after the mouse
            // leaves.
            m_ctrlDisplayImageZoom.Visibility = Visibility.Hidden;
        }
    }
}
