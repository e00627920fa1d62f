using System                   ;
using System.Collections.Generic;
using System.Linq              ;
using System.Runtime.CompilerServices;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects       ;
using IXRIRIO.TV4Interfaces     ;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;


namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
  /// <summary>
  /// Implements a service that allows to communicate with a TrovisView device.
  /// </summary>
  public class DeviceCommunicationService : IDeviceCommunicationService, IDisposable
  {
    #region Fields
    private readonly IApplicationInfo m_applicationInfo;
    private readonly IApplicationRemoteControl m_applicationRemoteControl;
    private readonly List<ReadCommunicationItem> m_readCommunicationItems = new List<ReadCommunicationItem>();
    private IEasyCommunicationAdapter m_easyCommunicationAdapter;
    /// <summary>
    /// Empty means this service has never started a connection; Dispose uses this to decide whether
    /// it must disconnect.
    /// </summary>
    private Guid m_connectToDeviceGuid = Guid.Empty;
    /// <summary>
    /// One lock guards the pending read list, the adapter field and all remote-control calls,
    /// because adapter events can arrive on other threads.
    /// </summary>
    private readonly object m_myLock = new object();
    #endregion Fields


    #region Constructors
    #region DeviceCommunicationService
    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceCommunicationService"/> class.
    /// </summary>
    /// <param name="a_applicationInfo">
    /// The application info that provides the remote control and the communication adapter of the application.
    /// </param>
    public DeviceCommunicationService(IApplicationInfo a_applicationInfo)
    {
      m_applicationInfo = a_applicationInfo;
       // The cast throws if the application does not provide this value under this key.
       m_applicationRemoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

    } // constructor DeviceCommunicationService
    #endregion DeviceCommunicationService
    #endregion Constructors


    #region Event Handlers
    private void EasyCommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
    {
      lock (m_myLock)
      {
        // Every pending request for the same parameter id gets the failure, because duplicate
        // reads are tracked as separate items.
        var answeredItems = m_readCommunicationItems.Where(a_communicationItem => a_communicationItem.ParameterId == a_EventArgs.item).ToList();
        // Remove the items whose read operation has failed before their callbacks, so a read
        // that a callback starts again stays pending.
        m_readCommunicationItems.RemoveAll(a_communicationItem => a_communicationItem.ParameterId == a_EventArgs.item);
        foreach (var communicationItem in answeredItems)
        {
          // The callbacks run while the lock is held, so a callback that calls BeginRead on
          // another thread will block until this handler returns.
          communicationItem.Callback.Invoke(false, null, a_EventArgs.error);
        } // foreach
      } // lock
    } // EasyCommunicationAdapter_errorResultEvent


    private void EasyCommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
    {
      lock (m_myLock)
      {
        var answeredItems = m_readCommunicationItems.Where(a_communicationItem => a_communicationItem.ParameterId == a_ReadEventArgs.item).ToList();
        // Remove the items whose value has been read before their callbacks.
        m_readCommunicationItems.RemoveAll(a_communicationItem => a_communicationItem.ParameterId == a_ReadEventArgs.item);
        foreach (var communicationItem in answeredItems)
        {
          // A successful result answers every pending request for this id with the same value and
          // no error text.
          communicationItem.Callback.Invoke(true, a_ReadEventArgs.Value, null);
        } // foreach
      } // lock
    } // EasyCommunicationAdapter_readAsyncResultEvent
    #endregion Event Handlers


    #region Methods
    /// <summary>
    /// Attempts to connect to device.
    /// </summary>
    /// <param name="a_callback">
    /// The callback that shall be fired when the connection has been established or failed.
    /// </param>
    public void BeginConnectToDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        // Connect to the device.
        if (m_applicationRemoteControl.isDeviceConnectionOpen == false)
        {
          m_connectToDeviceGuid = Guid.NewGuid();
          // The caller's callback is passed as the tag, and ConnectToDeviceCallback casts it back
          // to this type, so the two signatures must stay the same.
          m_applicationRemoteControl.beginConnectToDevice(m_connectToDeviceGuid, ConnectToDeviceCallback, true, true, a_callback);
        }
        else a_callback.Invoke(true, string.Empty);
      } // lock
    } // BeginConnectToDevice


    /// <summary>
    /// Attempts to disconnect from the device.
    /// </summary>
    /// <param name="a_callback">
    /// The callback that shall be fired when the connection has been closed or closing it failed.
    /// </param>
    /// <remarks>
    /// This method will not switch to offline mode.
    /// </remarks>
    public void BeginDisconnectFromDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        // Disconnect from the device.
        if (m_applicationRemoteControl.isDeviceConnectionOpen)
        {
          // Disconnecting reuses the guid of the last connect, which stays Empty if the connection
          // was opened outside this service.
          m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, DisconnectFromDeviceCallback, true, a_callback);
        }
        else a_callback.Invoke(true, string.Empty);

        // Cleanup
        m_easyCommunicationAdapter?.Dispose();
        m_easyCommunicationAdapter = null;
      } // lock
    } // BeginDisconnectFromDevice


    public void BeginRead(string a_parameterId, Action<bool, string, string> a_callback)
    {
      lock (m_myLock)
      { // Lock
        var communicationItem = new ReadCommunicationItem(a_parameterId, a_callback);
        // The item is queued before readAsync is called, so a result that arrives immediately
        // still finds a waiting callback.
        m_readCommunicationItems.Add(communicationItem);

        // Attempt to read the parameter.
        if (m_easyCommunicationAdapter == null)
        {
          // The adapter is fetched lazily on the first read after construction or after a
          // disconnect; the cast throws if it is not provided.
          m_easyCommunicationAdapter = (IEasyCommunicationAdapter)m_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
          m_easyCommunicationAdapter.readAsyncResultEvent += EasyCommunicationAdapter_readAsyncResultEvent;
          m_easyCommunicationAdapter.errorResultEvent     += EasyCommunicationAdapter_errorResultEvent;
        } // if

        m_easyCommunicationAdapter.readAsync(a_parameterId);
      } // Lock
    } // BeginRead


    /// <summary>
    /// Attempts to read device using <see cref="IApplicationRemoteControl.beginReadCompleteDevice"/>
    /// </summary>
    /// <param name="a_callback">
    /// The callback that shall be fired when the read operation has been completed or failed.
    /// </param>
    public void BeginReadDevice(Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        m_applicationRemoteControl.beginReadCompleteDevice(ReadFromDeviceCallback, a_callback);
      } // lock
    } // BeginReadDevice

    
    /// <summary>
    /// Attempts to read the specified tree nodes from the TrovisView device using <see cref="IApplicationRemoteControl.beginReadTreeNodes"/>.
    /// </summary>
    /// <param name="a_treeNodes">
    /// The tree nodes whose parameters shall be read.
    /// </param>
    /// <param name="a_callback">
    /// The callback that shall be fired when the read operation has been completed or failed.
    /// </param>
    public void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        // Reads and writes pass GUIModeHandling.NoChange, and all results go through callbacks
        // that map them to a success flag and a localized text.
        m_applicationRemoteControl.beginReadTreeNodes(a_treeNodes, false, true, true, false, GUIModeHandling.NoChange, ReadFromDeviceCallback, a_callback);
      } // lock
    } // BeginReadTreeNodes

    
    /// <summary>
    /// Attempts to write the specified tree nodes to the TrovisView device using <see cref="IApplicationRemoteControl.beginWriteTreeNodes"/>.
    /// </summary>
    /// <param name="a_treeNodes">
    /// The tree nodes whose parameters shall be written.
    /// </param>
    /// <param name="a_callback">
    /// The callback that shall be fired when the write operation has been completed or failed.
    /// </param>
    public void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback)
    {
      lock (m_myLock)
      {
        m_applicationRemoteControl.beginWriteTreeNodes(a_treeNodes, false, true, true, false, GUIModeHandling.NoChange, WriteTreeNodesToDeviceCallback, true, true, false, a_callback);
      } // lock
    } // BeginWriteTreeNodes


    /// <summary>
    /// Attempts to switch the TrovisView device to offline mode.
    /// </summary>
    /// <remarks>
    /// The device will be closed, if it is in online mode, but it will not be switched online, if it is currently offline.
    /// </remarks>
    public void GoOffline()
    {
      lock (m_myLock)
      {
        // This only moves from online to offline, never the other way.
        if (m_applicationRemoteControl.isOnlineMode)
        {
          m_applicationRemoteControl.goOffline();
        } // if
      } // lock
    } // GoOffline


    /// <summary>
    /// Gets a value indicating whether the TrovisView device is in online mode.
    /// </summary>
    /// <returns>
    /// True, if the device is in online mode; otherwise false.
    /// </returns>
    public bool IsOnline()
    {
      return m_applicationRemoteControl.isOnlineMode;
    } // IsOnline
    #endregion Methods


    #region Helpers
    #region IDisposable implementation
    /// <summary>
    /// Performs the necessary cleanup for this service.
    /// </summary>
    public void Dispose()
    {
      // Cleanup
      m_easyCommunicationAdapter?.Dispose();

      // Dispose only starts the disconnect and passes no callback, which is why the disconnect
      // callback uses null-conditional invokes.
      if (m_connectToDeviceGuid != Guid.Empty)
        m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, DisconnectFromDeviceCallback, true, null);

      GC.SuppressFinalize(this);
    } // Dispose
    #endregion IDisposable implementation


    #region Communication Callbacks
    private void ConnectToDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
    {
      var callback = (Action<bool, string>)a_tag;
      // None is treated like an abort or a timeout and is reported as aborted rather than as a
      // failure.
      if (a_result == AsyncCommResult.UserAbort ||
          a_result == AsyncCommResult.Timeout ||
          a_result == AsyncCommResult.None)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("Aborted"));
      }
      else if (a_result != AsyncCommResult.OK)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("ConnectionFailed"));
      } // if
      else
      {
        callback.Invoke(true, string.Empty);
      } // else
    } // ConnectToDeviceCallback


    private void DisconnectFromDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
    {
      // The tag can be null when the disconnect was started from Dispose.
      var callback = (Action<bool, string>)a_tag;
      if (a_result != AsyncCommResult.OK)
      {
        callback?.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("DisconnectFromDeviceFailure"));
      } // if
      else
      {
        // On success the text is null here, while a successful connect passes an empty string.
        callback?.Invoke(true, null);
      } // else
    } // DisconnectFromDeviceCallback


    private void ReadFromDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
    {
      var callback = (Action<bool, string>)a_tag;
      if (a_result == AsyncCommResult.UserAbort ||
          a_result == AsyncCommResult.Timeout ||
          a_result == AsyncCommResult.None)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("ReadingParametersCancelled"));
      }
      else if (a_result != AsyncCommResult.OK)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("ReadingParametersFailed"));
      } // if
      else
      {
        callback.Invoke(true, null);
      } // else
    } // ReadFromDeviceCallback


    private void WriteTreeNodesToDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
    {
      var callback = (Action<bool, string>)a_tag;
      if (a_result == AsyncCommResult.UserAbort ||
          a_result == AsyncCommResult.Timeout ||
          a_result == AsyncCommResult.None)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("WritingParametersCancelled"));
      }
      else if (a_result != AsyncCommResult.OK)
      {
        callback.Invoke(false, TrovisERPExporterAddOnResources.LanguageManager.getString("WritingParametersFailed"));
      } // if
      else
      {
        callback.Invoke(true, null);
      } // else
    } // WriteTreeNodesToDeviceCallback
    #endregion Communication Callbacks


    #region Nested Structures
    /// <summary>
    /// Represents the parameter read callback that hold by the service until the value has been read for the matching <see cref="IParameter"/>.
    /// </summary>
    private class ReadCommunicationItem
    {
      #region Properties
      /// <summary>
      /// Gets the callback that shall be fired as soon as the value has been read.
      /// </summary>
      public Action<bool, string, string> Callback { get; }


      /// <summary>
      /// Gets the unique <see cref="IParameter.id"/> of the <see cref="IParameter"/> that shall be read.
      /// </summary>
      public string ParameterId { get; }
      #endregion Properties


      #region Construction
      /// <summary>
      /// Initializes a new instance of the <see cref="ReadCommunicationItem"/> class.
      /// </summary>
      /// <param name="a_parameterId">
      /// The <see cref="IParameter.id"/> of the <see cref="IParameter"/> that shall be read.
      /// </param>
      /// <param name="a_callback">
      /// The callback that shall be fired as soon as the <paramref name="a_parameterId"/> has been read.
      /// </param>
      /// <exception cref="ArgumentNullException">
      /// The <paramref name="a_parameterId"/> or the <paramref name="a_callback"/> is null.
      /// </exception>
      public ReadCommunicationItem(string a_parameterId, Action<bool, string, string> a_callback)
      { // constructor ReadCommunicationItem
        // The message mentions empty, but only null is rejected; an empty id is accepted.
        ParameterId = a_parameterId ?? throw new ArgumentNullException(nameof(a_parameterId), "The parameter identifier may not be null or empty!");
        Callback    = a_callback    ?? throw new ArgumentNullException(nameof(a_callback), "The callback may not be null!");
      } // constructor ReadCommunicationItem
      #endregion Construction
    } // ReadCommunicationItem
    #endregion Nested Structures
    #endregion Helpers
  } // DeviceCommunicationService
} // IXRIRIO.View4.TrovisERPExporterAddOn.Services
