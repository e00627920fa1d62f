using System;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Reads and writes single items of the device for hooks, screen modules and add-ons, offered
    /// through the additional value "EasyCommunicationAdapter" (each call of getAdditionalValue
    /// gives an adapter of its own; Dispose ends it). The jobs of an adapter run one after another
    /// in its message queue: the async calls report through the events (on the thread of
    /// invokeObject when it is set), the sync calls wait for their job. A failed read or write
    /// raises errorResultEvent.
    /// </summary>
    public interface IEasyCommunicationAdapter : IDisposable
    {
        event ReadResultEventHandler readAsyncResultEvent;
        event WriteResultEventHandler writeAsyncResultEvent;
        event ErrorEventHandler errorResultEvent;

        /// <summary>
        /// Where the events are raised; null: on the thread of the message queue.
        /// </summary>
        IInvokeObject invokeObject { get; set; }

        void readAsync(string a_strItem);
        void writeAsync(string a_strItem, string a_strValue);
        void writeAsync(string a_strItem, int a_nValue);
        void writeAsync(string a_strItem, double a_dValue);

        /// <summary>
        /// Reads the item and returns its value; null when the read failed.
        /// </summary>
        string readSyncWithMessageQueue(string a_strItem);

        /// <summary>
        /// Writes the value to the item; false when the write failed.
        /// </summary>
        bool writeSyncWithMessageQueue(string a_strItem, string a_strValue);
        bool writeSyncWithMessageQueue(string a_strItem, int a_nValue);

        /// <summary>
        /// Connects to the device if needed; false when that fails.
        /// </summary>
        bool isDeviceConnectedWithMessageQueue();

        /// <summary>
        /// Drops the jobs still queued and aborts the running one; abortAll waits until it has
        /// ended, abortAllAsync returns at once.
        /// </summary>
        void abortAll();
        void abortAllAsync();

        IRemoteClientConnection getClientConnection();
        IRemoteClientConnection getRemoteClientConnection();
        IClientDeviceCommunication getClientDeviceCommunication();

        string getParameterErrorText(CReadWriteParameter a_readWriteParameter);
        string getParameterErrorEnumText(RWParameterErrorEnum a_error);
    }
}
