using System                   ;
using System.Linq              ;
using System.Runtime.CompilerServices;
using System.Threading.Tasks   ;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
  /// <summary>
  /// Implements a service that allows to access data from the ERP system.
  /// </summary>
  public class DataManagerService : IDataManagerService, IDisposable
  {
    private IDataManager m_dataManager;
    internal IDataManager DataManager
    {
      get => m_dataManager;
      set
      {
        // Null is rejected so that GetDataRecordAsync always has a data manager to call.
        if (value == null) throw new ArgumentNullException("The IDataManager argument may not be null!");
        // The old manager is disposed only when a different one is assigned; assigning the same
        // instance again leaves it alive.
        if (value != m_dataManager)
        {
          (m_dataManager as IDisposable)?.Dispose();
          m_dataManager = value;
        } // if
      } // set
    } // DataManager


    /// <summary>
    /// Gets the <see cref="ITrovisERPExporterDataRecord"/> that has been loaded most recently by <see cref="GetDataRecordAsync(string)"/>.
    /// </summary>
    public ITrovisERPExporterDataRecord DataRecord { get; private set; }


    /// <summary>
    /// Is raised when a new record has been loaded by <see cref="GetDataRecordAsync(string)"/>.
    /// </summary>
    public event EventHandler DataRecordLoaded;
    
    
    /// <summary>
    /// Attempts to load a data record from the ERP system that belongs to the specified <paramref name="a_serialNumber"/>.
    /// </summary>
    /// <param name="a_serialNumber">
    /// The serial number of the device for which data shall be read from the ERP system.
    /// </param>
    /// <returns>
    /// The <see cref="ITrovisERPExporterDataRecord"/> that contains ERP information to supplement the TV-4 project data.
    /// </returns>
    public async Task<ITrovisERPExporterDataRecord> GetDataRecordAsync(string a_serialNumber)
    {
      // The previous record is disposed before the await, so if loading fails DataRecord still
      // refers to the disposed record.
      DataRecord?.Dispose();
      DataRecord = await m_dataManager.GetDataRecordBySerialNumberAsync(a_serialNumber);

      // The event is raised only after DataRecord has been replaced, so handlers that read the
      // property see the new record.
      DataRecordLoaded?.Invoke(this, EventArgs.Empty);

      return DataRecord;
    } // GetDataRecordAsync


    /// <summary>
    /// Performs the necessary cleanup for this service.
    /// </summary>
    public void Dispose()
    {
      (m_dataManager as IDisposable)?.Dispose();
      // Only the data manager is disposed here; the last DataRecord is left as it is.
      GC.SuppressFinalize(this);
    } // Dispose
  } // DataManagerService
} // IXRIRIO.View4.TrovisERPExporterAddOn.Services
