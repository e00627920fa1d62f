/*
 * Code-behind for a user control that toggles a popup toggle button on a left mouse press over the
 * preview text.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestSteps.CheckParameterStep
{
    public partial class CParameterInfosView : UserControl
    {
        #region Switching off/on

        public CParameterInfosView()
        {
            InitializeComponent();
        }

        private void PreviewText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // IsChecked is a bool?, so negating a null (indeterminate) state gives null again,
                // not true.
                m_ctrlPopupToggleButton.IsChecked = !m_ctrlPopupToggleButton.IsChecked;
            }
        }

        #endregion Switching off/on

    }

}
