/*
 * The host calls setDatabase to set up the add-on. It reads the process command line, matches the
 * shared language manager to the database language and keeps it matched, then builds the single
 * window. The other host callbacks do nothing. Only windows are contributed, and the menu, toolbar
 * and column lists are null.
 */
using System.Reflection;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn
{
    public class TrovisERPExporterAddOn : ITV4AddOn
    {
        /// <summary>
        /// Each read wraps the current window in a new array, so before setDatabase runs the list
        /// holds one null entry.
        /// </summary>
        public IList<IAddOnWindow> addOnWindows => new IAddOnWindow[] { m_window };
        public IList<IAddOnMenuItem> addOnMenuItems => null;
        public IList<IAddOnToolBarItem> addOnToolBarItems => null;
        public IList<IAddOnListViewColumn> addOnListViewColumns => null;

        /// <summary>
        /// Taken from the assembly's informational version attribute, and null if that attribute is
        /// absent.
        /// </summary>
        public static string AddOnVersion { get; } = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

        private TrovisERPExporterAddOnWindow m_window;

        public void setDatabase(IBaseDatabase a_baseDatabase)
        {
            // Parse returns null when no argument carries the add-on's switch, and the window
            // treats null as no serial number and no module-change launch. Parse throws on an
            // unsupported key or a missing serial number.
            var commandLineArguments = TrovisERPExporterAddOnCommandLineArguments.Parse(Environment.GetCommandLineArgs());

            TrovisERPExporterAddOnResources.LanguageManager.setLanguage(a_baseDatabase.language);

            a_baseDatabase.languageChangedEvent += delegate (object _, EventArgs _)
            {
                TrovisERPExporterAddOnResources.LanguageManager.setLanguage(a_baseDatabase.language);
            };

            m_window = new TrovisERPExporterAddOnWindow(a_baseDatabase, commandLineArguments);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }
    }
}
