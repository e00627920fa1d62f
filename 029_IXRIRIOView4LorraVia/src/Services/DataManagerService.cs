using System;
using IXRIRIO.View4.LorraVia.Model;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Implmentation of IDataManagerService.
    /// </summary>
    public class DataManagerService : IDataManagerService, IDisposable
    {
        #region Fields

        private IDataManager m_dataManager;

        #endregion Fields

        #region Properties

        internal IDataManager DataManager
        {
            get => m_dataManager;
            set
            {
                // Rejects null so the service never loses its data manager through this setter.
                if (value == null) throw new ArgumentNullException("The IDataManager argument may not be null!");

                // Assigning the same instance again must not dispose it; only a replaced manager
                // is disposed.
                if (value != m_dataManager)
                {
                    (m_dataManager as IDisposable)?.Dispose();
                    m_dataManager = value;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Closes the database connection
        /// </summary>
        public void CloseDatabaseConnection()
        {
            // Assumes a data manager has been set; called before that it throws.
            if (m_dataManager.IsConnected == true)
            {
                m_dataManager.Disconnect();
            }
        }

        /// <summary>
        /// Gets the loaded data record.
        /// </summary>
        public IRenvirexExportDataRecord DataRecord { get; private set; }

        /// <summary>
        /// Occurs when a data record has been loaded.
        /// </summary>
        public event EventHandler DataRecordLoaded;

        /// <summary>
        /// Gets or loads the data record.
        /// </summary>
        /// <returns></returns>
        public IRenvirexExportDataRecord GetDataRecord(int a_serialNumber)
        {
            // The previous record is disposed before loading, so callers must not keep using a
            // record after requesting another one.
            if (this.DataRecord != null)
            {
                ((IDisposable)this.DataRecord).Dispose();
            }
            if(this.IsDatabaseConnectionAvailable == false)
            {
                // Opens the connection on demand, so callers need not open it first.
                this.OpenDatabaseConnection();
            }
            this.DataRecord = m_dataManager.GetDataRecordBySerialNumber(a_serialNumber);
            // Raised after DataRecord is replaced, so handlers see the new record.
            this.DataRecordLoaded?.Invoke(this, EventArgs.Empty);
            return this.DataRecord;
        }

        /// <summary>
        /// Gets a value indicating whether a database connection is available.
        /// </summary>
        public bool IsDatabaseConnectionAvailable => m_dataManager != null && m_dataManager.IsConnected == true;

        /// <summary>
        /// Opens the database connection
        /// </summary>
        public void OpenDatabaseConnection()
        {
            if (m_dataManager.IsConnected == false)
            {
                m_dataManager.Connect();
            }
        }
        #endregion Methods

        #region IDisposable Support

        /// <summary>
        /// Disposes all resources created to support the activity
        /// </summary>
        public void Dispose()
        {
            (m_dataManager as IDisposable)?.Dispose();
        }

        #endregion IDisposable Support
    }
}
