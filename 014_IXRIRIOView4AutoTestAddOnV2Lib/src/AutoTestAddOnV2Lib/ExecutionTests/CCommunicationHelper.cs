/*
 * Runs device communication for automated tests through the test environment provider's
 * remote-control interface. Each public operation resets one shared event, starts an asynchronous
 * begin* call that reports to readWriteFunctionalCallback, then blocks on the event until the
 * callback or CancelOpenCommunication sets it or the timeout passes. It returns the single result
 * object that the callback fills. Writes first pause database processing, then run pre-edit and
 * post-edit validation on the UI dispatcher, and only then start the device write; in command-line
 * runs they can also swap in an automatic message box provider. A blocked connection, a timeout or
 * an error triggers reconnects to the target stored by the last connect, and write requests are
 * queued in a list shared by all instances so they can be replayed. Operations on one instance
 * must not overlap, because they all share one event and one result.
 */
using System;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System.Threading.Tasks;
using System.Threading;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel;
using IXRIRIO.CoreObjects;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests
{
    /// <summary>
    /// Registers itself with the provider when constructed and unregisters in Dispose, which the
    /// callback also calls after every completed operation.
    /// </summary>
    public class CCommunicationHelper : IDisposable
    {
        #region Fields
        /// <summary>
        /// When true, writes install an automatic message box provider around the device write;
        /// this only has an effect when tests were started from the command line.
        /// </summary>
        private bool m_acceptAllMessageBoxes;
        /// <summary>
        /// Holds the outcome of the latest operation and starts as UserAbort, so a wait that times
        /// out before any callback returns UserAbort. Every public method returns this field, and
        /// the retry checks read it.
        /// </summary>
        private CAsyncCommunicationResult m_asyncCommResult;
        /// <summary>
        /// Created unset and reset before each operation starts, so every wait blocks until its own
        /// callback or a cancel sets it, or the timeout elapses.
        /// </summary>
        private ManualResetEventSlim m_ManualResetEvent;
        private ITestEnvironmentProvider m_TestEnvironmentProvider;
        /// <summary>
        /// Provider saved by disableMessageBox and put back by restoreMessageBox.
        /// </summary>
        private IMessageBoxProvider m_PreviousProvider;
        private IMessageBoxProvider m_TempMessageBoxProvider;
        private CMessageBoxModelData m_MessageBoxData;
        /// <summary>
        /// True only when the StartAutoTests option has at least one entry; a null option gives
        /// null &gt; 0, which is false.
        /// </summary>
        private bool m_startedTestsByCommandLine = CSingletonData.Instance.CommandLineOptions.StartAutoTests?.Count() > 0;
        /// <summary>
        /// Default wait in milliseconds; ReadParameters and DisconnectFromDevice accept a per-call
        /// override, and SetTimeout changes it for every other wait.
        /// </summary>
        public int CONNECTION_TIMEOUT_MS = 15000;


        /// <summary>
        /// Static, so shared by all instances: the last target set by ConnectToDevice or
        /// ReconnectToDevice, which retry handling reconnects to.
        /// </summary>
        private static Guid m_ConnectionGuid;
        private static object m_Tag;
        private static bool m_ShowStatus;

        /// <summary>
        /// Counts reconnect attempts in commRetryHandling; ConnectToDevice and the end of each
        /// retry run set it back to 0.
        /// </summary>
        private int m_indexNumberOfRetries = 0;
        private int m_numberOfRetires = 3;

        /// <summary>
        /// Static queue of write requests to replay after a failed communication, shared by all
        /// instances; both public write methods replay and then clear it.
        /// </summary>
        private static List<RetryCommunicationData> RetryCommList = new List<RetryCommunicationData>();
        #endregion

        #region Class
        /// <summary>
        /// Snapshot of one write request's arguments, kept so the request can be replayed later
        /// through writeParameter.
        /// </summary>
        private class RetryCommunicationData
        {
            private IBaseTreeNode[] m_treeNodes;
            private IEnumerable<string> m_values;
            private bool m_checkPreEdit;
            private bool m_checkPostEdit;
            private object m_tag;


            public RetryCommunicationData(IBaseTreeNode[] a_treeNodes,
                                          IEnumerable<string> a_values,
                                          bool a_checkPreEdit,
                                          bool a_checkPostEdit,
                                          object a_tag)
            {
                m_treeNodes = a_treeNodes;
                m_values = a_values;
                m_checkPreEdit = a_checkPreEdit;
                m_checkPostEdit = a_checkPostEdit;
                m_tag = a_tag;
            }

            public IBaseTreeNode[] TreeNodes { get => m_treeNodes; set => m_treeNodes = value; }
            public IEnumerable<string> Values { get => m_values; set => m_values = value; }
            public bool CheckPreEdit { get => m_checkPreEdit; set => m_checkPreEdit = value; }
            public bool CheckPostEdit { get => m_checkPostEdit; set => m_checkPostEdit = value; }
            public object Tag { get => m_tag; set => m_tag = value; }
        }
        /// <summary>
        /// Exception type whose constructors only pass message and inner exception on to Exception.
        /// </summary>
        [Serializable]
        public class CommuncicationException : Exception
        {
            public CommuncicationException()
            {
            }
            public CommuncicationException(string message) : base(message)
            {
            }
            public CommuncicationException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The event starts unset and the result starts as UserAbort with no tag; registration with
        /// the provider is the last step, and Dispose is the matching removal.
        /// </summary>
        public CCommunicationHelper(ITestEnvironmentProvider a_TestEnvironmentProvider, bool acceptAllMessageBoxes = false)
        {
            m_acceptAllMessageBoxes = acceptAllMessageBoxes;

            m_TestEnvironmentProvider = a_TestEnvironmentProvider;

            m_asyncCommResult = new CAsyncCommunicationResult() { Result = AsyncCommResult.UserAbort, VersionConverted = false, Tag = null };
            m_ManualResetEvent = new ManualResetEventSlim(false);

            // register current communication
            m_TestEnvironmentProvider.RegisterNewCommunication(this);
        }
        #endregion

        #region Handling communication
        /// <summary>
        /// Cancels an open communication
        /// </summary>
        public void CancelOpenCommunication()
        {
            // The check keeps a cancel from overwriting a finished operation: if a callback
            // already set the event, nothing changes. Otherwise the waiter is released and the
            // result reads Timeout.
            if (!m_ManualResetEvent.IsSet)
            {
                m_ManualResetEvent.Set();
                m_asyncCommResult.Result = AsyncCommResult.Timeout;
            }
        }
        #endregion
        #region Communication-Methods
        /// <summary>
        /// change communication timeout
        /// </summary>
        /// <param name="a_timeoutMs"></param>
        public void SetTimeout(int a_timeoutMs)
        {
            // Affects every later wait that has no timeout argument, including the pause wait in
            // writeParameter and each reconnect made by retry handling.
            CONNECTION_TIMEOUT_MS = a_timeoutMs;
        }

        /// <summary>
        /// Reads the parameters
        /// </summary>
        /// <param name="a_treeNode"></param>
        /// <param name="a_tag"></param>
        /// <returns></returns>
        public CAsyncCommunicationResult ReadParameters(IBaseTreeNode[] a_treeNodes,
                                                        object a_tag = null,
                                                        int? a_timeoutMs = null,
                                                        bool a_waitResult = true,
                                                        bool? a_includeChildren = null,
                                                        bool a_showProgress = false)
        {
            // A fresh object gives each call its own callback tag when the caller passes none; the
            // other operations do the same.
            if (a_tag == null)
            {
                a_tag = new object();
            }

            // default: include children, if at least one treeNode contains a directory or at least one child has parameters
            bool lbIncludeChildren = a_includeChildren ?? a_treeNodes.Any(treeNode => treeNode is CTV4DirectoryTreeNode || (treeNode is CTV4ParameterTreeNode && treeNode.treeItemParameters.Count() > 0));
            // Reset comes before the begin call so that a callback firing quickly is not erased,
            // and so a set left over from an earlier operation does not release this wait.
            m_ManualResetEvent.Reset();

            m_TestEnvironmentProvider.AppRemoteControl.beginReadTreeNodes(a_treeNodes, //treeNodeList  
                                                                          lbIncludeChildren, //includeChildren  
                                                                          a_showProgress, //showProgress  
                                                                          false, //showErrorMessages  
                                                                          true, //refreshFirmwareCache  
                                                                          GUIModeHandling.AUTO, //guiModeHandling  
                                                                          readWriteFunctionalCallback, //asyncCallbackDel  
                                                                          a_tag); //callbackArg (e.g. unique ID or IBaseParameter[]) 

            // With a_waitResult false the method returns at once, and the returned result still
            // holds the previous operation's values until the callback overwrites them.
            if (a_waitResult)
            {
                // The bool returned by Wait is ignored; on timeout the result keeps whatever was
                // last stored.
                m_ManualResetEvent.Wait(a_timeoutMs ?? CONNECTION_TIMEOUT_MS);
            }

            return m_asyncCommResult;
        }

        /// <summary>
        /// Writes the parameters
        /// </summary>
        /// <param name="a_treeNode"></param>
        /// <param name="a_tag"></param>
        public (CAsyncCommunicationResult, bool?, bool?) WriteParameters(IBaseTreeNode[] a_treeNodes,
                                                                         IEnumerable<string> values = null,
                                                                         bool checkPreEdit = true,
                                                                         bool checkPostEdit = true,
                                                                         object a_tag = null)
        {
            // commRetryHandling checks the previous operation's result. If it was
            // ControllerConnectBlocked, Timeout or Error, it runs the reconnect loop and returns
            // true, and this request is then queued.
            if (commRetryHandling())
            {
                RetryCommunicationData lRetryCommData = new RetryCommunicationData(a_treeNodes, values, checkPreEdit, checkPostEdit, a_tag);
                RetryCommList.Add(lRetryCommData);
            }
            // Every queued request, including one just added, is replayed with emulatedParameter
            // true so device errors are not shown, and then the list is cleared. A request queued
            // above is therefore written twice: once here and once below.
            if (RetryCommList.Count > 0)
            {
                foreach (var lAsyncData in RetryCommList)
                {
                    // restart current test
                    writeParameter(lAsyncData.TreeNodes, lAsyncData.Values, lAsyncData.CheckPreEdit, lAsyncData.CheckPostEdit, lAsyncData.Tag, true, false);
                }
                RetryCommList.Clear();
            }

            // The current request is written with device errors shown.
            return writeParameter(a_treeNodes, values, checkPreEdit, checkPostEdit, a_tag, false, false);
        }

        /// <summary>
        /// Writes the emulator parameters
        /// </summary>
        /// <param name="a_treeNodes"></param>
        /// <param name="values"></param>
        /// <param name="checkPreEdit"></param>
        /// <param name="checkPostEdit"></param>
        /// <param name="a_tag"></param>
        /// <returns></returns>
        public (CAsyncCommunicationResult, bool?, bool?) WriteEmulatorParameters(IBaseTreeNode[] a_treeNodes,
                                                         IEnumerable<string> values = null,
                                                         bool checkPreEdit = true,
                                                         bool checkPostEdit = true,
                                                         object a_tag = null)
        {
            // Same queue and replay steps as WriteParameters; only the final write differs.
            if (commRetryHandling())
            {
                RetryCommunicationData lRetryCommData = new RetryCommunicationData(a_treeNodes, values, checkPreEdit, checkPostEdit, a_tag);
                RetryCommList.Add(lRetryCommData);
            }

            if (RetryCommList.Count > 0)
            {
                foreach (var lAsyncData in RetryCommList)
                {
                    // restart current tests
                    writeParameter(lAsyncData.TreeNodes, lAsyncData.Values, lAsyncData.CheckPreEdit, lAsyncData.CheckPostEdit, lAsyncData.Tag, true, false);
                }
                RetryCommList.Clear();
            }

            // The final write also passes emulatedParameter true, so showError is false for the
            // device write.
            return writeParameter(a_treeNodes, values, checkPreEdit, checkPostEdit, a_tag, true, false);
        }

        /// <summary>
        /// Returns the shared result together with the combined pre-edit and post-edit outcomes;
        /// each outcome is null when its check was off or never ran.
        /// </summary>
        private (CAsyncCommunicationResult, bool?, bool?) writeParameter(IBaseTreeNode[] a_treeNodes,
                                                                         IEnumerable<string> values = null,
                                                                         bool checkPreEdit = true,
                                                                         bool checkPostEdit = true,
                                                                         object a_tag = null,
                                                                         bool emulatedParameter = false,
                                                                         bool isRetry = false)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }

            bool? preEditSuccess = null;
            bool? postEditSuccess = null;

            // The pause runs on a worker task so that a pause that blocks can be abandoned after
            // CONNECTION_TIMEOUT_MS.
            Task pauseDatabaseProcessing = Task.Run(() =>
            {
                m_TestEnvironmentProvider.AppRemoteControl.pauseDatabaseProcessing();
            });
            pauseDatabaseProcessing.Wait(CONNECTION_TIMEOUT_MS);
            // If the pause did not finish in time, processing is resumed and the method returns
            // without editing or writing anything. Both outcomes are null and the result is left
            // from the previous operation.
            if (!pauseDatabaseProcessing.IsCompleted)
            {
                m_TestEnvironmentProvider.AppRemoteControl.resumeDatabaseProcessing();
                return (m_asyncCommResult, preEditSuccess, postEditSuccess);
            }

            try
            {
                // Nothing is written unless there is exactly one value per node. A null list or a
                // count mismatch leaves the result unchanged and both outcomes null; for example,
                // 3 nodes with 2 values go straight to the finally block.
                if (values != null && values.Count() == a_treeNodes.Length)
                {
                    // Validation and value assignment run on the application's dispatcher thread.
                    // Invoke blocks until the delegate finishes, and an exception thrown there
                    // reaches the catch below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // start global edit validation                                
                        m_TestEnvironmentProvider.Database.currentMainTable.globalValidate();

                        // preEditSuccess and postEditSuccess keep a failure of any node, so it
                        // reaches the check below. A failed pre-edit skips the value set for that
                        // node and the following ones.
                        for (int i = 0; i < a_treeNodes.Length; i++)
                        {
                            // if pre-edit check is necessary
                            if (checkPreEdit)
                            {
                                // start pre-edit validation
                                preEditSuccess = ((ITV4Parameter)a_treeNodes[i].treeItemParameter).preEdit() && preEditSuccess != false;
                            }

                            // if pre-edit is not necessary or successful
                            if (preEditSuccess == null || (bool)preEditSuccess)
                            {
                                // set new value in database
                                a_treeNodes[i].treeItemParameter.Value = values.ElementAt(i);

                                // postEdit(), like preEdit(), is evaluated before the &&, so it
                                // still runs for each edited node after an earlier failure.
                                // Example: node 0 passes both checks and node 1 fails pre-edit;
                                // preEditSuccess ends false, node 1 keeps its old value,
                                // postEditSuccess stays true, and the write below is skipped.
                                if (checkPostEdit)
                                {
                                    // start post-edit validation
                                    postEditSuccess = ((ITV4Parameter)a_treeNodes[i].treeItemParameter).postEdit() && postEditSuccess != false;
                                }
                            }
                        }

                    });

                    // if pre-edit and post-edit are not necessary or successful
                    if ((!checkPreEdit || preEditSuccess == true) &&
                        (!checkPostEdit || postEditSuccess == true))
                    {
                        // This block is reached only when every enabled check ended true; with
                        // zero nodes and a check enabled, that outcome stays null and no write
                        // starts. The message box swap covers only the write and its wait.
                        if (m_acceptAllMessageBoxes)
                            disableMessageBox();
                        // Reset right before the begin call, for the same reason as in
                        // ReadParameters.
                        m_ManualResetEvent.Reset();
                        // start write operation
                        m_TestEnvironmentProvider.AppRemoteControl.beginWriteTreeNodes(a_treeNodes, //treeNodeList  
                                                                                        false, //includeChildren  
                                                                                        false, //showProgress  
                                                                                        !emulatedParameter, //showError  
                                                                                        true, //refreshFirmwareCache  
                                                                                        GUIModeHandling.AUTO, //guiMode  
                                                                                        readWriteFunctionalCallback, //asyncCallbackDel  
                                                                                        false, //isUndoOrRedo  
                                                                                        true, //readAfterWrite  
                                                                                        false, //retryOnFramingErrors                                                                                     
                                                                                        a_tag); //callbackArg (e.g. unique ID or IBaseParameter[]) 

                        // Always waits the default timeout, because writeParameter takes no
                        // per-call override.
                        m_ManualResetEvent.Wait(CONNECTION_TIMEOUT_MS);
                        if (m_acceptAllMessageBoxes)
                            restoreMessageBox();
                    }

                }
            }
            catch (Exception)
            {
                // Any exception from validation, assignment or starting the write sets the result
                // to Error, which the next public write call treats as a reason to reconnect and
                // queue.
                m_asyncCommResult.Result = AsyncCommResult.Error;
            }
            finally
            {                
                // Runs on every path once the pause has completed, so processing does not stay
                // paused after this method.
                m_TestEnvironmentProvider.AppRemoteControl.resumeDatabaseProcessing();
            }


            return (m_asyncCommResult, preEditSuccess, postEditSuccess);
        }

        /// <summary>
        /// Connects to device
        /// </summary>
        /// <param name="a_ConnectionGuid"></param>
        /// <param name="a_tag"></param>
        /// <param name="a_ShowStatus"></param>
        /// <returns></returns>
        public CAsyncCommunicationResult ConnectToDevice(Guid a_ConnectionGuid, object a_tag = null, bool a_ShowStatus = false)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }

            // Static fields store the target for retry handling and are shared across instances;
            // the retry counter restarts at 0 for each new connection.
            m_ConnectionGuid = a_ConnectionGuid;
            m_Tag = a_tag;
            m_ShowStatus = a_ShowStatus;
            m_indexNumberOfRetries = 0;
            m_ManualResetEvent.Reset();

            m_TestEnvironmentProvider.AppRemoteControl.beginConnectToDevice(a_ConnectionGuid,
                                                                            readWriteFunctionalCallback,
                                                                            true,
                                                                            a_ShowStatus,
                                                                            a_tag);

            m_ManualResetEvent.Wait(CONNECTION_TIMEOUT_MS);

            return m_asyncCommResult;
        }

        /// <summary>
        /// Same steps as ConnectToDevice but keeps the retry counter. It blocks on the event inside
        /// the method, so the returned task is already complete.
        /// </summary>
        public async Task<CAsyncCommunicationResult> ReconnectToDevice(Guid a_ConnectionGuid, object a_tag = null, bool a_ShowStatus = false)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }

            m_ConnectionGuid = a_ConnectionGuid;
            m_Tag = a_tag;
            m_ShowStatus = a_ShowStatus;

            m_ManualResetEvent.Reset();
            m_TestEnvironmentProvider.AppRemoteControl.beginConnectToDevice(a_ConnectionGuid,
                                                                            readWriteFunctionalCallback,
                                                                            true,
                                                                            a_ShowStatus,
                                                                            a_tag);

            m_ManualResetEvent.Wait(CONNECTION_TIMEOUT_MS);

            return m_asyncCommResult;
        }

        /// <summary>
        /// Used by the retry loop: it reconnects to the given target without changing the stored
        /// target or the retry counter.
        /// </summary>
        public CAsyncCommunicationResult ReconnectToDevice2(Guid a_ConnectionGuid, object a_tag = null, bool a_ShowStatus = false)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }
            m_ManualResetEvent.Reset();
            m_TestEnvironmentProvider.AppRemoteControl.beginConnectToDevice(a_ConnectionGuid,
                                                                            readWriteFunctionalCallback,
                                                                            true,
                                                                            a_ShowStatus,
                                                                            a_tag);

            m_ManualResetEvent.Wait(CONNECTION_TIMEOUT_MS);

            return m_asyncCommResult;
        }
        /// <summary>
        /// Disconnects from device
        /// </summary>
        /// <param name="a_ConnectionGuid"></param>
        /// <param name="a_tag"></param>
        /// <param name="a_ShowProgress"></param>
        /// <returns></returns>
        public CAsyncCommunicationResult DisconnectFromDevice(Guid a_ConnectionGuid, object a_tag = null, int? a_TimeoutMs = null, bool a_ShowProgress = true)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }

            // a_TimeoutMs overrides CONNECTION_TIMEOUT_MS for this wait only; the retry path
            // passes 5000.
            m_ManualResetEvent.Reset();
            m_TestEnvironmentProvider.AppRemoteControl.beginDisconnectFromDevice(a_ConnectionGuid,
                                                                                 readWriteFunctionalCallback,
                                                                                 a_ShowProgress,
                                                                                 a_tag);

            m_ManualResetEvent.Wait(a_TimeoutMs ?? CONNECTION_TIMEOUT_MS);

            return m_asyncCommResult;
        } 

        /// <summary>
        /// Reads complete device
        /// </summary>
        /// <param name="a_tag"></param>
        /// <returns></returns>
        public CAsyncCommunicationResult ReadCompleteDevice(object a_tag = null)
        {
            if (a_tag == null)
            {
                a_tag = new object();
            }

            m_ManualResetEvent.Reset();
            // Reads the whole device using the default timeout; only the callback tag is passed to
            // the begin call.
            m_TestEnvironmentProvider.AppRemoteControl.beginReadCompleteDevice(readWriteFunctionalCallback, a_tag);

            m_ManualResetEvent.Wait(CONNECTION_TIMEOUT_MS);

            return m_asyncCommResult;
        }
        #endregion

        #region Callback-Methods
        /// <summary>
        /// callback method of TV4 for server-functions (Which handles the result for writing and reading)
        /// </summary>
        private void readWriteFunctionalCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // Every begin* call in this class passes this callback, so all operations end in the
            // same result update and event set.
            beginReadFunctionalReturn(a_result, a_bVersionConverted, a_tag);
        }

        /// <summary>
        /// handles the result for writing and reading
        /// </summary>
        /// <param name="a_result"></param>
        /// <param name="a_bVersionConverted"></param>
        /// <param name="a_tag"></param>
        private void beginReadFunctionalReturn(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            // Values are stored before the event is set, so a released waiter sees this
            // operation's result.
            m_asyncCommResult.Result = a_result;
            m_asyncCommResult.VersionConverted = a_bVersionConverted;
            m_asyncCommResult.Tag = a_tag;

            // Retry handling runs inside the callback before the waiter is released. On a failure
            // result it performs the reconnect loop, whose own callbacks overwrite the stored
            // result, so the waiting call returns only after those reconnects or its own timeout.
            commRetryHandling();

            if (!m_ManualResetEvent.IsSet)
                m_ManualResetEvent.Set();

            // Each completed callback unregisters the helper and restores the message box
            // provider; the constructor is the only place that registers it.
            this.Dispose();
        }
        #endregion
        #region Retry Communication
        /// <summary>
        /// Acts only on ControllerConnectBlocked. It shows the retry index in a message box,
        /// disconnects with a 5000 ms limit, releases any open wait, reconnects until a result is
        /// OK, then replays every queued write with isRetry true. Returns true when a reconnect
        /// took place.
        /// </summary>
        private async Task<bool> commRetryHandlingAsync()
        {
            bool lbAsyncCommHandling = false;

            if (m_asyncCommResult.Result == AsyncCommResult.ControllerConnectBlocked)
            {
                MessageBox.Show("Communication retry handling : Retry index " + m_indexNumberOfRetries.ToString());
                // Aufruf DisconnectFromDevice und warten bis Disconnected
                DisconnectFromDevice(m_ConnectionGuid, m_Tag, 5000);
                CancelOpenCommunication();

                // Aufruf Reconnect;
                await ReconnectToDevice(m_ConnectionGuid, m_Tag, m_ShowStatus);
                lbAsyncCommHandling = true;
                while (m_asyncCommResult.Result != AsyncCommResult.OK)
                {
                    await ReconnectToDevice(m_ConnectionGuid, m_Tag, m_ShowStatus);
                    lbAsyncCommHandling = true;
                }
                // Rerun current tests
                foreach (var lAsyncData in RetryCommList)
                {
                    writeParameter(lAsyncData.TreeNodes, lAsyncData.Values, lAsyncData.CheckPreEdit, lAsyncData.CheckPostEdit, lAsyncData.Tag, false, true);
                }

            }
            return lbAsyncCommHandling;
        }
        /// <summary>
        /// Does ReconenctToDevice if asyncCommResult timed out
        /// </summary>
        private bool commRetryHandling()
        {
            // Three results count as failures: ControllerConnectBlocked, Timeout and Error.
            if (m_asyncCommResult.Result == AsyncCommResult.ControllerConnectBlocked || m_asyncCommResult.Result == AsyncCommResult.Timeout || m_asyncCommResult.Result == AsyncCommResult.Error)
            {
                // Example: the counter starts at 0 and the limit is 3, so ReconnectToDevice2 runs
                // at 0, 1, 2 and 3, four attempts in order whatever each returns. Each attempt
                // waits up to CONNECTION_TIMEOUT_MS, which is 4 × 15000 = 60000 ms with the
                // default.
                while (m_indexNumberOfRetries <= m_numberOfRetires)
                {
                    // Aufruf Reconnect;
                    ReconnectToDevice2(m_ConnectionGuid, m_Tag, m_ShowStatus);
                    m_indexNumberOfRetries++;
                }
                // The counter is reset so the next failure gets the full number of attempts. The
                // test log is then reinitialised and a connection problem is logged, and the true
                // return makes the write methods queue their request.
                m_indexNumberOfRetries = 0;
                // Nach maximalen Ausführungen: Cancel Tests
                CTestLogTestViewModel.Instance.initTestLog();
                CTestLogTestViewModel.Instance.logConnectionProblemMessage();
                return true;
            }
            return false;
        }

        #endregion

        #region tempory messagebox
        private void disableMessageBox()
        {
            // The swap only happens in command-line runs; otherwise both message box methods
            // return at once.
            if (!m_startedTestsByCommandLine)
                return;

            // In case changes from Environ or other places
            m_PreviousProvider = (IMessageBoxProvider)m_TestEnvironmentProvider.Database.getAdditionalValue("MessageBoxProvider");

            // The temporary provider wraps the previous one and is configured with OK as the
            // pressed button. It is stored under the same "MessageBoxProvider" key that the
            // previous one was read from.
            m_MessageBoxData = new CMessageBoxModelData()
            {
                PressedButton = ProviderMessageBoxResultEx.OK
            };

            m_TempMessageBoxProvider = new CAutomaticMessageBoxProvider(m_PreviousProvider, null, m_MessageBoxData);

            m_TestEnvironmentProvider.Database.setAdditionalValue("MessageBoxProvider", m_TempMessageBoxProvider);
        }

        private void restoreMessageBox()
        {
            if (!m_startedTestsByCommandLine)
                return;

            // If no provider was stored under the key before, the temporary one stays in place.
            if (m_PreviousProvider != null)
                m_TestEnvironmentProvider.Database.setAdditionalValue("MessageBoxProvider", m_PreviousProvider);

        }

        #endregion
        /// <summary>
        /// Unregisteres this communication by removing this object out of the _runningCommunication
        /// </summary>
        public void Dispose()
        {
            // Can run several times per instance, from each callback and from a caller; each run
            // unregisters and restores again.
            m_TestEnvironmentProvider.RemoveCommunication(this);

            restoreMessageBox();
        }
    }
}
