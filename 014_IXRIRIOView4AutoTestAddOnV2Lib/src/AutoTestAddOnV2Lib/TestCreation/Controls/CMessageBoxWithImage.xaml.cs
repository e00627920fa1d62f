/*
 * Code-behind for a window whose content is defined entirely in its XAML and loaded by the
 * constructor.
 */
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    public partial class CMessageBoxWithImage : Window
    {
        /*=============================================*/
        /**
         * The constructor.
         */
        public CMessageBoxWithImage()
        {
            InitializeComponent();
        }
    }
}
