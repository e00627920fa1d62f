/*
 * Code-behind for a tab page whose whole layout comes from its XAML, which the constructor loads
 * and builds.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    public partial class CMessageBoxSettings : TabItem
    {
        #region Constructors and Destructors Definition
        /*=============================================*/
        /**
         * The constructor.
         */
        public CMessageBoxSettings()
        {
            InitializeComponent();
        }
        #endregion
    }
}
