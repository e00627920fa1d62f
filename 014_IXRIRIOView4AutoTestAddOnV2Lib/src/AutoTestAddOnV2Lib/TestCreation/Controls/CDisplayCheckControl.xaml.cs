/*
 * Code-behind for a WPF user control whose constructor only loads the layout and bindings declared
 * in its XAML, so all visible behaviour comes from that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Clipboard = System.Windows.Clipboard;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using Size = System.Windows.Size;
using System.Windows.Media.Effects;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CDisplayCheckControl.xaml
    /// </summary>
    public partial class CDisplayCheckControl : UserControl
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public CDisplayCheckControl()
        {
            // Builds the element tree from the XAML; elements named there stay null until this
            // call runs, so any code added here must follow it.
            InitializeComponent();
        }
    }
}
