/*
 * Describes one file entry by serial number and file name, and offers a command that starts an
 * export of device data for that serial number through the injected export service.
 */
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;
using System.Windows.Input;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class MockFileViewModel
    {
        public string SerialNumber { get; }

        public string FileName { get; }

        public ICommand DoubleClickCommand { get; }

        public MockFileViewModel(string a_serialNuber, string a_fileName, IExportService a_exportService)
        {
            SerialNumber = a_serialNuber;
            FileName = a_fileName;

            // The lambda does not await the value the export call returns, so nothing here
            // observes when the export finishes or whether it fails.
            DoubleClickCommand = new CRelayCommand(() 
                => a_exportService.ExportDeviceDataFromSapAsync(SerialNumber));
        }
    }
}
