using System                   ;
using System.Linq              ;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common            ;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects       ;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
{
  /// <summary>
  /// The view model that is used by instances of the <see cref="ValidateDataActivity"/> class.
  /// </summary>
  public class ValidateDataActivityViewModel : ExportActivityViewModel
  {
    #region Fields
    ValidateDataActivity m_validateDataActivity;
    #endregion Fields


    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ValidateDataActivityViewModel"/> class.
    /// </summary>
    /// <param name="a_exportActivity">
    /// The export activity that the view model shall handle.
    /// </param>
    public ValidateDataActivityViewModel(IExportActivity a_exportActivity) : base(a_exportActivity)
    {
    } // constructor ValidateDataActivityViewModel
    #endregion Constructors


    #region Event Handlers
    private void DataRecord_StatusInfoInvalidated(object sender, EventArgs e)
    {
      UpdateStatusInfoObjects();
    } // DataRecord_StatusInfoInvalidated


    private void ExportActivity_Executed(object sender, EventArgs e)
    {
      // Unless the activity has been cancelled or has failed.
      if (ExportActivity.isCancelled == false && ExportActivity.isFailed == false)
      {
        // No need to further observe changes in the data record.
        ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated -= DataRecord_StatusInfoInvalidated;
      } // if

      // Hide the buttons once the activity has been executed.
      ShowButtonsArea = false;
      
      UpdateStatusInfoObjects();
    } // ExportActivity_Executed


    private void ExportActivity_Executing(object sender, EventArgs e)
    {
      // Observe changes in the data record unless the activity has been cancelled or has failed.
      if (ExportActivity.isCancelled == false && ExportActivity.isFailed == false)
      {
        // The subscription happens on every Executing call that is neither cancelled nor failed;
        // each repeated run adds one more handler unless the previous one was removed in Executed.
        ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated += DataRecord_StatusInfoInvalidated;
      } // if

      // Show the buttons while the activity waits for the user's decision.
      ShowButtonsArea = true;
      
      UpdateStatusInfoObjects();
    } // ExportActivity_Executing
    #endregion Event Handlers


    #region Methods
    /// <summary>
    /// Performs the initialization steps for this view model, which are specific to <see cref="ValidateDataActivity"/> objects.
    /// </summary>
    protected override void OnInitialized()
    {
      base.OnInitialized();

      // Ensure that the ExportActivity has the correct type.
      if (ExportActivity is ValidateDataActivity validateDataActivity)
        m_validateDataActivity = validateDataActivity;
      else throw new ArgumentException("This view model supports only activities of type 'ValidateDataActivity'!");

      ExportActivity.Executing += ExportActivity_Executing;
      ExportActivity.Executed  += ExportActivity_Executed;
      ExportActivity.Reset     += (sender, e) => ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(StatusInfoObjects.Clear);

      // Cancel only sets a flag on the activity; the activity itself is responsible for noticing
      // it.
      CancelCommand   = new CRelayCommand(() => ExportActivity.IsCancelledByUserInteraction = true);
      // Continue can only run when a record is loaded and has no error; if no record is loaded the
      // comparison with false fails, so the button is disabled.
      ContinueCommand = new CRelayCommand(m_validateDataActivity.ConfirmProceeding, () => m_validateDataActivity.DataManagerService.DataRecord?.HasError == false);
    } // OnInitialized


    private void UpdateStatusInfoObjects()
    {
      ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
      {
        StatusInfoObjects.Clear();
        if (ExportActivity.isCancelled) return;

        try
        {
          // Add validation messages.
          var dataRecordStatusInfoObjects = ExportActivity.DataManagerService.DataRecord?.GetStatusInfo();
          // Count() enumerates the sequence a second time before the foreach does.
          if (dataRecordStatusInfoObjects != null && dataRecordStatusInfoObjects.Count() > 0)
          { // if
            foreach (var dataRecordStatusInfo in dataRecordStatusInfoObjects)
              StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(dataRecordStatusInfo, ExportActivity.TrovisViewModuleService));
          } // if (dataRecordStatusInfoObjects != null)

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

          ExportActivity.setError(ex.Message);
        } // try .. catch

        // Continue is allowed only when the list holds no errors: 3 warnings and 0 errors enable
        // it, a single error disables it. This is evaluated after the catch block, so an error
        // caught there also disables it.
        IsContinueButtonEnabled = StatusInfoObjects.Count(a_statusInfoVieModel => a_statusInfoVieModel.StatusInfo.Severity == StatusSeverity.Error) == 0;
      });
    } // UpdateStatusInfoObjects
    #endregion Methods
  } // ValidateDataActivityViewModel
} // IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
