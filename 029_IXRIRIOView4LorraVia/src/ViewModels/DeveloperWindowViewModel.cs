using System.Collections.ObjectModel;
using System.Linq;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{
    /// <summary>
    /// Backs the developer window: switches the data manager between the Oracle database and the
    /// mock data and lists the mock data records (a double click exports one).
    /// </summary>
    public class DeveloperWindowViewModel : CNotifyPropertyChangedObject
    {
        private readonly DataManagerService m_dataManagerService;
        private readonly IExportService m_exportService;
        private readonly IDataManager m_databaseDataManager;
        private ObservableCollection<MockDataRecordViewModel> m_mockDataRecords;

        public DeveloperWindowViewModel(DataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService)
        {
            m_dataManagerService = a_dataManagerService;
            m_exportService = a_exportService;
            // Null when the program started on mock data; then there is no database manager to
            // switch back to.
            m_databaseDataManager = a_dataManagerService.DataManager is MockDataManager ? null : a_dataManagerService.DataManager;
        }

        public bool IsMockDataActive
        {
            get { return m_dataManagerService.DataManager is MockDataManager; }
            set
            {
                // Switching off is ignored when there is no database manager.
                if (value == IsMockDataActive || (!value && m_databaseDataManager == null))
                {
                    return;
                }
                // Every switch to mock data creates a new MockDataManager.
                m_dataManagerService.DataManager = value ? new MockDataManager() : m_databaseDataManager;
                // Dropped so the list is rebuilt from the manager now in place.
                m_mockDataRecords = null;
                raisePropertyChangedEvent(nameof(IsMockDataActive));
                raisePropertyChangedEvent(nameof(MockDataRecords));
            }
        }

        public ObservableCollection<MockDataRecordViewModel> MockDataRecords
        {
            get
            {
                // Built lazily from the current mock manager; null while the database is in use.
                if (m_mockDataRecords == null && m_dataManagerService.DataManager is MockDataManager mockDataManager)
                {
                    m_mockDataRecords = new ObservableCollection<MockDataRecordViewModel>(mockDataManager.MockDataRecords.Select(r => new MockDataRecordViewModel(r, m_exportService)));
                }
                return m_mockDataRecords;
            }
        }
    }
}
