using System;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// The view model of the activities that need no view model of their own: it shows the
    /// activity's error.
    /// </summary>
    public class DefaultExportActivityViewModel : ExportActivityViewModel
    {
        public DefaultExportActivityViewModel(IExportActivity a_exportActivity)
            : base(a_exportActivity)
        {
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            ExportActivity.Reset += (sender, e) => UpdateStatusInfoObjects();
            ExportActivity.Executed += (sender, e) => UpdateStatusInfoObjects();
        }

        private void UpdateStatusInfoObjects()
        {
            // The list is rebuilt on the dispatcher thread, since the activities execute on the
            // export's worker thread.
            ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                // Cleared first, so a reset removes the last run's error.
                StatusInfoObjects.Clear();
                // A cancelled activity shows no error, even with a message set.
                if (!ExportActivity.isCancelled && !string.IsNullOrEmpty(ExportActivity.errorMessage))
                {
                    StatusInfo statusInfo = new StatusInfo(ExportActivity.errorMessage, StatusSeverity.Error, Guid.NewGuid(), this);
                    StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));
                }
            });
        }
    }
}
