using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Reads and writes single items of the device through the connection of the
     * communication manager, one job after another in the adapter's message queue (see
     * IEasyCommunicationAdapter). Each job reads or writes the item as a group of the adapter's own.
     **/
    public class CEasyCommunicationAdapter : IEasyCommunicationAdapter
    {
        private const int GROUP_POLL_INTERVAL = 20;
        private static int s_nAdapterCount;

        private readonly CTV4CommunicationManager m_communicationManager;
        private readonly string m_strGroup;
        private readonly object m_queueLock = new object();
        private Task m_lastJob = Task.CompletedTask;
        // abortAll counts it up: jobs of an older generation are dropped or aborted
        private int m_nGeneration;

        public CEasyCommunicationAdapter(CTV4CommunicationManager a_communicationManager)
        {
            m_communicationManager = a_communicationManager;
            m_strGroup = "EasyCommunication" + Interlocked.Increment(ref s_nAdapterCount);
        }

        public event ReadResultEventHandler readAsyncResultEvent;

        public event WriteResultEventHandler writeAsyncResultEvent;

        public event ErrorEventHandler errorResultEvent;

        public IInvokeObject invokeObject { get; set; }

        public void readAsync(string a_strItem)
        {
            enqueue(() => reportResult(a_strItem, null, runJob(a_strItem, null)));
        }

        public void writeAsync(string a_strItem, string a_strValue)
        {
            enqueue(() => reportResult(a_strItem, a_strValue, runJob(a_strItem, a_strValue)));
        }

        public void writeAsync(string a_strItem, int a_nValue)
        {
            writeAsync(a_strItem, a_nValue.ToString(CultureInfo.InvariantCulture));
        }

        public void writeAsync(string a_strItem, double a_dValue)
        {
            writeAsync(a_strItem, a_dValue.ToString("R", CultureInfo.InvariantCulture));
        }

        public string readSyncWithMessageQueue(string a_strItem)
        {
            CReadWriteParameter parameter = runSync(a_strItem, null);
            return parameter == null || parameter.errorEnum != RWParameterErrorEnum.OK ? null : parameter.data;
        }

        public bool writeSyncWithMessageQueue(string a_strItem, string a_strValue)
        {
            CReadWriteParameter parameter = runSync(a_strItem, a_strValue ?? "");
            return parameter != null && parameter.errorEnum == RWParameterErrorEnum.OK;
        }

        public bool writeSyncWithMessageQueue(string a_strItem, int a_nValue)
        {
            return writeSyncWithMessageQueue(a_strItem, a_nValue.ToString(CultureInfo.InvariantCulture));
        }

        public bool isDeviceConnectedWithMessageQueue()
        {
            bool bConnected = false;
            wait(enqueue(() => {
                try {
                    bConnected = m_communicationManager.openConnection().isDeviceConnected;
                }
                catch (Exception) {
                    // no connection to the communication server or the device
                    bConnected = false;
                }
            }));
            return bConnected;
        }

        public void abortAll()
        {
            abortAllAsync();
            Task lastJob;
            lock (m_queueLock) {
                lastJob = m_lastJob;
            }
            wait(lastJob);
        }

        public void abortAllAsync()
        {
            Interlocked.Increment(ref m_nGeneration);
        }

        public IRemoteClientConnection getClientConnection()
        {
            return m_communicationManager.clientConnection;
        }

        public IRemoteClientConnection getRemoteClientConnection()
        {
            return m_communicationManager.clientConnection;
        }

        /// <summary>
        /// The connection for reading and writing groups directly, connected to the device.
        /// </summary>
        public IClientDeviceCommunication getClientDeviceCommunication()
        {
            return m_communicationManager.openConnection();
        }

        public string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            ISdcBaseGUI communication = m_communicationManager.communicationInterface;
            return communication == null ? a_readWriteParameter.errorEnum.ToString() : communication.getParameterErrorText(a_readWriteParameter);
        }

        public string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            ISdcBaseGUI communication = m_communicationManager.communicationInterface;
            return communication == null ? a_error.ToString() : communication.getParameterErrorEnumText(a_error);
        }

        /// <summary>
        /// Ends the adapter: its jobs are aborted and its events have no more listeners.
        /// </summary>
        public void Dispose()
        {
            abortAllAsync();
            readAsyncResultEvent = null;
            writeAsyncResultEvent = null;
            errorResultEvent = null;
            invokeObject = null;
        }

        /// <summary>
        /// Queues the job behind the jobs queued before; it is dropped if abortAll comes first.
        /// </summary>
        private Task enqueue(Action a_job)
        {
            lock (m_queueLock) {
                int nGeneration = Volatile.Read(ref m_nGeneration);
                m_lastJob = m_lastJob.ContinueWith(t => {
                    if (nGeneration == Volatile.Read(ref m_nGeneration)) {
                        a_job();
                    }
                }, TaskScheduler.Default);
                return m_lastJob;
            }
        }

        private static void wait(Task a_task)
        {
            ((IAsyncResult)a_task).AsyncWaitHandle.WaitOne();
        }

        /// <summary>
        /// Runs a read (value null) or write in the queue and waits for it; a failure is reported
        /// by errorResultEvent. Null when the job was aborted.
        /// </summary>
        private CReadWriteParameter runSync(string a_strItem, string a_strValue)
        {
            CReadWriteParameter parameter = null;
            wait(enqueue(() => {
                parameter = runJob(a_strItem, a_strValue);
                if (parameter != null && parameter.errorEnum != RWParameterErrorEnum.OK) {
                    reportResult(a_strItem, a_strValue, parameter);
                }
            }));
            return parameter;
        }

        /// <summary>
        /// Reads (value null) or writes the item as the adapter's group and waits until the group
        /// is done. Null when abortAll came meanwhile.
        /// </summary>
        private CReadWriteParameter runJob(string a_strItem, string a_strValue)
        {
            int nGeneration = Volatile.Read(ref m_nGeneration);
            CReadWriteParameter parameter = new CReadWriteParameter() { id = a_strItem, data = a_strValue };
            try {
                IClientConnection connection = m_communicationManager.openConnection();
                List<CReadWriteParameter> group = new List<CReadWriteParameter>() { parameter };
                connection.clearGroup(m_strGroup);
                if (a_strValue == null) {
                    connection.readGroupAsync(m_strGroup, group);
                }
                else {
                    connection.writeGroupAsync(m_strGroup, group);
                }
                byte nProgress = 0;
                while (nProgress < 100) {
                    RWParameterErrorEnum error;
                    connection.getAsyncGroupState(m_strGroup, out error, out nProgress);
                    if (nProgress < 100 && nGeneration != Volatile.Read(ref m_nGeneration)) {
                        connection.abortAsyncGroupAction(m_strGroup);
                        connection.clearGroup(m_strGroup);
                        return null;
                    }
                    if (nProgress < 100) {
                        Thread.Sleep(GROUP_POLL_INTERVAL);
                    }
                }
                connection.clearGroup(m_strGroup);
            }
            catch (Exception x) {
                parameter.errorEnum = RWParameterErrorEnum.ERROR_EXCEPTION;
                parameter.errorText = x.Message;
            }
            return parameter;
        }

        /// <summary>
        /// Raises the event for the outcome of a job: the read value, the write, or the error.
        /// </summary>
        private void reportResult(string a_strItem, string a_strValue, CReadWriteParameter a_parameter)
        {
            if (a_parameter == null) {
                return;
            }
            if (a_parameter.errorEnum != RWParameterErrorEnum.OK) {
                IErrorEventArg errorArgs = new CErrorEventArg(a_strItem, a_parameter.errorText ?? getParameterErrorText(a_parameter));
                raise(() => errorResultEvent?.Invoke(this, errorArgs));
            }
            else if (a_strValue == null) {
                IReadItemEventArg readArgs = new CReadItemEventArg(a_strItem, a_parameter.data);
                raise(() => readAsyncResultEvent?.Invoke(this, readArgs));
            }
            else {
                IWriteItemEventArg writeArgs = new CWriteItemEventArg(a_strItem, a_strValue);
                raise(() => writeAsyncResultEvent?.Invoke(this, writeArgs));
            }
        }

        /// <summary>
        /// Raises an event on the thread of invokeObject, if one is set.
        /// </summary>
        private void raise(Action a_raise)
        {
            IInvokeObject invoke = invokeObject;
            if (invoke != null && invoke.isInvokeRequired) {
                invoke.beginInvoke(a_raise);
            }
            else {
                a_raise();
            }
        }
    }
}
