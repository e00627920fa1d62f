/*
 * Wraps the application's remote control and its communication adapter, both fetched by key from
 * the IApplicationInfo, behind callback-based operations for connecting, disconnecting, reading
 * single parameters and reading or writing tree nodes. Connect, read and write requests pass the
 * caller's Action as the async tag, and the private completion callbacks cast it back and turn the
 * AsyncCommResult into a success flag plus a localized message. Single-parameter reads are queued
 * as pending items and answered from the adapter's result and error events by matching the
 * parameter identifier. All IDeviceCommunicationService methods and both event handlers take
 * m_myLock; Dispose does not.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Implmentation of IDeviceCommunicationService.
    /// </summary>
    public class DeviceCommunicationService : IDeviceCommunicationService, IDisposable
    {
        #region Private type(s)

        /// <summary>
        /// Implements the communcation item used for reading a parameter.
        /// </summary>
        private class ReadCommunicationItem
        {
            /// <summary>
            /// Gets the callback called when reading the parameter, Is never null.
            /// </summary>
            public Action<bool, string, string> Callback { get; }

            /// <summary>
            /// Gets the identifier of the parameter.
            /// </summary>
            public string ParameterId { get; }

            /// <summary>
            /// Pairs a parameter identifier with the callback that receives (success, value, error
            /// text); only null is rejected for either argument, so an empty identifier is
            /// accepted.
            /// </summary>
            public ReadCommunicationItem(string a_parameterId, Action<bool, string, string> a_callback)
            {
                ParameterId = a_parameterId ?? throw new ArgumentNullException("The parameter identifier may not be null or empty!");
                Callback = a_callback ?? throw new ArgumentNullException("The callback may not be null!");
            }
        }

        #endregion Private type(s)

        #region Fields

        /// <summary>
        /// Source of the remote control in the constructor and of the communication adapter on the
        /// first read.
        /// </summary>
        private IApplicationInfo m_applicationInfo;
        /// <summary>
        /// Fetched once in the constructor; drives connect, disconnect and the whole-device and
        /// tree-node reads and writes.
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Null until the first BeginRead, and null again after BeginDisconnectFromDevice disposes
        /// it; BeginRead then fetches and subscribes to it anew.
        /// </summary>
        private IEasyCommunicationAdapter m_easyCommunicationAdapter;
        /// <summary>
        /// Reads issued but not yet answered by a result or error event; only touched under
        /// m_myLock.
        /// </summary>
        private List<ReadCommunicationItem> m_readCommunicationItems = new List<ReadCommunicationItem>();
        /// <summary>
        /// Stays Guid.Empty until a connect is started here; Dispose uses that to decide whether to
        /// begin a disconnect.
        /// </summary>
        private Guid m_connectToDeviceGuid = Guid.Empty;
        /// <summary>
        /// Single lock shared by the public operations and the adapter event handlers, so callbacks
        /// and new requests never interleave on the pending list.
        /// </summary>
        private object m_myLock = new object();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DeviceCommunicationService class with the passed parameter.
        /// </summary>
        /// <param name="a_applicationInfo"></param>
        public DeviceCommunicationService(IApplicationInfo a_applicationInfo)
        {
            m_applicationInfo = a_applicationInfo;
            // The cast throws InvalidCastException if the stored value is not an
            // IApplicationRemoteControl, and a null a_applicationInfo throws
            // NullReferenceException here.
            m_applicationRemoteControl = (IApplicationRemoteControl)m_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Event handler for the error result.
        /// </summary>
        /// <param name="a_Sender"></param>
        /// <param name="a_EventArgs"></param>
        private void EasyCommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            lock (m_myLock)
            {
                // Takes every pending item with the failed identifier, so duplicate reads of the
                // same parameter all receive this one error; ToList snapshots them before removal.
                var answeredItems = m_readCommunicationItems.Where(a_communicationItem => a_communicationItem.ParameterId == a_EventArgs.item).ToList();
                // Removed before the callbacks so each pending item is answered exactly once and a
                // read started by a callback stays pending; callbacks run while the lock is held.
                m_readCommunicationItems.RemoveAll(a_communicationItem => a_communicationItem.ParameterId == a_EventArgs.item);
                foreach (var communcationItem in answeredItems)
                {
                    // A failure reports no value and passes the adapter's error text as the third
                    // argument.
                    communcationItem.Callback(false, null, a_EventArgs.error);
                }
            }
        }

        /// <summary>
        /// Event handler for the read result.
        /// </summary>
        /// <param name="a_Sender"></param>
        /// <param name="a_ReadEventArgs"></param>
        private void EasyCommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            lock (m_myLock)
            {
                // Same matching as the error handler: two pending BeginRead calls for "1:42" are
                // both removed and both called when the first result for "1:42" arrives, so the
                // result of the second readAsync then finds nothing pending and does nothing.
                var answeredItems = m_readCommunicationItems.Where(a_communicationItem => a_communicationItem.ParameterId == a_ReadEventArgs.item).ToList();
                m_readCommunicationItems.RemoveAll(a_communicationItem => a_communicationItem.ParameterId == a_ReadEventArgs.item);
                foreach (var communcationItem in answeredItems)
                {
                    // Success carries the read value and a null error text.
                    communcationItem.Callback(true, a_ReadEventArgs.Value, null);
                }
            }
        }

        #endregion Methods

        #region IDeviceCommunicationService

        /// <summary>
        /// Connects to device
        /// </summary>
        /// <param name="a_callback">Callback called after the operation has finished.</param>
        public void BeginConnectToDevice(Action<bool, string> a_callback)
        {
            // When the connection is already open, the callback runs synchronously on the calling
            // thread while the lock is held.
            lock (m_myLock)
            {
                // Connect to the device
                if (m_applicationRemoteControl.isDeviceConnectionOpen == false)
                {
                    // A fresh identifier per connect attempt; it is kept for the later disconnect
                    // in BeginDisconnectFromDevice and Dispose.
                    m_connectToDeviceGuid = Guid.NewGuid();
                    // The caller's callback travels as the tag and is invoked by
                    // ConnectToDeviceCallback once the attempt completes.
                    m_applicationRemoteControl.beginConnectToDevice(m_connectToDeviceGuid, new asyncCommunicationDelegate(ConnectToDeviceCallback), true, true, a_callback);
                }
                else
                {
                    a_callback(true, string.Empty);
                }
            }
        }

        /// <summary>
        /// Disconnects from device
        /// </summary>
        /// <param name="a_callback">Callback called after the operation has finished.</param>
        public void BeginDisconnectFromDevice(Action<bool, string> a_callback)
        {
            lock (m_myLock)
            {
                if (m_applicationRemoteControl.isDeviceConnectionOpen == true)
                {
                    m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, new asyncCommunicationDelegate(DisconnectFromDeviceCallback), true, a_callback);
                }
                else
                {
                    // An already closed connection counts as success and is reported at once.
                    a_callback(true, string.Empty);
                }
                // Runs on both paths: the adapter is disposed and dropped, so the next BeginRead
                // fetches it again and attaches its handlers to the new instance.
                m_easyCommunicationAdapter?.Dispose();
                m_easyCommunicationAdapter = null;
            }
        }

        /// <summary>
        /// Reads the parameter from the device.
        /// </summary>
        /// <param name="a_parameterId">The parameter identifier in the form of "<RootNodeIdx>:<ParameterId>".</param>
        /// <param name="a_callback">Callback called after the operation has finished.</param>
        public void BeginRead(string a_parameterId, Action<bool, string, string> a_callback)
        {
            lock (m_myLock)
            {
                // The constructor throws ArgumentNullException for a null identifier or callback
                // before anything is queued.
                ReadCommunicationItem communicationItem = new ReadCommunicationItem(a_parameterId, a_callback);
                // Queued before readAsync is issued so that a result raised during the call, on
                // this thread through the reentrant lock or on another thread once the lock is
                // released, finds the item.
                m_readCommunicationItems.Add(communicationItem);
                if (m_easyCommunicationAdapter == null)
                {
                    // Fetched lazily on the first read and subscribed once per fetched instance,
                    // so each result event reaches the handlers once.
                    m_easyCommunicationAdapter = (IEasyCommunicationAdapter)m_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    m_easyCommunicationAdapter.readAsyncResultEvent += EasyCommunicationAdapter_readAsyncResultEvent;
                    m_easyCommunicationAdapter.errorResultEvent += EasyCommunicationAdapter_errorResultEvent;
                }
                // Each call issues its own request, even when a read of the same identifier is
                // already pending.
                m_easyCommunicationAdapter.readAsync(a_parameterId);
            }
        }

        /// <summary>
        /// Reads the whole device.
        /// </summary>
        /// <param name="a_callback"></param>
        public void BeginReadDevice(Action<bool, string> a_callback)
        {
            lock (m_myLock)
            {
                // Completion goes through ReadFromDeviceCallback with the caller's callback as the
                // tag.
                m_applicationRemoteControl.beginReadCompleteDevice(new asyncCommunicationDelegate(ReadFromDeviceCallback), a_callback);
            }
        }

        /// <summary>
        /// Reads tree nodes and all subordinate nodes.
        /// </summary>
        /// <param name="a_treeNodes"></param>
        /// <param name="a_callback">Callback called after the operation has finished.</param>
        public void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback)
        {
            lock (m_myLock)
            {
                // Shares ReadFromDeviceCallback with BeginReadDevice, so both report the same
                // cancelled and failed texts.
                m_applicationRemoteControl.beginReadTreeNodes(a_treeNodes, false, true, true, false, GUIModeHandling.None, new asyncCommunicationDelegate(ReadFromDeviceCallback), a_callback);
            }
        }

        /// <summary>
        /// Writes tree nodes and all subordinate nodes.
        /// </summary>
        /// <param name="a_treeNodes"></param>
        /// <param name="a_callback">Callback called after the operation has finished.</param>
        public void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback)
        {
            lock (m_myLock)
            {
                // Completion goes through WriteTreeNodesToDeviceCallback, which reports the
                // writing texts instead of the reading ones.
                m_applicationRemoteControl.beginWriteTreeNodes(a_treeNodes, false, true, true, false, GUIModeHandling.None, new asyncCommunicationDelegate(WriteTreeNodesToDeviceCallback), true, a_withBlockingError: true, a_useCurrentPassword: false, a_callback);
            }
        }

        #endregion IDeviceCommunicationService

        #region IDisposable Support

        /// <summary>
        /// Disposes all resources created to support the activity
        /// </summary>
        public void Dispose()
        {
            // Unlike BeginDisconnectFromDevice, the adapter reference is not cleared here.
            m_easyCommunicationAdapter?.Dispose();
            // A disconnect is begun whenever any connect was started here, without checking
            // isDeviceConnectionOpen; the null tag is never read because
            // DisconnectFromDeviceCallback ignores it.
            if (m_connectToDeviceGuid != Guid.Empty)
            {
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectToDeviceGuid, new asyncCommunicationDelegate(DisconnectFromDeviceCallback), true, null);
            }
        }

        #endregion IDisposable Support

        private void ConnectToDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
        {
            // a_tag is the Action<bool, string> passed to beginConnectToDevice; a tag of another
            // type would throw InvalidCastException here.
            Action<bool, string> callback = (Action<bool, string>)a_tag;
            // UserAbort, NoLongerNeeded and UserReset are grouped as an abort, and every other
            // value except OK counts as a failure; UserReset, for example, yields (false, the
            // "Aborted" text).
            if (a_result == AsyncCommResult.UserAbort ||
                a_result == AsyncCommResult.NoLongerNeeded ||
                a_result == AsyncCommResult.UserReset)
            {
                callback(false, LorraViaResources.LanguageManager.getString("Aborted"));
            }
            else if (a_result != AsyncCommResult.OK)
            {
                callback(false, LorraViaResources.LanguageManager.getString("ConnectionFailed"));
            }
            else
            {
                // Success uses string.Empty as the message, matching the already-connected path of
                // BeginConnectToDevice.
                callback(true, string.Empty);
            }
        }

        /// <summary>
        /// Has no body, so the completion of a disconnect and the tag passed with it are ignored.
        /// </summary>
        private void DisconnectFromDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
        {
        }

        private void ReadFromDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
        {
            Action<bool, string> callback = (Action<bool, string>)a_tag;
            // Same three-way classification as ConnectToDeviceCallback, but with the cancelled and
            // failed reading texts.
            if (a_result == AsyncCommResult.UserAbort ||
                a_result == AsyncCommResult.NoLongerNeeded ||
                a_result == AsyncCommResult.UserReset)
            {
                callback(false, LorraViaResources.LanguageManager.getString("ReadingParametersCancelled"));
            }
            else if (a_result != AsyncCommResult.OK)
            {
                callback(false, LorraViaResources.LanguageManager.getString("ReadingParametersFailed"));
            }
            else
            {
                // Success passes a null message here, whereas the connect paths pass string.Empty.
                callback(true, null);
            }
        }

        private void WriteTreeNodesToDeviceCallback(AsyncCommResult a_result, bool a_isVersionConverted, object a_tag)
        {
            // The cast and the classification match ReadFromDeviceCallback; only the localized
            // keys differ.
            Action<bool, string> callback = (Action<bool, string>)a_tag;
            if (a_result == AsyncCommResult.UserAbort ||
                a_result == AsyncCommResult.NoLongerNeeded ||
                a_result == AsyncCommResult.UserReset)
            {
                callback(false, LorraViaResources.LanguageManager.getString("WritingParametersCancelled"));
            }
            else if (a_result != AsyncCommResult.OK)
            {
                callback(false, LorraViaResources.LanguageManager.getString("WritingParametersFailed"));
            }
            else
            {
                // As with reads, success carries a null message.
                callback(true, null);
            }
        }
    }
}
