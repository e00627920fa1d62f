using System;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    /// <summary>
    /// One data record for the view; a double click exports it.
    /// </summary>
    public class RenvirexExportDataRecordViewModel : CNotifyPropertyChangedObject
    {
        public RenvirexExportDataRecordViewModel(RenvirexExportDataRecord a_dataRecord, IExportService a_exportService)
        {
            DataRecord = a_dataRecord ?? throw new ArgumentNullException(nameof(a_dataRecord), "The data record may not be null!");
            DoubleClickCommand = new CRelayCommand(() =>
            {
                // A serial number that is not an integer starts nothing.
                if (int.TryParse(DataRecord.SerialNumber, out int serialNumber))
                {
                    // The task is not awaited; the service ignores the call when an export is
                    // already active.
                    _ = a_exportService.ExportDeviceDataFromSapAsync(serialNumber);
                }
            });
        }

        public RenvirexExportDataRecord DataRecord { get; }

        public ICommand DoubleClickCommand { get; }
    }
}
