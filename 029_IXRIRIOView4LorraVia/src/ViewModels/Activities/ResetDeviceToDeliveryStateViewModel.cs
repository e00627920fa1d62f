using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.Common;
using System;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
    /// <summary>
    /// ViewModel implementation for ResetDeviceToDeliveryStateActivity. If you want to extend this ViewModel create a class that inherits from ResetDeviceToDeliveryStateViewModel
    /// </summary>
    public class ResetDeviceToDeliveryStateViewModel : ExportActivityViewModel
    {
        #region Fields

        private ResetDeviceToDeliveryStateActivity m_resetDeviceToDeliveryStateActivity;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ResetDeviceToDeliveryStateViewModel class
        /// </summary>
        /// <param name="a_exportActivity"></param>
        public ResetDeviceToDeliveryStateViewModel(IExportActivity a_exportActivity)
            : base(a_exportActivity)
        {
        }

        #endregion Constructors

        #region Methods

        private void ExportActivity_Executed(object sender, EventArgs e)
        {
            // Once the reset has run there is nothing left to confirm, so the buttons are hidden.
            this.ShowButtonsArea = false;
            this.UpdateStatusInfoObjects();
        }

        /// <summary>
        /// This method is called after setting the Activity. Use this method to subscribe to the Executed event of the Activity in your specific ViewModel.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (this.ExportActivity is ResetDeviceToDeliveryStateActivity resetDeviceToDeliveryStateActivity)
            {
                // Kept as the concrete type; the base class only exposes the activity as
                // IExportActivity.
                this.m_resetDeviceToDeliveryStateActivity = resetDeviceToDeliveryStateActivity;
            }
            else
            {
                // Thrown from inside the base constructor, so a wrong activity type prevents
                // construction.
                throw new ArgumentException("This view model supports only activities of type 'ResetDeviceToDeliveryStateActivity'!");
            }

            // A newly loaded record makes old status entries stale, so they are cleared on the
            // dispatcher thread because the collection is bound to the UI.
            this.ExportActivity.DataManagerService.DataRecordLoaded += (sender, e) =>
            {
                this.ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(this.StatusInfoObjects.Clear);
            };
            // Only Executed is handled; this view model shows a result after the reset, not
            // progress during it.
            this.ExportActivity.Executed += this.ExportActivity_Executed;
        }

        private void UpdateStatusInfoObjects()
        {
            this.ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                // Clearing first means a cancelled activity leaves the list empty rather than
                // showing an older message.
                this.StatusInfoObjects.Clear();
                if (this.ExportActivity.isCancelled)
                {
                    return;
                }
                try
                {
                    // Add a new status info in case the ExportActivity.message is not null or empty.
                    if (!string.IsNullOrWhiteSpace(this.ExportActivity.message))
                    {
                        // The activity message is shown as a plain status entry; only a non-blank
                        // message produces one.
                        StatusInfo statusInfo = new StatusInfo(this.ExportActivity.message, StatusSeverity.Message, Guid.NewGuid(), this);
                        this.StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, this.ExportActivity.TrovisViewModuleService));
                    }
                }
                catch (Exception ex)
                {
                    StatusInfo statusInfo = new StatusInfo(ex.Message, StatusSeverity.Error, Guid.NewGuid(), this);
                    this.StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, this.ExportActivity.TrovisViewModuleService));
                    // A failure while building the list is shown and also recorded on the activity
                    // as its error.
                    this.ExportActivity.setError(ex.Message);
                }
            });
        }

        #endregion Methods
    }
}
