using System.Globalization;
using System.Windows;

using IXRIRIO.StandardTrovis5007_TV4.Characteristics;
using IXRIRIO.StandardTrovis5007_TV4.Containers;
using IXRIRIO.StandardTrovis5007_TV4.Media;
using IXRIRIO.Trovis5007_TV4.ViewModels;

namespace IXRIRIO.Trovis5007_TV4.Views
{
    /// <summary>
    /// Shows the fill level table of a tank up to its permissible height (see
    /// <see cref="CFillLevelTable"/>).
    /// </summary>
    public partial class CFillLevelTableWindow : Window
    {
        private const int STEPS = 20;

        public CFillLevelTableWindow(CContainer a_container, CMedium a_medium, CContainerSystem a_containerSystem, CCharacteristic a_characteristic, double a_fPermissibleHeight)
        {
            InitializeComponent();
            CStaticLanguage.rm.translateControl(this);
            m_ctrlFillLevelDataGrid.ItemsSource = new CFillLevelTable(a_container, a_medium, a_containerSystem, a_fPermissibleHeight, STEPS).rows;
        }

        /// <summary>
        /// The height of the measuring line (m), shown above the table.
        /// </summary>
        public double containerHs
        {
            set { m_ctrlMeasuringLineTextBlock.Text = "Hs = " + value.ToString("0.000", CultureInfo.CurrentCulture) + " m"; }
        }
    }
}
