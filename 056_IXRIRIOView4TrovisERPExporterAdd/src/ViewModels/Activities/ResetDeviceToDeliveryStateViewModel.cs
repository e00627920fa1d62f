using System                   ;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common            ;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects       ;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
{
  /// <summary>
  /// The view model that is used by instances of the <see cref="ResetDeviceToDeliveryStateActivity"/> class.
  /// </summary>
  public class ResetDeviceToDeliveryStateViewModel : ExportActivityViewModel
  {
    #region Fields
    ResetDeviceToDeliveryStateActivity m_resetDeviceToDeliveryStateActivity;
    #endregion Fields


    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ResetDeviceToDeliveryStateViewModel"/> class.
    /// </summary>
    /// <param name="a_exportActivity">
    /// The export activity that the view model shall handle.
    /// </param>
    public ResetDeviceToDeliveryStateViewModel(IExportActivity a_exportActivity) : base(a_exportActivity)
    {
    } // constructor ResetDeviceToDeliveryStateViewModel
    #endregion Constructors


    #region Event Handlers
    private void ExportActivity_Executed(object sender, EventArgs e)
    {
      // This activity is busy only for a short time and then returns for further input.
      ShowButtonsArea = false;
      
      UpdateStatusInfoObjects();
    } // ExportActivity_Executed
    #endregion Event Handlers


    #region Methods
    /// <summary>
    /// Performs the initialization steps for this view model, which are specific to <see cref="ResetDeviceToDeliveryStateActivity"/> objects.
    /// </summary>
    protected override void OnInitialized()
    {
      base.OnInitialized();

      // Ensure that the ExportActivity has the correct type.
      if (ExportActivity is ResetDeviceToDeliveryStateActivity resetDeviceToDeliveryStateActivity)
        m_resetDeviceToDeliveryStateActivity = resetDeviceToDeliveryStateActivity;
      else throw new ArgumentException("This view model supports only activities of type 'ResetDeviceToDeliveryStateActivity'!");

      // A reset only clears the list; no messages are rebuilt until the next Executed.
      ExportActivity.Reset    += (sender, e) => ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(StatusInfoObjects.Clear);
      // No Executing handler is attached, so this view model shows nothing while the reset is
      // running.
      ExportActivity.Executed += ExportActivity_Executed;
    } // OnInitialized


    private void UpdateStatusInfoObjects()
    {
      ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
      {
        StatusInfoObjects.Clear();
        // After a cancellation the list stays empty, and both the message and the error are left
        // out.
        if (ExportActivity.isCancelled) return;

        try
        {
          // The informational message is added before the error, so in the list it appears above
          // the error.
          if (string.IsNullOrWhiteSpace(ExportActivity.message) == false)
          {
            var statusInfo = new StatusInfo(ExportActivity.message, StatusSeverity.Message, Guid.NewGuid(), source: this);
            StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));
          } // if

          if (string.IsNullOrWhiteSpace(ExportActivity.errorMessage) == false)
          {
            var statusInfo = new StatusInfo(ExportActivity.errorMessage, StatusSeverity.Error, Guid.NewGuid(), source: this);
            StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));
          } // if
        }
        catch (Exception ex)
        {
          var statusInfo = new StatusInfo(ex.Message, StatusSeverity.Error, Guid.NewGuid(), source: this);
          StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));

          // A failure while building the list is written back to the activity as its error, so the
          // next rebuild shows it through errorMessage as well.
          ExportActivity.setError(ex.Message);
        } // try .. catch
      });
    } // UpdateStatusInfoObjects
    #endregion Methods
  } // ResetDeviceToDeliveryStateViewModel
} // IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
