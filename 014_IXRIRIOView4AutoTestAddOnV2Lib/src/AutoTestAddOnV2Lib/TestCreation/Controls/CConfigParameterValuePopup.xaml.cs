using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Configuration parameter popup control
    /// </summary>
    public partial class CConfigParameterValuePopup : UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public CConfigParameterValuePopup()
        {
            // The popup opens and closes through the toggle button's IsChecked, bound two-way in
            // XAML, so no code-behind logic is needed.
            InitializeComponent();
        }
    }
}
