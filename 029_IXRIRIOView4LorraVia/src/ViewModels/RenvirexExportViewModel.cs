using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    /// <summary>
    /// Main view model: the serial number to search, the activities of the export and the items of
    /// the data record loaded last.
    /// </summary>
    public class RenvirexExportViewModel : CNotifyPropertyChangedObject
    {
        private readonly IDataManagerService m_dataManagerService;
        private IRenvirexExportDataRecord m_dataRecord;
        private string m_serialNumber;
        private string m_searchButtonText;
        private string m_serialNumberHeader;
        private bool m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;

        public RenvirexExportViewModel(IDataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService)
        {
            m_dataManagerService = a_dataManagerService;
            ExportService = a_exportService;
            // One view model per activity, in the service's order. Activities without a view model
            // of their own must implement IExportActivity, or the cast throws.
            foreach (IActivity activity in a_exportService.ExportActivities)
            {
                Activities.Add(activity switch
                {
                    ValidateDataActivity validateDataActivity => new ValidateDataActivityViewModel(validateDataActivity),
                    ResetDeviceToDeliveryStateActivity resetActivity => new ResetDeviceToDeliveryStateViewModel(resetActivity),
                    _ => new DefaultExportActivityViewModel((IExportActivity)activity)
                });
            }
            // CanExecute blocks the command while an export runs and until the serial number
            // parses as an integer, which guards the int.Parse.
            GetDataRecordCommand = new CRelayCommand(
                () => _ = ExportService.ExportDeviceDataFromSapAsync(int.Parse(SerialNumber)),
                () => !ExportService.IsExportActive && int.TryParse(SerialNumber, out _));
            InitializeLanguageDependentStrings();
            // DataRecordLoaded may be raised on the export's worker thread, so the properties are
            // set on the dispatcher thread.
            a_dataManagerService.DataRecordLoaded += (sender, e) => a_trovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                DataRecord = m_dataManagerService.DataRecord;
                // The entered number is kept when the loaded record has none.
                if (!string.IsNullOrWhiteSpace(DataRecord?.SerialNumber))
                {
                    SerialNumber = DataRecord.SerialNumber;
                }
            });
        }

        public ObservableCollection<ExportActivityViewModel> Activities { get; } = new ObservableCollection<ExportActivityViewModel>();

        public IExportService ExportService { get; }

        public ICommand GetDataRecordCommand { get; }

        public IRenvirexExportDataRecord DataRecord
        {
            get { return m_dataRecord; }
            private set
            {
                setProperty(ref m_dataRecord, value);
                // DataRecordItems derives from the record, so its change is announced too.
                raisePropertyChangedEvent(nameof(DataRecordItems));
            }
        }

        /// <summary>
        /// The items of the record; with the toggle button checked only those that are exported or
        /// have a status info.
        /// </summary>
        public IEnumerable<RenvirexExportDataRecordItem> DataRecordItems
        {
            get
            {
                // No record gives an empty list, not null.
                IEnumerable<RenvirexExportDataRecordItem> items = m_dataRecord?.SourceItems ?? Enumerable.Empty<RenvirexExportDataRecordItem>();
                // A new list on every read, so a bound view gets a fresh collection after each
                // change notice. ReadyForExport is tested as a flag within ExportState.
                return IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
                    ? items.Where(i => i.GetStatusInfo().Any() || (i.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) != 0).ToList()
                    : items.ToList();
            }
        }

        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get { return m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked; }
            set
            {
                setProperty(ref m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked, value);
                raisePropertyChangedEvent(nameof(DataRecordItems));
            }
        }

        public string SerialNumber
        {
            get { return m_serialNumber; }
            set { setProperty(ref m_serialNumber, value); }
        }

        public string SearchButtonText
        {
            get { return m_searchButtonText; }
            private set { setProperty(ref m_searchButtonText, value); }
        }

        public string SerialNumberHeader
        {
            get { return m_serialNumberHeader; }
            private set { setProperty(ref m_serialNumberHeader, value); }
        }

        /// <summary>
        /// Also updates every activity view model; call again after a language change.
        /// </summary>
        internal void InitializeLanguageDependentStrings()
        {
            SearchButtonText = LorraViaResources.LanguageManager.getString("SearchButtonText");
            SerialNumberHeader = LorraViaResources.LanguageManager.getString("SearchNumberHeader");
            foreach (ExportActivityViewModel activityViewModel in Activities)
            {
                activityViewModel.InitializeLanguageDependentStrings();
            }
        }
    }
}
