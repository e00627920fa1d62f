using IXRIRIO.Common;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities
{
    /// <summary>
    /// Represents an activity that exports data sources to a device.
    /// </summary>
    public interface IExportActivity : IActivity
    {
        /// <summary>
        /// Gets the service that manages exporter related data objects.
        /// </summary>
        IDataManagerService DataManagerService { get; }

        /// <summary>
        /// Flag that can/must be set to <c>true</c> by the user interface in order to interrupt and cancel an activity because of a user interaction (Suppress any asynchronous calls and hide any potential warning dialog/message boxes).
        /// </summary>
        bool IsCancelledByUserInteraction { get; set; }

        /// <summary>
        /// Gets the Trovis View module service that is to be used.
        /// </summary>
        ITrovisViewModuleService TrovisViewModuleService { get; }

    }
}
