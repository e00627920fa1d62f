using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// Represents an activity of an export.
    /// </summary>
    public interface IExportActivity : IActivity
    {
        IDataManagerService DataManagerService { get; }

        /// <summary>
        /// Set by the user interface to cancel the activity.
        /// </summary>
        bool IsCancelledByUserInteraction { get; set; }

        ITrovisViewModuleService TrovisViewModuleService { get; }
    }
}
