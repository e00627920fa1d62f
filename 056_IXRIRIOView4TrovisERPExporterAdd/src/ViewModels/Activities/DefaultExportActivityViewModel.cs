using System                   ;
using System.Diagnostics.CodeAnalysis;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Common            ;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.CoreObjects       ;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
{
  /// <summary>
  /// The default view model that is used by instances of the <see cref="DefaultExportActivity"/> class.
  /// </summary>
  public class DefaultExportActivityViewModel : ExportActivityViewModel
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultExportActivityViewModel"/> class.
    /// </summary>
    /// <param name="a_exportActivity">
    /// The export activity that the view model shall handle.
    /// </param>
    public DefaultExportActivityViewModel(IExportActivity a_exportActivity) : base(a_exportActivity)
    {
    }
    #endregion Constructors


    #region Methods
    /// <summary>
    /// Performs the initialization steps for this view model, which are specific to <see cref="DefaultExportActivity"/> objects.
    /// </summary>
    protected override void OnInitialized()
    {
      base.OnInitialized();

      // All three events rebuild the list, so the error from a previous run disappears as soon as
      // the activity is reset or starts again.
      ExportActivity.Reset    += (sender, e) => UpdateStatusInfoObjects();
      ExportActivity.Executed += (sender, e) => UpdateStatusInfoObjects();
      ExportActivity.Executing+= (sender, e) => UpdateStatusInfoObjects();
    } // OnInitialized
    #endregion Methods


    #region Helpers
    /// <summary>
    /// The whole rebuild runs on the dispatcher thread because StatusInfoObjects is bound to the UI
    /// and the activity events may be raised from another thread.
    /// </summary>
    private void UpdateStatusInfoObjects()
    {
      ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
      {
        StatusInfoObjects.Clear();
        // A cancelled activity shows no status at all, not even a pending error message, and the
        // clear above has already emptied the list.
        if (ExportActivity.isCancelled) return;

        if (string.IsNullOrEmpty(ExportActivity.errorMessage) == false)
        {
          // The view model itself is the source, so the entry never counts as a linked data record
          // and the go-to-tree-node command does nothing for it.
          var statusInfo = new StatusInfo(ExportActivity.errorMessage, StatusSeverity.Error, Guid.NewGuid(), source: this);
          StatusInfoObjects.Add(new ExportActivityStatusInfoViewModel(statusInfo, ExportActivity.TrovisViewModuleService));
        }
      });
    } // UpdateStatusInfoObjects
    #endregion Helpers
  } // DefaultExportActivityViewModel
} // IXRIRIO.View4.TrovisERPExporterAddOn.ViewModels.Activities
