using System.IO;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// The firmware update wizard. A module that ships its firmware updates
    /// ("&lt;ModuleKey&gt;_FirmwareUpdates.xml" beside the module database) starts with the normal
    /// update page, which offers the updates for the firmware read from the device; any other
    /// starts with the expert page, where the user chooses a firmware file.
    /// </summary>
    internal class CFirmwareUpdateWizard : CWizardWindow
    {
        public CFirmwareUpdateWizard(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        {
            Title = a_rm.getString("strFirmwareUpdateWizardTitle");
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            addLogo();
            string strConfigFile = Path.Combine(a_database.getAdditionalValue("ModuleDirectory") as string, (a_database.getAdditionalValue("ModuleKey") as string) + "_FirmwareUpdates.xml");
            if (File.Exists(strConfigFile))
            {
                startWith(new CNormalUpdatePage(a_rm, a_database, new CFirmwareUpdatesConfigFile(strConfigFile, a_database, a_database.language)));
            }
            else
            {
                startWith(new CExpertUpdatePage(a_rm, a_database));
            }
        }

        /// <summary>
        /// The logo the pages show ("firmwareUpdateImage"): a chip. The pages look it up while they
        /// are created, so it goes to the application's resources.
        /// </summary>
        private static void addLogo()
        {
            if (Application.Current.Resources.Contains("firmwareUpdateImage"))
            {
                return;
            }
            GeometryGroup chip = new GeometryGroup();
            chip.Children.Add(new RectangleGeometry(new Rect(8, 8, 32, 32), 2, 2));
            for (int i = 0; i < 4; i++)
            {
                chip.Children.Add(new RectangleGeometry(new Rect(12 + i * 7, 2, 3, 6)));
                chip.Children.Add(new RectangleGeometry(new Rect(12 + i * 7, 40, 3, 6)));
            }
            DrawingImage logo = new DrawingImage(new GeometryDrawing(Brushes.SteelBlue, new Pen(Brushes.DarkSlateGray, 1), chip));
            logo.Freeze();
            Application.Current.Resources["firmwareUpdateImage"] = logo;
        }
    }
}
