/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent; it adds no state or logic of its own.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.View
{
    /// <summary>
    /// Interaction logic for CMultiSelectParameterValues.xaml
    /// </summary>
    public partial class CMultiSelectParameterValues : UserControl
    {
        public CMultiSelectParameterValues()
        {
            InitializeComponent();
        }
    }
}
