/*
 * Wraps a mock data record for display, adding its description to the export record view model,
 * which receives the record and export service.
 */
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    public class MockDataRecordViewModel : RenvirexExportDataRecordViewModel
    {
        public string Description
        {
            get
            {
                // The cast throws if DataRecord is not a MockDataRecord.
                return ((MockDataRecord)DataRecord).Description;
            }
        }

        public MockDataRecordViewModel(MockDataRecord a_mockDataRecord, IExportService a_exportService)
            : base(a_mockDataRecord, a_exportService)
        {
        }
    }
}
