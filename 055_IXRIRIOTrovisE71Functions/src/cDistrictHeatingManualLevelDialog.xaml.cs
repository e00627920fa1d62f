using System.Windows;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Dialog for the district heating manual level.
    /// </summary>
    public partial class CDistrictHeatingManualLevelDialog : Window
    {
        public CDistrictHeatingManualLevelDialog()
        {
            // Builds the XAML layout (heading label above a bordered main area); named controls
            // are null until this runs.
            InitializeComponent();
        }
    }
}
