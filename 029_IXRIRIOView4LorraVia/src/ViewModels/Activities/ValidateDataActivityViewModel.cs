/*
 * Shows the validation results of a ValidateDataActivity as a list of status entries and decides
 * whether the user may continue. OnInitialized, run from the base constructor, subscribes to the
 * activity's Executing and Executed events and to record loading; while the activity executes, the
 * current data record's StatusInfoInvalidated event triggers refreshes. Each refresh rebuilds
 * StatusInfoObjects on the dispatcher thread from the record's status infos plus the activity's
 * error message, then enables Continue only if no entry has Error severity.
 */
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// ViewModel implementation for ValidateDataActivity. If you want to extend this ViewModel create a class that inherits from ValidateDataActivityViewModel
    /// </summary>
    public class ValidateDataActivityViewModel : ExportActivityViewModel
    {
        #region Fields

        /// <summary>
        /// Typed reference to the activity, used for ConfirmProceeding and the Continue condition.
        /// </summary>
        private ValidateDataActivity m_validateDataActivity;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ValidateDataActivityViewModel class
        /// </summary>
        /// <param name="a_exportActivity"></param>
        public ValidateDataActivityViewModel(IExportActivity a_exportActivity)
            : base(a_exportActivity)
        {
        }

        #endregion Constructors

        #region Methods

        private void DataRecord_StatusInfoInvalidated(object sender, EventArgs e)
        {
            this.UpdateStatusInfoObjects();
        }

        private void ExportActivity_Executed(object sender, EventArgs e)
        {
            // Requires a loaded DataRecord; removes the handler added in ExportActivity_Executing
            // so later invalidations no longer refresh the list.
            this.ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated -= this.DataRecord_StatusInfoInvalidated;
            this.ShowButtonsArea = false;
            this.UpdateStatusInfoObjects();
        }

        private void ExportActivity_Executing(object sender, EventArgs e)
        {
            // Requires a loaded DataRecord when execution starts; from here on each invalidation
            // of its status info rebuilds the list.
            this.ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated += this.DataRecord_StatusInfoInvalidated;
            this.ShowButtonsArea = true;
            this.UpdateStatusInfoObjects();
        }

        /// <summary>
        /// This method is called after setting the Activity. Use this method to subscribe to the Executed event of the Activity in your specific ViewModel.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (this.ExportActivity is ValidateDataActivity validateDataActivity)
            {
                this.m_validateDataActivity = validateDataActivity;
            }
            else
            {
                // Any other activity type is rejected while the base constructor runs, so no
                // instance is created.
                throw new ArgumentException("This view model supports only activities of type 'ValidateDataActivity'!");
            }
            this.ExportActivity.DataManagerService.DataRecordLoaded += (sender, e) =>
            {
                // A newly loaded record clears the list on the dispatcher thread until the next
                // refresh.
                this.ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(this.StatusInfoObjects.Clear);
            };
            this.ExportActivity.Executing += this.ExportActivity_Executing;
            this.ExportActivity.Executed += this.ExportActivity_Executed;
            this.CancelCommand = new CRelayCommand(() =>
            {
                // Cancel only sets the user-interaction flag on the activity.
                this.ExportActivity.IsCancelledByUserInteraction = true;
            });
            // CanExecute is true only when a record exists and HasError is false: with no record,
            // null == false evaluates to false.
            this.ContinueCommand = new CRelayCommand(this.m_validateDataActivity.ConfirmProceeding, () => this.m_validateDataActivity.DataManagerService.DataRecord?.HasError == false);
        }

        private void UpdateStatusInfoObjects()
        {
            // Make sure we are in the dispatcher thread.
            this.ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                this.StatusInfoObjects.Clear();
                // A cancelled activity leaves the list empty and returns before
                // IsContinueButtonEnabled is recomputed, so the button keeps its previous state.
                if (this.ExportActivity.isCancelled)
                {
                    return;
                }
                try
                {
                    var statusInfos = this.ExportActivity.DataManagerService.DataRecord?.GetStatusInfo();
                    // A null or empty status sequence adds nothing.
                    if (statusInfos != null && statusInfos.Count() > 0)
                    {
                        foreach (var statusInfo in statusInfos)
                        {
                            this.StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, this.ExportActivity.TrovisViewModuleService));
                        }
                    }
                    // Add a new status info in case the ExportActivity.errorMessage is not null or empty.
                    if (!string.IsNullOrWhiteSpace(this.ExportActivity.errorMessage))
                    {
                        // The activity's error message becomes an extra Error entry, which on its
                        // own disables Continue.
                        StatusInfo statusInfo = new StatusInfo(this.ExportActivity.errorMessage, StatusSeverity.Error, Guid.NewGuid(), this);
                        this.StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, this.ExportActivity.TrovisViewModuleService));
                    }
                }
                catch (Exception ex)
                {
                    StatusInfo statusInfo = new StatusInfo(ex.Message, StatusSeverity.Error, Guid.NewGuid(), this);
                    this.StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, this.ExportActivity.TrovisViewModuleService));
                    // A failure while building the list is shown as an Error entry and also
                    // recorded on the activity.
                    this.ExportActivity.setError(ex.Message);
                }
                // Counts Error entries: one Message and one Error entry give 1, so Continue is
                // disabled; Message-level entries alone give 0 and enable it.
                this.IsContinueButtonEnabled = this.StatusInfoObjects.Count(a_statusInfoVieModel => a_statusInfoVieModel.StatusInfo.Severity == StatusSeverity.Error) == 0;
            });
        }

        #endregion Methods
    }
}
