using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// The parts of the program that the export uses, as for the older export add-on (029), with
    /// the window's dispatcher and the program version.
    /// </summary>
    public class TrovisViewModuleService : LorraVia.Services.TrovisViewModuleService, ITrovisViewModuleService
    {
        public TrovisViewModuleService(IBaseDatabase a_database, bool a_isModuleChangeActive)
            : base(a_database, a_isModuleChangeActive)
        {
        }

        public Dispatcher Dispatcher
        {
            get { return Application.Current?.Dispatcher; }
        }

        /// <summary>
        /// Major and minor version of the program, e.g. "4.17".
        /// </summary>
        public string GetTV4Version()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version?.ToString(2);
        }
    }
}
