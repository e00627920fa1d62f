/*
 * Drives a device firmware update as a step-by-step state machine. processNextStep moves
 * m_currentAction on by one enum value and dispatches to a start method. Each start method either
 * skips by calling processNextStep directly or begins asynchronous work; that work's callback,
 * timer tick or device event then advances again, or ends the run through processError or the
 * GUI's updateCanceled. Around one or two bootloader flashes done with CFLoad2ControlManager, it
 * can range-check a parameter, back up and later restore all parameters, restart the device by
 * writing parameters, rewrite UDP broadcast parameters, run a reset loop and convert the database
 * version. The public properties must be set before start; start saves connection, user level and
 * event-system state, and Dispose puts them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

using System.Windows.Threading;

using IXRIRIO.FLoad2Logic;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.Common.Diagnostics;


namespace IXRIRIO.FirmwareUpdateAddOn
{
    internal class CFirmwareUpdateManager : IDisposable
    {
        #region private enums/constants
        /// <summary>
        /// Steps in run order. processNextStep reaches the next value by adding one, so declaration
        /// order is run order. processError treats any value from FirmwareUpdate onward as
        /// belonging to the flash phase. startResetDelay jumps back to
        /// PostUpdate2RestoreViaUDPBroadcast so that the following values repeat for each further
        /// reset parameter. Inserting, removing or reordering members changes all three behaviours.
        /// Start is only the initial value and is never dispatched.
        /// </summary>
        private enum CurrentAction
        {
            Start,
            CheckPreUpdate,
            ReadingBackup,
            ReadUDPBroadcastParameters,
            PreUpdateWriteParameter,
            PostPreUpdateWriteParameterDelay,

            CheckPreUpdate2nd,
            PreBootloaderRestart,
            FirmwareUpdate,
            PostUpdateDelay,
            PostUpdateRestoreViaUDPBroadcast,
            PostRestartWriteParameter,
            PostUpdateRestartFinishCheck,
            PreUpdate2WriteParameter,
            PostPreUpdate2WriteParameterDelay,

            FirmwareUpdate2Message,
            PreBootloaderRestart2,
            FirmwareUpdate2,
            PostFirmwareUpdate2Message,
            ConvertVersion,
            PostUpdate2Delay,
            PostUpdate2RestoreViaUDPBroadcast,
            PostRestart2WriteParameter,
            PostUpdate2RestartFinishCheck,

            Reset,
            ResetDelay,
            PostResetRestart,
            PostResetRestartDelay,
            PostResetRestartWriteParameter,
            PostResetRestartFinishCheck,
            
            NonVersionCheckedWriteParameters,
            PostNonVersionCheckWriteParametersDelay,

            RestoreBackup,
            PostBackupRestart,

            MakeFinish
        }

        /// <summary>
        /// Bit flags choosing which restart steps write a restart parameter; values combine, so
        /// PRE_BOOTLOADER | POST_BACKUP_RESTORE = 5 restarts before the first flash and after the
        /// backup restore. PRE_BOOTLOADER, POST_RESET and POST_BACKUP_RESTORE also need
        /// restartParameter to be set, PRE_BOOTLOADER2 needs restartParameter2, and NONE disables
        /// all four restart steps.
        /// </summary>
        [Flags]
        public enum RestartConditions
        {
            NONE = 0,
            PRE_BOOTLOADER  = 1,
            POST_RESET      = 2,
            POST_BACKUP_RESTORE = 4,
            PRE_BOOTLOADER2 = 8,
        }
        #endregion


        #region private fields
        private CWPFLanguageResourceManager m_rm;
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        private CFLoad2ControlManager m_manager;
        /// <summary>
        /// -1 means start did not override the user level; resetUserLevel restores only values of 0
        /// or more.
        /// </summary>
        private int m_nOldUserLevel = -1;
        /// <summary>
        /// Set once start has suspended the application event system, so Dispose resumes it exactly
        /// once.
        /// </summary>
        private bool m_bEventSystemSuspended = false;
        /// <summary>
        /// Zero point for the millisecond prefix of every log file line; set in startLogging.
        /// </summary>
        private DateTime m_startTime;
        /// <summary>
        /// Empty means start did not switch the client connection, which makes restoreConnection do
        /// nothing.
        /// </summary>
        private string m_strOldConnection = "";
        private CWPFInvokeWrapper m_invoker;
        private IFirmwareUpdateGUI m_firmwareUpdateGUI;
        /// <summary>
        /// Current step; processNextStep increments it before dispatching, so the first step run is
        /// CheckPreUpdate.
        /// </summary>
        private CurrentAction m_currentAction = CurrentAction.Start;
        private StreamWriter m_logWriter;

        /// <summary>
        /// One poll timer shared by both flashes. Errors, the finish event and Dispose stop it;
        /// deviceChangedEvent restarts it.
        /// </summary>
        private DispatcherTimer m_timer = new DispatcherTimer();
        /// <summary>
        /// Per-flash state, reset by resetFirmwareUpdateState: whether flashing was started on the
        /// device manager, whether a bootloader is connected and since when, when the reboot was
        /// requested, and whether that reboot request is still unanswered.
        /// </summary>
        private bool m_bUpdateStarted = false;
        private bool m_bIsBootloaderConnected = false;
        private DateTime m_bootloaderConnectionTime;
        private DateTime m_firmwareRestartTime;
        private bool m_bRestartCommand = false;

        /// <summary>
        /// Position in resetParameter, resetValue and resetDuration. Only the ResetDelay timer
        /// advances it and nothing sets it back, so the reset loop runs once per run.
        /// </summary>
        private int m_nResetParameterIndex = 0;

        /// <summary>
        /// Base wait for a bootloader after a reboot request; m_timer_Tick adds
        /// connectedBootloaderWaitTime to it.
        /// </summary>
        private static readonly TimeSpan BOOTLOADER_CONNECT_TIMEOUT = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Nodes for nonVersionCheckedWriteParameters and a one-based cursor into them; one node is
        /// written per callback.
        /// </summary>
        private List<IBaseTreeNode> m_NonVersionWriteTreeNodes = new List<IBaseTreeNode>();
        private int m_nNonVersionWriteTreeNodeIndex = 0;

        /// <summary>
        /// One identity used for every beginConnectToDevice and beginDisconnectFromDevice call, so
        /// the disconnect in Dispose matches the earlier connect.
        /// </summary>
        private Guid m_connectGuid = Guid.NewGuid();
        /// <summary>
        /// Message box provider displaced by the OK provider while the restore write runs. It is
        /// non-null only between the restore connect callback and the restore write callback.
        /// </summary>
        private IMessageBoxProvider m_defaultProvider;
        /// <summary>
        /// True while an application-level connection opened with m_connectGuid is held; Dispose
        /// disconnects when it is still set.
        /// </summary>
        private bool m_bConnected = false;
        /// <summary>
        /// Set first in Dispose; processNextStep then refuses to start the steps that late
        /// callbacks or timers would trigger.
        /// </summary>
        private bool m_bDisposed = false;
        #endregion


        #region public fields
        // prepareUpdate
        public string fileName { get; set; }
        /// <summary>
        /// Device connection string. When it is not empty, start makes it the client connection;
        /// startFirmwareUpdate switches the flash manager to it.
        /// </summary>
        public string connection { get; set; }
        /// <summary>
        /// needsDataBackup enables both ReadingBackup and RestoreBackup; skipBackupRestore
        /// suppresses only the restore.
        /// </summary>
        public bool needsDataBackup { get; set; }
        public bool skipBackupRestore { get; set; }
        /// <summary>
        /// Parameters read before the flash and written back by UDP broadcast after it. Both steps
        /// are skipped when the connection string does not start with udp: in any letter case.
        /// </summary>
        public IBaseParameter[] restoreUDPBroadcastParameter { get; set; }
        public bool versionCheckOnBackupRestore { get; set; }
        /// <summary>
        /// Temporary user level for the run; -1 keeps the current one.
        /// </summary>
        public int userLevel { get; set; } = -1;

        // doUpdate
        public int updatedVERVersion { get; set; } = -1;


        // doPostUpdate
        public IBaseParameter[] resetParameter { get; set; }
        public string[] resetValue { get; set; }
        public TimeSpan[] resetDuration { get; set; }

        public IBaseParameter restartParameter { get; set; }
        public string restartValue { get; set; }

        public IBaseParameter restartParameter2 { get; set; }
        public string restartValue2 { get; set; }

        public IBaseParameter postBackupRestoreRestartParameter { get; set; }
        public string postBackupRestoreRestartValue { get; set; }

        /// <summary>
        /// Wait after PostResetRestart. That step runs unconditionally, so it also waits when no
        /// restart was written.
        /// </summary>
        public TimeSpan restartDuration { get; set; }

        public TimeSpan postPreUpdateWriteParameterDelay { get; set; }
        public TimeSpan postPreUpdate2WriteParameterDelay { get; set; }

        /// <summary>
        /// Wait after each flash before the next step; one second unless changed.
        /// </summary>
        public TimeSpan postUpdateDelay { get; set; } = new TimeSpan(0, 0, 0, 1);

        public TimeSpan postNonVersionCheckWriteParametersDelay { get; set; }

        public IBaseParameter preUpdateWriteParameter { get; set; }
        public string preUpdateWriteValue { get; set; }

        public IBaseParameter preUpdate2WriteParameter { get; set; }
        public string preUpdate2WriteValue { get; set; }

        public IBaseParameter postRestartWriteParameter { get; set; }
        public string postRestartWriteValue { get; set; }

        public RestartConditions restartConditions { get; set; }

        public IBaseParameter[] nonVersionCheckedWriteParameters { get; set; }

        /// <summary>
        /// Range check run before the backup and again after the pre-update write. The read value
        /// passes when preUpdateMinValue &lt;= value &lt;= preUpdateMaxValue.
        /// </summary>
        public IBaseParameter preUpdateCheckParameter { get; set; }
        public double preUpdateMinValue { get; set; }
        public double preUpdateMaxValue { get; set; }
        public string preUpdateCheckErrorMessage { get; set; }

        /// <summary>
        /// Parameter polled after restarts until its value text equals restartCheckFinishValue.
        /// </summary>
        public IBaseParameter restartCheckParameter { get; set; }
        public string restartCheckFinishValue { get; set; }
        public string firmwareUpdate2Message { get; set; }
        public string postFirmwareUpdate2Message { get; set; }
        /// <summary>
        /// Optional second firmware file. When set, PostUpdateDelay loads it into a new flash
        /// manager and FirmwareUpdate2 flashes it; when empty, the whole second-flash branch is
        /// skipped.
        /// </summary>
        public string fileName2 { get; set; }
        /// <summary>
        /// Wait after the bootloader connects before flashing starts; it also lengthens the
        /// bootloader connect timeout.
        /// </summary>
        public TimeSpan connectedBootloaderWaitTime { get; set; }
        #endregion


        #region Constructor/start
        /// <summary>
        /// Takes the resource manager and database from the GUI, and looks up the application
        /// remote control by key in the database's additional values. The invoker queues error and
        /// event handling through beginInvoke.
        /// </summary>
        public CFirmwareUpdateManager(IFirmwareUpdateGUI a_firmwareUpdateGUI, CWPFInvokeWrapper a_invoker)
        {
            m_firmwareUpdateGUI = a_firmwareUpdateGUI;
            m_rm = a_firmwareUpdateGUI.rm;
            m_database = a_firmwareUpdateGUI.database;
            m_applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            m_invoker = a_invoker;
        }

        /// <summary>
        /// Begins the run; the public properties must already be set. Logging comes first so the
        /// settings are recorded. Then the event system is suspended and modified flags cleared,
        /// the connection and user level are overridden with the old values kept for Dispose, and
        /// the first firmware file is loaded. processNextStep then moves from Start to
        /// CheckPreUpdate. Later steps run from callbacks, so start usually returns while the
        /// update is still in progress.
        /// </summary>
        public void start()
        {
            startLogging();

            m_applicationRemoteControl.fireEvents(true);
            m_applicationRemoteControl.suspendEventSystem();
            m_applicationRemoteControl.clearModified();
            m_bEventSystemSuspended = true;

            if (!String.IsNullOrEmpty(connection))
            {
                setupNewConnection();
            }

            if (userLevel >= 0)
            {
                m_nOldUserLevel = m_database.userLevel;
                m_database.userLevel = userLevel;
            }

            prepareNewFLoad2ControlManager(fileName);

            processNextStep();
        }

        /// <summary>
        /// Builds a fresh flash manager for one firmware file. It starts on the connection string
        /// FAKE1 with process optimisation off and wrong bootloaders ignored. It subscribes the
        /// three device-manager events that drive the flash; startFirmwareUpdate later switches it
        /// to the real connection. The finish event removes these subscriptions before the manager
        /// is disposed.
        /// </summary>
        private void prepareNewFLoad2ControlManager(string a_strName)
        {
            // the right FirmwareFile is loaded in processNextStep (PostUpdateDelay)
            writeLogLine("Creating new CFLoad2ControlManager with FAKE1 communication.");
            m_manager = new CFLoad2ControlManager();
            m_manager.initialConnection = "FAKE1";
            m_manager.optimizeFirmwareUpdateProcess = false;
            writeLogLine("Loading file:" + a_strName);
            m_manager.loadFirmwareFiles(new string[] { a_strName });
            m_manager.currentDeviceManager.ignoreWrongBootloaders = true;
            m_manager.currentDeviceManager.communicationErrorEvent += new EventHandler<CCommunicationErrorEventArgs>(currentDeviceManager_communicationErrorEvent);
            m_manager.currentDeviceManager.deviceChangedEvent += new EventHandler(currentDeviceManager_deviceChangedEvent);
            m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += new EventHandler(currentDeviceManager_firmwareUpdateFinishedEvent);
        }

        /// <summary>
        /// Stores the current client connection in m_strOldConnection before replacing it, so
        /// restoreConnection can undo the change. The adapter taken from the database is disposed
        /// after use.
        /// </summary>
        private void setupNewConnection()
        {
            using (IEasyCommunicationAdapter easyCommunication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter"))
            {
                m_strOldConnection = easyCommunication.getClientConnection().connection;
                easyCommunication.getClientConnection().connection = this.connection;
                writeLogLine("Changed connection from " + m_strOldConnection + " to " + this.connection);
            }
        }

        /// <summary>
        /// Undoes setupNewConnection; does nothing when start did not change the connection.
        /// </summary>
        private void restoreConnection()
        {
            if (String.IsNullOrEmpty(m_strOldConnection))
            {
                return;
            }
            using (IEasyCommunicationAdapter easyCommunication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter"))
            {
                easyCommunication.getClientConnection().connection = m_strOldConnection;
                writeLogLine("Changed connection back to " + m_strOldConnection);
            }
        }

        private void enableFLoadInternalLogging()
        {
            CLogFileTraceListener.setEnabling(true);
        }

        /// <summary>
        /// Opens the log in the user folder and sets m_startTime before the first line, so elapsed
        /// times count from the opening. FLoad internal trace logging is switched on as well.
        /// </summary>
        private void startLogging()
        {
            string logFileName = System.IO.Path.Combine(m_firmwareUpdateGUI.getUserFolderDirectory(), getLogFileName());
            m_logWriter = new StreamWriter(logFileName);
            m_startTime = DateTime.Now;
            enableFLoadInternalLogging();
            writeLogLine("Firmware Update start. " + DateTime.Now.ToString());
            writeLogLine("Current UserLevel at start:" + m_database.userLevel.ToString());
            writeLogLine("Current Version at start:" + m_database.versionTable.currentVersionNr.ToString() + "(" + m_database.versionTable.currentVersionName + ")");
            writeLogLine("TV4 Version infos:" + m_applicationRemoteControl.getVersionInfo());
            writeSettingLog();
        }

        /// <summary>
        /// Dumps the configured properties once at start; optional parameters are listed only when
        /// set. For the reset entries it reads resetValue and resetDuration at each index of
        /// resetParameter.
        /// </summary>
        private void writeSettingLog()
        {
            writeLogLine("-----------Settings-------------");
            writeLogLine("fileName:" + fileName);
            writeLogLine("connection:" + connection);
            writeLogLine("needsDataBackup:" + needsDataBackup);
            writeLogLine("skipBackupRestore:" + skipBackupRestore);
            if (restoreUDPBroadcastParameter != null)
            {
                for (int i = 0; i < restoreUDPBroadcastParameter.Length; i++)
                {
                    writeLogLine("restoreUDPBroadcastParameter[" + i.ToString() + "]:" + restoreUDPBroadcastParameter[i].name + "(ID=0x" + restoreUDPBroadcastParameter[i].id.ToString("x8") + ")");
                }
            }
            writeLogLine("versionCheckOnBackupRestore:" + versionCheckOnBackupRestore);
            writeLogLine("userLevel:" + userLevel);
            writeLogLine("updatedVERVersion:" + updatedVERVersion);
            if (resetParameter != null)
            {
                for (int i = 0; i < resetParameter.Length; i++)
                {
                    writeLogLine("resetParameter[" + i.ToString() + "]:" + resetParameter[i]?.ToString());
                    writeLogLine("resetValue[" + i.ToString() + "]:" + resetValue[i]);
                    writeLogLine("resetDuration[" + i.ToString() + "]:" + resetDuration[i].TotalSeconds.ToString());
                }
            }
            if (restartParameter != null)
            {
                writeLogLine("restartParameter:" + restartParameter?.ToString());
                writeLogLine("restartValue:" + restartValue);
            }
            if (restartParameter2 != null)
            {
                writeLogLine("restartParameter2:" + restartParameter2?.ToString());
                writeLogLine("restartValue2:" + restartValue2);
            }
            if (postBackupRestoreRestartParameter != null)
            {
                writeLogLine("postBackupRestoreRestartParameter:" + postBackupRestoreRestartParameter?.ToString());
                writeLogLine("postBackupRestoreRestartValue:" + postBackupRestoreRestartValue);
            }
            writeLogLine("restartDuration:" + restartDuration.TotalSeconds.ToString());
            writeLogLine("postUpdateDelay:" + postUpdateDelay.TotalSeconds.ToString());
            if (preUpdateWriteParameter != null)
            {
                writeLogLine("preUpdateWriteParameter:" + preUpdateWriteParameter?.ToString());
                writeLogLine("preUpdateWriteValue:" + preUpdateWriteValue);
            }
            writeLogLine("postPreUpdateWriteParameterDelay:" + postPreUpdateWriteParameterDelay.ToString());
            if (preUpdate2WriteParameter != null)
            {
                writeLogLine("preUpdate2WriteParameter:" + preUpdate2WriteParameter?.ToString());
                writeLogLine("preUpdate2WriteValue:" + preUpdate2WriteValue);
            }
            writeLogLine("postPreUpdate2WriteParameterDelay:" + postPreUpdate2WriteParameterDelay.ToString());

            if (postRestartWriteParameter != null)
            {
                writeLogLine("postRestartWriteParameter:" + postRestartWriteParameter?.ToString());
                writeLogLine("postRestartWriteValue:" + postRestartWriteValue);
            }
            writeLogLine("restartConditions:" + restartConditions.ToString());

            if (nonVersionCheckedWriteParameters != null)
            {
                foreach (IBaseParameter param in nonVersionCheckedWriteParameters)
                {
                    writeLogLine("nonVersionCheckedWriteParameter:" + param);
                }
            }
            writeLogLine("postNonVersionCheckWriteParametersDelay:" + postNonVersionCheckWriteParametersDelay.ToString());

            if (preUpdateCheckParameter != null)
            {
                writeLogLine("preUpdateCheckParameter:" + preUpdateCheckParameter?.ToString());
                writeLogLine("preUpdateMinValue:" + preUpdateMinValue.ToString());
                writeLogLine("preUpdateMaxValue:" + preUpdateMaxValue.ToString());
                writeLogLine("preUpdateCheckErrorMessage:" + preUpdateCheckErrorMessage);
            }

            if (restartCheckParameter != null)
            {
                writeLogLine("restartCheckParameter:" + restartCheckParameter?.ToString());
                writeLogLine("restartCheckFinishValue:" + restartCheckFinishValue);
            }
            
            if (!String.IsNullOrEmpty(fileName2))
            {
                writeLogLine("fileName2:" + fileName2);
                writeLogLine("firmwareUpdate2Message:" + firmwareUpdate2Message);
                writeLogLine("postFirmwareUpdate2Message:" + postFirmwareUpdate2Message);
            }

            writeLogLine("connectedBootloaderWaitTime:" + connectedBootloaderWaitTime.ToString());
            writeLogLine("-----------Settings End-------------");
        }

        /// <summary>
        /// Writes elapsedMs:threadId:text to the log file and threadId:text to Trace; for example,
        /// 1500 ms after start on thread 7, x becomes 1500:7:x. A null entry is logged as {null}:.
        /// After Dispose the file writer is null, so lines reach Trace only.
        /// </summary>
        private void writeLogLine(string a_strLogEntry)
        {
            if (a_strLogEntry == null)
            {
                a_strLogEntry = "{null}:";
            }
            a_strLogEntry = Thread.CurrentThread.ManagedThreadId.ToString() + ":" + a_strLogEntry;
            m_logWriter?.WriteLine(((int)((DateTime.Now - m_startTime).TotalMilliseconds)).ToString() + ":" + a_strLogEntry);
            System.Diagnostics.Trace.WriteLine(a_strLogEntry);
        }

        /// <summary>
        /// Builds the name from module name, current version number and a timestamp; for module M
        /// at version 3 it is M_v3_firmwareUpdate_ followed by the timestamp and .log.
        /// </summary>
        private string getLogFileName()
        {
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_firmwareUpdate_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".log";
        }

        /// <summary>
        /// Stops the poll timer at once, then queues the GUI error through the invoker. The lambda
        /// reads m_currentAction when it runs. It appends the additional warning text when the step
        /// at that moment is FirmwareUpdate or any later one.
        /// </summary>
        private void processError(string a_strError)
        {
            writeLogLine("Timer stopped in processError.");
            writeLogLine("processError: " + a_strError);
            m_timer.Stop();

            MethodInvoker method = () =>
            {
                writeLogLine("Invoking processError for the GUI");

                if (m_currentAction >= CurrentAction.FirmwareUpdate)
                {
                    a_strError = a_strError + Environment.NewLine + m_rm.getString("strAdditionalWarningText");
                }
                m_firmwareUpdateGUI.processError(a_strError);
            };
            this.m_invoker.beginInvoke(method);
        }
        #endregion


        /// <summary>
        /// Advances to the next CurrentAction and runs it. Skipping steps call back into this
        /// method directly, so several skipped steps nest on the stack. Waiting steps return and
        /// continue later from a callback, timer or device event. Nothing new starts after Dispose,
        /// and a call after MakeFinish reaches a value with no case and throws.
        /// </summary>
        private void processNextStep()
        {
            if (m_bDisposed)
            {
                return; // do not enter new actions when already disposed
            }
            // Increment before dispatch: the callback that finishes step N moves the run to N+1
            // here.
            m_currentAction = (CurrentAction)((int)(m_currentAction + 1));
            writeLogLine("");
            writeLogLine("-----------Update-CurrentAction:" + m_currentAction + "-----------------------");

            switch (m_currentAction)
            {

                case CurrentAction.CheckPreUpdate:
                    startPreUpdateCheck();
                    break;

                case CurrentAction.ReadingBackup:
                    startReadAllParametersForBackup();
                    break;
                case CurrentAction.ReadUDPBroadcastParameters:
                    startReadingUDPBroadcastParameters();
                    break;

                case CurrentAction.PreUpdateWriteParameter:
                    startPreUpdateWriteParameter();
                    break;

                case CurrentAction.PostPreUpdateWriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(false);
                    break;

                // The same check runs a second time, now after the pre-update write and its delay.
                case CurrentAction.CheckPreUpdate2nd:
                    startPreUpdateCheck();
                    break;

                case CurrentAction.PreBootloaderRestart:
                    startPreBootloaderRestart();
                    break;

                case CurrentAction.FirmwareUpdate:
                    startFirmwareUpdate();
                    break;

                case CurrentAction.PostUpdateDelay:
                    startPostUpdateDelay(false);
                    break;

                case CurrentAction.PostUpdateRestoreViaUDPBroadcast:
                    startPostUpdateRestoreViaUDPBroadcast(false);
                    break;

                case CurrentAction.PostRestartWriteParameter:
                    startPostRestartWriteParameter(false);
                    break;

                case CurrentAction.PostUpdateRestartFinishCheck:
                    startRestartFinishCheck(false);
                    break;

                case CurrentAction.PreUpdate2WriteParameter:
                    startPreUpdate2WriteParameter();
                    break;

                case CurrentAction.PostPreUpdate2WriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(true);
                    break;

                case CurrentAction.FirmwareUpdate2Message:
                    showFirmwareUpdate2Message();
                    break;

                case CurrentAction.PreBootloaderRestart2:
                    startPreBootloaderRestart2();
                    break;

                case CurrentAction.FirmwareUpdate2:
                    startFirmwareUpdate2();
                    break;

                case CurrentAction.PostFirmwareUpdate2Message:
                    showPostFirmwareUpdate2Message();
                    break;

                case CurrentAction.ConvertVersion:
                    startConvertVersion();
                    break;

                case CurrentAction.PostUpdate2Delay:
                    startPostUpdateDelay(true);
                    break;

                case CurrentAction.PostUpdate2RestoreViaUDPBroadcast:
                    startPostUpdateRestoreViaUDPBroadcast(true);
                    break;

                case CurrentAction.PostRestart2WriteParameter:
                    startPostRestartWriteParameter(false);
                    break;

                case CurrentAction.PostUpdate2RestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;

                case CurrentAction.Reset:
                    startWriteResetParameter();
                    break;

                case CurrentAction.ResetDelay:
                    startResetDelay();
                    break;

                case CurrentAction.PostResetRestart:
                    startPostResetRestart();
                    break;

                case CurrentAction.PostResetRestartDelay:
                    startPostResetRestartDelay();
                    break;

                case CurrentAction.PostResetRestartWriteParameter:
                    startPostRestartWriteParameter(true);
                    break;

                case CurrentAction.PostResetRestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;

                case CurrentAction.NonVersionCheckedWriteParameters:
                    startNonVersionCheckedWriteParameters();
                    break;

                case CurrentAction.PostNonVersionCheckWriteParametersDelay:
                    startPostNonVersionCheckWriteParametersDelay();
                    break;

                case CurrentAction.RestoreBackup:
                    startWriteAllParametersForRestore();
                    break;

                case CurrentAction.PostBackupRestart:
                    startPostBackupRestart();
                    break;

                case CurrentAction.MakeFinish:
                    makeFinish();
                    break;
                // Start cannot be reached because the counter always moves past it first; a value
                // past MakeFinish also ends up here.
                case CurrentAction.Start:
                default:
                    throw new InvalidOperationException("Unexpected update action: " + m_currentAction);
            }
        }

        #region private methods CurrentAction
        /// <summary>
        /// Reads the check parameter asynchronously and leaves the decision to
        /// preUpdateCheckParameterCallback. Without a check parameter the step is skipped.
        /// </summary>
        private void startPreUpdateCheck()
        {
            if (preUpdateCheckParameter != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartPreUpdateCheck"));

                m_applicationRemoteControl.beginReadTreeNodes(getParameterTreeNodes(new IBaseParameter[] { preUpdateCheckParameter }, false), false, false, true, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(preUpdateCheckParameterCallback));
            }
            else
            {
                writeLogLine("Skipping CheckPreUpdate");
                processNextStep();
            }
        }

        /// <summary>
        /// Continues only when the read succeeded and the value lies inside the inclusive range.
        /// With min 10 and max 20, a value of 20 passes, while 20.5 raises an error with the
        /// configured message appended. Any other read result, including a user abort, cancels with
        /// updateCanceled(false).
        /// </summary>
        private void preUpdateCheckParameterCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.OK)
            {
                // On a version-converted callback the step neither advances nor cancels; the same
                // rule appears in the other callbacks.
                if (a_bVersionConverted)
                {
                    writeLogLine("preUpdateCheckParameterCallback: Version conversion done.");
                    return;
                }
                if ((preUpdateCheckParameter.doubleValue > preUpdateMaxValue) ||
                    (preUpdateCheckParameter.doubleValue < preUpdateMinValue))
                {
                    writeLogLine("preUpdateCheckFailed. Value:" + preUpdateCheckParameter.doubleValue);
                    processError(m_rm.getString("strPreUpdateCheckFailed")+Environment.NewLine+Environment.NewLine+ preUpdateCheckErrorMessage);
                    return;
                }
                else
                {
                    writeLogLine("preUpdateCheckParameterCallback: Value (" + preUpdateCheckParameter.doubleValue + ") ok");
                    processNextStep();
                    return;
                }
            }
            writeLogLine("preUpdateCheckFailed (a_result==" + a_result + ")");
            m_firmwareUpdateGUI.updateCanceled(false);
        }

        /// <summary>
        /// Reads every parameter under the root node when a backup is requested; the callback saves
        /// them to a file.
        /// </summary>
        private void startReadAllParametersForBackup()
        {
            if (needsDataBackup)
            {
                writeLogLine("start reading all parameters for backup...");
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartReadAllParametersForBackup"));

                m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { m_database.currentTreeTable.rootNode }, true, false, true, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(readAllParametersForBackupCallback));
            }
            else
            {
                writeLogLine("Skipping ReadingBackup");
                processNextStep();
            }
        }

        /// <summary>
        /// Backup file name: the application's current file name with a timestamp before the
        /// extension, so device.tro becomes device_ followed by the timestamp and .tro. With no
        /// current file, a name from module and version ending in .tro is built.
        /// </summary>
        private string getTroFileName()
        {
            string strTroFileNameInner = System.IO.Path.GetFileName(m_applicationRemoteControl.fileName);
            if (String.IsNullOrEmpty(strTroFileNameInner))
            {
                strTroFileNameInner = m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr.ToString() + "_firmwareUpdate_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".tro";
            }
            else
            {
                strTroFileNameInner = System.IO.Path.GetFileNameWithoutExtension(strTroFileNameInner) + "_" + DateTime.Now.ToString("yyyyMMddhhmmss") + System.IO.Path.GetExtension(strTroFileNameInner);
            }
            return strTroFileNameInner;
        }

        /// <summary>
        /// A user reset or abort cancels with updateCanceled(true); other failures cancel with
        /// false. On success the read values are saved to a file under the user folder before the
        /// next step.
        /// </summary>
        private void readAllParametersForBackupCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("readAllParametersForBackup: Abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("readAllParametersForBackup: Version conversion done.");
                    return;
                }
                string fullName = System.IO.Path.Combine(m_firmwareUpdateGUI.getUserFolderDirectory(), this.getTroFileName());
                writeLogLine("write backup file:" + fullName);
                // The previous file name is put back after saveFileAs, so that after the backup
                // the application still carries the name it had before.
                string strOldFileName = m_applicationRemoteControl.fileName;
                m_applicationRemoteControl.saveFileAs(fullName, m_database.currentTreeTable.rootNode);
                m_applicationRemoteControl.fileName = strOldFileName;
                processNextStep();
                return;
            }
            writeLogLine("readAllParametersForBackup: a_result==" + a_result);
            m_firmwareUpdateGUI.updateCanceled(false);
        }

        /// <summary>
        /// Reads the UDP broadcast parameters so their values stay in the parameter objects for the
        /// write after the flash. Skipped when none are configured or the connection is not UDP.
        /// </summary>
        private void startReadingUDPBroadcastParameters()
        {
            if (restoreUDPBroadcastParameter != null)
            {
                if (!isUDPConnection)
                {
                    writeLogLine("Skipping readingUDPBroadcastParameters because connection is not UDP.");
                    processNextStep();
                    return;
                }
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartReadingUDPBroadcastParameters"));
                m_applicationRemoteControl.beginReadTreeNodes(getParameterTreeNodes(restoreUDPBroadcastParameter, false), false, false, false, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(readingUDPBroadcastParametersCallback));
            }
            else
            {
                processNextStep();
            }
        }

        /// <summary>
        /// On success each value is only logged; the values remain in restoreUDPBroadcastParameter
        /// for startPostUpdateRestoreViaUDPBroadcast.
        /// </summary>
        private void readingUDPBroadcastParametersCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("ReadingUDPBroadcastParameters: Abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }
            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("ReadingUDPBroadcastParameters: Version conversion done.");
                    return;
                }
                writeLogLine("ReadingUDPBroadcastParameters successful. Values:");
                foreach (IBaseParameter param in restoreUDPBroadcastParameter)
                {
                    writeLogLine(param.name + "(ID=0x" + param.id.ToString("x8") + ") = " + param.getProcessed());
                }
                processNextStep();
                return;
            }
            writeLogLine("ReadingUDPBroadcastParameters: a_result==" + a_result);
            m_firmwareUpdateGUI.updateCanceled(false);
        }

        /// <summary>
        /// Writes one parameter directly through the communication adapter. writeParameterToDevice
        /// calls processNextStep or processError when the write reports back.
        /// </summary>
        private void startPreUpdateWriteParameter()
        {
            if (preUpdateWriteParameter != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartNonVersionCheckedWriteParameters"));
                writeParameterToDevice(preUpdateWriteParameter.communicationItem, preUpdateWriteValue);
            }
            else
            {
                processNextStep();
            }
        }

        /// <summary>
        /// Serves both pre-update delays; a_bSecond selects postPreUpdate2WriteParameterDelay. A
        /// one-shot DispatcherTimer stops itself and calls processNextStep once. A zero or negative
        /// delay continues immediately. Progress -1 resets the progress bar first.
        /// </summary>
        private void startPostPreUpdateWriteParameterDelay(bool a_bSecond)
        {
            m_firmwareUpdateGUI.setProgressUpdate(-1);
            TimeSpan tmp = postPreUpdateWriteParameterDelay;
            if (a_bSecond)
            {
                tmp = postPreUpdate2WriteParameterDelay;
            }
            if (tmp.TotalSeconds > 0)
            {
                writeLogLine("PostPreUpdate(2)WriteParameterDelay: Waiting for " + tmp.TotalSeconds.ToString() + " s");
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = tmp;
                timer.Tick +=
                    delegate
                    {
                        timer.Stop();
                        processNextStep();
                    };
                timer.Start();
            }
            else
            {
                writeLogLine("Skipping PostPreUpdate(2)WriteParameterDelay");
                processNextStep();
            }
        }

        /// <summary>
        /// Restart before the first flash, only when restartParameter is set and restartConditions
        /// contains PRE_BOOTLOADER.
        /// </summary>
        private void startPreBootloaderRestart()
        {
            if ((restartParameter != null) &&
                (restartConditions.HasFlag(RestartConditions.PRE_BOOTLOADER)))
            {
                startRestartDevice();
            }
            else
            {
                processNextStep();
            }
        }

        /// <summary>
        /// Clears the per-flash flags so the second flash starts from the same state as the first.
        /// The restart time becomes the base for the bootloader connect timeout.
        /// </summary>
        private void resetFirmwareUpdateState()
        {
            m_bUpdateStarted = false;
            m_bIsBootloaderConnected = false;
            m_bRestartCommand = false;
            m_firmwareRestartTime = DateTime.Now;
        }

        /// <summary>
        /// Switches the flash manager to the real connection, requests a device reboot and starts
        /// the one-second poll. The remaining work happens in m_timer_Tick and the device-manager
        /// events. Exceptions from these calls go to processError.
        /// </summary>
        private void startFirmwareUpdate()
        {
            try
            {
                resetFirmwareUpdateState();
                // change COM port to our com port
                writeLogLine("Changing FLoad2 communication to " + connection);
                m_manager.currentDeviceManager.changeCommunication(connection);
                // Marks the reboot as requested and unanswered. A Timeout error while this is set
                // leads to the restart message instead of a plain error.
                m_bRestartCommand = true;
                writeLogLine("FLoad2 startDeviceRebooting()");
                m_manager.currentDeviceManager.startDeviceRebooting();

                writeLogLine("Starting 1s timer.");
                m_timer.Interval = TimeSpan.FromSeconds(1);
                m_timer.Tick += new EventHandler(m_timer_Tick);
                m_timer.Start();
                m_firmwareUpdateGUI.setProgressUpdate(0);
            }
            catch (Exception ex)
            {
                processError(ex.Message);
            }
        }

        /// <summary>
        /// Poll loop for a flash. Until flashing starts, it enforces the connect timeout; once a
        /// bootloader is connected, it waits connectedBootloaderWaitTime and then calls
        /// startFirmwareUpdateInternal. Every tick then reads the device manager's status. An error
        /// stops the timer; otherwise the status name and progress go to the GUI.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            if (!m_bUpdateStarted)
            {
                writeLogLine("Timer tick: waiting before update. m_bIsBootloaderConnected=" + m_bIsBootloaderConnected);
                if (!m_bIsBootloaderConnected)
                {
                    // Timeout example: with connectedBootloaderWaitTime of 5 s and no bootloader,
                    // the error is raised on the first tick more than 15 s after the reboot
                    // request.
                    if (DateTime.Now - m_firmwareRestartTime > (BOOTLOADER_CONNECT_TIMEOUT + connectedBootloaderWaitTime))
                    {
                        processError(m_rm.getString("strGeneralBootloaderConnectionTimeout"));
                        return;
                    }
                    else
                    {
                        // keep polling the FLoad2 status below while waiting
                    }
                }
                else
                {
                    // With a bootloader connected at time t and a 5 s wait, flashing starts on the
                    // first tick after t plus 5 s. Later ticks skip this block because
                    // m_bUpdateStarted is then true.
                    if (DateTime.Now - m_bootloaderConnectionTime > connectedBootloaderWaitTime)
                    {
                        startFirmwareUpdateInternal();
                    }
                }
            }
            if (m_manager.currentDeviceManager == null)
            {
                writeLogLine("Timer tick: m_manager.currentDeviceManager == null");
                return;
            }
            CDeviceFunctionStatusInfo status = m_manager.currentDeviceManager.getDeviceFunctionStatus();
            if (status == null)
            {
                writeLogLine("Timer tick: m_manager.currentDeviceManager.getDeviceFunctionStatus() == null");
                return;
            }
            // errors occured
            if (status.errorEnum != EDeviceFunctionErrorEnum.None)
            {
                writeLogLine("Timer tick: Error detected. Stopping timer. Error=" + status.errorEnum);
                m_timer.Stop();
                // A Timeout while the reboot request is still unanswered shows the restart
                // message; a refusal ends the run with the user-abort text.
                if ((m_bRestartCommand) && (status.errorEnum == EDeviceFunctionErrorEnum.Timeout))
                {
                    writeLogLine("Timer tick: showRestartMessage() called because of (m_bRestartCommand) && (status.errorEnum == FLoad2BaseLib.EDeviceFunctionErrorEnum.Timeout).");
                    // device has no bootloader (or the flash.bin is already loaded)
                    if (m_firmwareUpdateGUI.showRestartMessage())
                    {
                        // Backdating the restart time by one minute makes the elapsed time exceed
                        // the connect timeout at once, as long as connectedBootloaderWaitTime is
                        // under 50 s. So when polling resumes, the next tick errors unless a
                        // bootloader has connected. Only deviceChangedEvent restarts the stopped
                        // timer.
                        m_firmwareRestartTime = DateTime.Now - new TimeSpan(0, 1, 0);
                    }
                    else
                    {
                        processError(m_rm.getString("strUserAbort"));
                    }
                }
                else
                {
                    processError(status.errorText);
                }
            }
            else
            {
                // An empty status name is replaced by a generic preparing text.
                if (status.name == "")
                {
                    writeLogLine("Timer tick: updateSubFunctionText=" + m_rm.getString("strPreparingUpdate"));
                    m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strPreparingUpdate"));
                }
                else
                {
                    writeLogLine("Timer tick: updateSubFunctionText=" + status.name);
                    m_firmwareUpdateGUI.updateSubFunctionText(status.name);
                }
                writeLogLine("Timer tick: progressUpdate=" + status.progress);
                m_firmwareUpdateGUI.setProgressUpdate(status.progress);
            }
        }

        /// <summary>
        /// Sets m_bUpdateStarted first, so later ticks stop waiting for the bootloader and a
        /// non-bootloader device appearing counts as lost. A failure is handled through the
        /// invoker: stop the timer, show the exception dialog, then processError with the full
        /// exception text.
        /// </summary>
        private void startFirmwareUpdateInternal()
        {
            writeLogLine("startFirmwareUpdate() called.");
            m_bUpdateStarted = true;
            // call flash.bin
            try
            {
                m_manager.currentDeviceManager.startFirmwareUpdate();
            }
            catch (Exception ex)
            {
                MethodInvoker method = () =>
                {
                    writeLogLine("Timer stopped.");
                    m_timer.Stop();
                    CHandledExceptionDlg.show(ex);
                    processError(m_rm.getString("strCommunicationError") + Environment.NewLine + Environment.NewLine+ ex.ToString());
                };
                m_invoker.beginInvoke(method);
                return;
            }
        }

        /// <summary>
        /// Tracks the device changes reported by the flash manager. A bootloader connecting records
        /// its time for the wait in m_timer_Tick. A non-bootloader device after flashing began is
        /// an error. Otherwise the pending reboot flag is cleared and the poll timer is started
        /// again; this is how polling resumes after the restart message stopped it.
        /// </summary>
        private void currentDeviceManager_deviceChangedEvent(object sender, EventArgs e)
        {
            writeLogLine("deviceChangedEvent");
            if (m_manager.currentDeviceManager == null)
            {
                processError(m_rm.getString("strCommunicationError"));
                return;
            }
            m_bIsBootloaderConnected = m_manager.currentDeviceManager.isBootloaderConnected;
            writeLogLine("deviceChangedEvent, m_bIsBootloaderConnected=" + m_bIsBootloaderConnected);

            if (m_bIsBootloaderConnected)
            {
                m_bootloaderConnectionTime = DateTime.Now;
            }

            // a device is now connected, but it is not the bootloader
            if ((!m_manager.currentDeviceManager.isBootloaderConnected) &&
                (m_bUpdateStarted))
            {
                processError(m_rm.getString("strConnectedDeviceLost"));
            }
            else
            {
                m_bRestartCommand = false;
                writeLogLine("deviceChangedEvent, restarting timer if required.");
                m_timer.Start();
            }
        }

        /// <summary>
        /// Communication errors from the flash manager are handled through the invoker: stop
        /// polling, show any attached exception, then report a communication error.
        /// </summary>
        private void currentDeviceManager_communicationErrorEvent(object sender, CCommunicationErrorEventArgs e)
        {
            writeLogLine("currentDeviceManager_communicationErrorEvent. Invoking abort...");
            MethodInvoker method = () =>
            {
                writeLogLine("Timer stopped.");
                m_timer.Stop();
                if (e.exception != null)
                {
                    CHandledExceptionDlg.show(e.exception);
                }
                processError(m_rm.getString("strCommunicationError"));
            };
            m_invoker.beginInvoke(method);
        }

        /// <summary>
        /// Runs through the invoker. An error status ends the run. Otherwise the handlers are
        /// detached, the application is started, and the thread sleeps one second. The manager is
        /// then disposed and set to null before the next step, which keeps Dispose from disposing
        /// it again and lets PostUpdateDelay create a new one for the second file.
        /// </summary>
        private void currentDeviceManager_firmwareUpdateFinishedEvent(object sender, EventArgs e)
        {
            MethodInvoker method = () =>
            {
                writeLogLine("Timer stopped because firmware update is finished.");
                m_timer.Stop();
                // The manager may already be gone when this queued call runs, for example after
                // Dispose.
                if (m_manager == null)
                {
                    return;
                }

                CDeviceFunctionStatusInfo status = m_manager.currentDeviceManager.getDeviceFunctionStatus();
                if (status.errorEnum != EDeviceFunctionErrorEnum.None)
                {
                    processError(status.errorText);
                }
                else
                {
                    writeLogLine("firmwareUpdateFinishedEvent ok. Starting Application...");
                    m_manager.currentDeviceManager.communicationErrorEvent -= currentDeviceManager_communicationErrorEvent;
                    m_manager.currentDeviceManager.deviceChangedEvent -= currentDeviceManager_deviceChangedEvent;
                    m_manager.currentDeviceManager.firmwareUpdateFinishedEvent -= currentDeviceManager_firmwareUpdateFinishedEvent;
                    m_manager.currentDeviceManager.startApplication();
                    writeLogLine("firmwareUpdateFinishedEvent ok. Starting Application completed. Waiting...");
                    Thread.Sleep(1000);
                    writeLogLine("firmwareUpdateFinishedEvent ok. Disposing manager...");
                    m_manager.Dispose();
                    m_manager = null;
                    writeLogLine("firmwareUpdateFinishedEvent completed.");
                    processNextStep();
                }
            };
            m_invoker.beginInvoke(method);
        }
        
        /// <summary>
        /// Same pattern as the first pre-update write, using the second parameter and value.
        /// </summary>
        private void startPreUpdate2WriteParameter()
        {
            if (preUpdate2WriteParameter != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartNonVersionCheckedWriteParameters"));
                writeParameterToDevice(preUpdate2WriteParameter.communicationItem, preUpdate2WriteValue);
            }
            else
            {
                writeLogLine("Skipping PreUpdate2WriteParameter");
                processNextStep();
            }
        }

        /// <summary>
        /// Shows the configured text and then continues; an empty text skips the message.
        /// </summary>
        private void showFirmwareUpdate2Message()
        {
            if (!String.IsNullOrEmpty(this.firmwareUpdate2Message))
            {
                writeLogLine("Showing Information:" + firmwareUpdate2Message);
                m_firmwareUpdateGUI.showInformation(this.firmwareUpdate2Message);
            }
            else
            {
                writeLogLine("Skipping showFirmwareUpdate2Message");
            }
            processNextStep();
        }

        /// <summary>
        /// Restart before the second flash, only when restartParameter2 is set and
        /// restartConditions contains PRE_BOOTLOADER2; startRestartDevice then writes
        /// restartParameter2.
        /// </summary>
        private void startPreBootloaderRestart2()
        {
            if ((restartParameter2 != null) &&
                (restartConditions.HasFlag(RestartConditions.PRE_BOOTLOADER2)))
            {
                startRestartDevice();
            }
            else
            {
                writeLogLine("Skipping PreBootloaderRestart2");
                processNextStep();
            }
        }

        /// <summary>
        /// Runs the same flash routine as the first update, on the manager that PostUpdateDelay
        /// created for fileName2.
        /// </summary>
        private void startFirmwareUpdate2()
        {
            if (String.IsNullOrEmpty(fileName2))
            {
                writeLogLine("Skipping FirmwareUpdate2");
                processNextStep();
            }
            else
            {
                writeLogLine("Starting FirmwareUpdate2");
                startFirmwareUpdate();
            }
        }

        private void showPostFirmwareUpdate2Message()
        {
            if (!String.IsNullOrEmpty(this.postFirmwareUpdate2Message))
            {
                writeLogLine("Showing Information:" + postFirmwareUpdate2Message);
                m_firmwareUpdateGUI.showInformation(this.postFirmwareUpdate2Message);
            }
            else
            {
                writeLogLine("Skipping PostFirmwareUpdate2Message");
            }
            processNextStep();
        }

        /// <summary>
        /// Converts the application data to updatedVERVersion when it is set and differs from the
        /// current version. During the call the message box provider is swapped for an OK provider
        /// and put back afterwards. A failed conversion ends the run with an error.
        /// </summary>
        private void startConvertVersion()
        {
            if ((this.updatedVERVersion != -1 ) &&
                (this.updatedVERVersion != m_database.versionTable.currentVersionNr))
            {
                writeLogLine("Converting version from " + m_database.versionTable.currentVersionNr.ToString() + " to " + this.updatedVERVersion);
                IMessageBoxProvider defaultProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
                COKMessageBoxProvider okMessageProvider = new COKMessageBoxProvider();
                m_database.setAdditionalValue("MessageBoxProvider", okMessageProvider);
                bool bDataLossWarning, bValuesChanged, bHasVariableSettings;
                bool bVersionConverted = m_applicationRemoteControl.convertVersion(this.updatedVERVersion, out bDataLossWarning, out bValuesChanged, out bHasVariableSettings);
                m_database.setAdditionalValue("MessageBoxProvider", defaultProvider);
                if (!bVersionConverted)
                {
                    processError("Version conversion failed!");
                    return;
                }
            }
            writeLogLine("Skipping ConvertVersion");
            processNextStep();
        }

        /// <summary>
        /// Wait after a flash. The first call also loads fileName2 into a new flash manager when it
        /// is set. The second call is skipped when there was no second file. The one-shot timer
        /// calls processNextStep after postUpdateDelay.
        /// </summary>
        private void startPostUpdateDelay(bool a_bSecond)
        {
            if (!a_bSecond)
            {
                if (!String.IsNullOrEmpty(fileName2))
                {
                    // now load the firmware file 2!
                    prepareNewFLoad2ControlManager(fileName2);
                }
            }
            else if (String.IsNullOrEmpty(fileName2))
            {
                writeLogLine("Skipping 2nd firmware update.");
                processNextStep();
                return;
            }
            // reset the progress bar for the firmware update (should be no longer visible)
            writeLogLine("Resetting GUI progress and text.");
            m_firmwareUpdateGUI.setProgressUpdate(-1);
            m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartPostUpdateDelay"));
            writeLogLine("Waiting for " + postUpdateDelay.TotalSeconds + " s");
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = postUpdateDelay;
            timer.Tick +=
                delegate
                {
                    timer.Stop();
                    processNextStep();
                };
            timer.Start();
        }

        /// <summary>
        /// Writes the UDP broadcast parameters back after a flash. Skipped when none are
        /// configured, on the second pass without a second file, or when the connection is not UDP.
        /// The client connection is pointed at the broadcast address and addressed by the serial
        /// number of the last answering device. The group write gets five seconds before the group
        /// is cleared.
        /// </summary>
        private void startPostUpdateRestoreViaUDPBroadcast(bool a_bSecondUpdate)
        {
            if (restoreUDPBroadcastParameter == null)
            {
                writeLogLine("Skipping PostUpdate(2)RestoreViaUDPBroadcast");
                processNextStep();
                return;
            }

            if (a_bSecondUpdate && String.IsNullOrEmpty(fileName2))
            {
                writeLogLine("Skipping PostUpdate(2)RestoreViaUDPBroadcast because there was no 2nd update.");
                processNextStep();
                return;
            }

            if (!isUDPConnection)
            {
                writeLogLine("Skipping PostUpdate(2)RestoreViaUDPBroadcast because connection is not UDP.");
                processNextStep();
                return;
            }

            using (IEasyCommunicationAdapter easyCommunication = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
            {
                string strOldConnection = easyCommunication.getClientConnection().connection;
                string strOldSerialNumber = easyCommunication.getClientConnection().getCommunicationParameter("serialnumber");
                bool bConnected = false;
                try
                {
                    writeLogLine("Changing connection to UDP:255.255.255.255");
                    easyCommunication.getClientConnection().connection = "UDP:255.255.255.255";
                    string strNewSerialNumber = easyCommunication.getClientConnection().getCommunicationParameter("lastanswerserialnumber");
                    writeLogLine("Changing serial nummer adressing to " + strNewSerialNumber);
                    // The detection setting and serial number set here are reset to false and the
                    // old serial number in the finally block.
                    easyCommunication.getClientConnection().setCommunicationParameters(new SortedList<string, string>() { { "DisableAutoCommunicationParameterDetection", "true" },{ "serialnumber", strNewSerialNumber} });
                    writeLogLine("Connecting to UDP device.");
                    easyCommunication.getClientConnection().connectToDevice();
                    bConnected = true;
                    Guid uuid = Guid.NewGuid();
                    writeLogLine("Writing UDP parameters:");
                    foreach (IBaseParameter param in restoreUDPBroadcastParameter)
                    {
                        writeLogLine(param.name + "(ID=" + param.id.ToString() + ") = " + param.getProcessed());
                    }
                    // Each value sent is the one read in ReadUDPBroadcastParameters, addressed by
                    // the parameter's communication item.
                    var lstReadWriteParameters = restoreUDPBroadcastParameter.Select(p => new IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter() { id = p.communicationItem, data = p.Value }).ToList();
                    easyCommunication.getClientConnection().writeGroupAsync(uuid.ToString(), lstReadWriteParameters);
                    writeLogLine("Waiting for 5000ms for the UDPs to reach the device.");
                    // Blocks the current thread for five seconds. The write call is not awaited,
                    // and the group stays registered for this wait before it is cleared.
                    Thread.Sleep(5000);
                    easyCommunication.getClientConnection().clearGroup(uuid.ToString());
                }
                finally
                {
                    if (bConnected)
                    {
                        writeLogLine("Disconnect from device.");
                        easyCommunication.getClientConnection().disconnectFromDevice();
                    }
                    writeLogLine("Restoring to old connection: " + strOldConnection);
                    easyCommunication.getClientConnection().connection = strOldConnection;
                    writeLogLine("Restoring to serial number addressing: " + strOldSerialNumber);
                    easyCommunication.getClientConnection().setCommunicationParameters(new SortedList<string, string>() { { "DisableAutoCommunicationParameterDetection", "false" }, { "serialnumber", strOldSerialNumber } });
                }
            }
            processNextStep();
        }

        /// <summary>
        /// Writes postRestartWriteParameter. Without the reset flag it runs after each flash. With
        /// the flag, after PostResetRestartDelay, it also needs restartParameter and POST_RESET,
        /// the same condition startPostResetRestart uses for its restart.
        /// </summary>
        private void startPostRestartWriteParameter(bool a_bPostRestartReset)
        {
            if ((postRestartWriteParameter != null) &&
                ((!a_bPostRestartReset) ||
                ((a_bPostRestartReset) && (restartParameter != null) && (restartConditions.HasFlag(RestartConditions.POST_RESET)))))
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartNonVersionCheckedWriteParameters"));
                writeParameterToDevice(postRestartWriteParameter.communicationItem, postRestartWriteValue);
            }
            else
            {
                writeLogLine("Skipping PostRestartWriteParameter");
                processNextStep();
            }
        }

        /// <summary>
        /// Puts the current reset value into the parameter object and writes that node through the
        /// application; the callback advances. It works on the entry at m_nResetParameterIndex, so
        /// each loop pass handles the next entry.
        /// </summary>
        private void startWriteResetParameter()
        {
            if (resetParameter != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartWriteResetParameter"));
                resetParameter[m_nResetParameterIndex].Value = resetValue[m_nResetParameterIndex];
                m_applicationRemoteControl.beginWriteTreeNodes(getParameterTreeNodes(new IBaseParameter[] { resetParameter[m_nResetParameterIndex] }, true), false, false, false, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(writeResetParameterCallback), true, false, true);
            }
            else
            {
                writeLogLine("Skipping Reset");
                processNextStep();
            }
        }

        /// <summary>
        /// Any non-OK result, including a user abort, cancels with updateCanceled(false).
        /// </summary>
        private void writeResetParameterCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("writeResetParameterCallback: Version conversion done.");
                    return;
                }
                writeLogLine("writeResetParameterCallback: success.");
                processNextStep();
            }
            else
            {
                writeLogLine("writeResetParameter: a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        /// <summary>
        /// Waits resetDuration for the current entry, then moves the index on. While entries
        /// remain, m_currentAction is set to PostUpdate2RestoreViaUDPBroadcast. The increment in
        /// processNextStep then reruns PostRestart2WriteParameter and PostUpdate2RestartFinishCheck
        /// before Reset handles the next entry.
        /// </summary>
        private void startResetDelay()
        {
            if (resetParameter != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartResetDelay"));
                writeLogLine("Waiting for " + resetDuration[m_nResetParameterIndex] + " s");
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = resetDuration[m_nResetParameterIndex];
                timer.Tick +=
                    delegate
                    {
                        timer.Stop();
                        m_nResetParameterIndex++;
                        if (m_nResetParameterIndex < resetParameter.Length)
                        {
                            // Example with two reset parameters: index 0 runs Reset and
                            // ResetDelay, then the index becomes 1 and the loop goes back. After
                            // the second ResetDelay the index is 2, equal to the length, so the
                            // run continues with PostResetRestart.
                            m_currentAction = CurrentAction.PostUpdate2RestoreViaUDPBroadcast;
                        }
                        processNextStep();
                    };
                timer.Start();
            }
            else
            {
                writeLogLine("Skipping ResetDelay");
                processNextStep();
            }
        }

        /// <summary>
        /// Restart after the reset writes, only when restartParameter is set and restartConditions
        /// contains POST_RESET.
        /// </summary>
        private void startPostResetRestart()
        {
            if ((restartParameter != null) &&
                (restartConditions.HasFlag(RestartConditions.POST_RESET)))
            {
                startRestartDevice();
            }
            else
            {
                writeLogLine("Skipping PostResetRestart");
                processNextStep();
            }
        }

        /// <summary>
        /// Always waits restartDuration, whether or not PostResetRestart wrote anything.
        /// </summary>
        private void startPostResetRestartDelay()
        {
            m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartPostResetRestartDelay"));
            writeLogLine("Waiting for " + restartDuration.TotalSeconds + " s");
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = restartDuration;
            timer.Tick +=
                delegate
                {
                    timer.Stop();
                    processNextStep();
                };
            timer.Start();
        }

        /// <summary>
        /// Collects one writable node per parameter, throwing when a parameter has none, and writes
        /// them one at a time in the given order.
        /// </summary>
        private void startNonVersionCheckedWriteParameters()
        {
            m_NonVersionWriteTreeNodes = new List<IBaseTreeNode>();
            if (this.nonVersionCheckedWriteParameters != null)
            {
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartNonVersionCheckedWriteParameters"));
                m_NonVersionWriteTreeNodes.AddRange(getParameterTreeNodes(nonVersionCheckedWriteParameters, true));
                m_nNonVersionWriteTreeNodeIndex = 0;
                writeNextNonVersionCheckedParameter();
            }
            else
            {
                writeLogLine("Skipping NonVersionCheckedWriteParameters");
                processNextStep();
            }
        }

        /// <summary>
        /// After the increment the index is one-based: with three nodes, indexes 1 to 3 write nodes
        /// 0 to 2, and index 4 ends the step. An empty list ends the step on the first call.
        /// </summary>
        private void writeNextNonVersionCheckedParameter()
        {
            m_nNonVersionWriteTreeNodeIndex++;
            if (m_nNonVersionWriteTreeNodeIndex <= m_NonVersionWriteTreeNodes.Count)
            {
                writeLogLine("Writing:" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex-1].treeItemParameter + ":" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex-1].treeItemParameter.Value);
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1] }, false, false, false, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(nonVersionCheckedWriteCallback), false, false, false);
            }
            else
            {
                writeLogLine("NonVersionCheckedWriteParameters completed");
                processNextStep();
            }
        }

        /// <summary>
        /// Each successful write starts the next one; any failure cancels the whole run.
        /// </summary>
        private void nonVersionCheckedWriteCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("nonVersionCheckedWriteCallback: Version conversion done.");
                    return;
                }
                writeNextNonVersionCheckedParameter();
            }
            else
            {
                writeLogLine("nonVersionCheckedWrite: a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        /// <summary>
        /// Optional wait after the non-version-checked writes; zero or negative continues at once.
        /// </summary>
        private void startPostNonVersionCheckWriteParametersDelay()
        {
            m_firmwareUpdateGUI.setProgressUpdate(-1);
            if (postNonVersionCheckWriteParametersDelay.TotalSeconds > 0)
            {
                writeLogLine("Waiting for " + postNonVersionCheckWriteParametersDelay.TotalSeconds + " s");
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = postNonVersionCheckWriteParametersDelay;
                timer.Tick +=
                    delegate
                    {
                        timer.Stop();
                        processNextStep();
                    };
                timer.Start();
            }
            else
            {
                writeLogLine("Skipping PostNonVersionCheckWriteParametersDelay");
                processNextStep();
            }
        }

        /// <summary>
        /// Restores the backup only when one was taken and restore is not skipped. After clearing
        /// modified flags, it first connects the application with m_connectGuid, passing
        /// versionCheckOnBackupRestore.
        /// </summary>
        private void startWriteAllParametersForRestore()
        {
            if (needsDataBackup && (!skipBackupRestore))
            {
                writeLogLine("Starting RestoreBackup with connecting to the device...");
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartWriteAllParametersForRestore"));
                m_applicationRemoteControl.clearModified();
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, new asyncCommunicationDelegate(startWriteAllParametersForRestoreCallback), versionCheckOnBackupRestore, false);
            }
            else
            {
                writeLogLine("Skipping RestoreBackup");
                processNextStep();
            }

        }

        /// <summary>
        /// After connecting, the message box provider is replaced by an OK provider, which stays in
        /// place until writeParametersForRestoreCallback, and the whole tree is written. A user
        /// abort still marks the connection as held, so Dispose disconnects.
        /// </summary>
        private void startWriteAllParametersForRestoreCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_bVersionConverted)
            {
                writeLogLine("startWriteAllParametersForRestoreCallback: Version conversion done.");
                return;
            }
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                m_bConnected = true;
                writeLogLine("startWriteAllParametersForRestore abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            if (a_result == AsyncCommResult.OK)
            {
                writeLogLine("startWriteAllParametersForRestoreCallback: connected to the device.");
                m_bConnected = true;
                m_defaultProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
                COKMessageBoxProvider okMessageProvider = new COKMessageBoxProvider();
                m_database.setAdditionalValue("MessageBoxProvider", okMessageProvider);
                writeLogLine("startWriteAllParametersForRestoreCallback: write all parameters to the device...");
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { m_database.currentTreeTable.rootNode }, true, false, false, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(this.writeParametersForRestoreCallback), false, false, true);
                return;
            }
            writeLogLine("startWriteAllParametersForRestore: a_result==" + a_result);
            m_firmwareUpdateGUI.updateCanceled(false);
        }

        /// <summary>
        /// Puts the original message box provider back first and keeps the OK provider to read its
        /// error. On success it disconnects. On failure, the OK provider's error text, if there is
        /// one, goes to processError; otherwise the run is cancelled.
        /// </summary>
        private void writeParametersForRestoreCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_bVersionConverted)
            {
                writeLogLine("writeParametersForRestoreCallback: Version conversion done.");
                return;
            }
            COKMessageBoxProvider okMessageProvider = null;
            if (m_defaultProvider != null)
            {
                okMessageProvider = m_database.getAdditionalValue("MessageBoxProvider") as COKMessageBoxProvider;
                m_database.setAdditionalValue("MessageBoxProvider", m_defaultProvider);
                m_defaultProvider = null;
            }
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("writeParametersForRestore abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }
            if (a_result == AsyncCommResult.OK)
            {
                writeLogLine("writeParametersForRestore successful. Disconnecting...");
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, new asyncCommunicationDelegate(writeParametersForRestoreDisconnectCallback),false);
                return;
            }
            else
            {
                writeLogLine("writeParametersForRestore a_result==" + a_result);
                if ((okMessageProvider != null) && (okMessageProvider.hasError))
                {
                    processError(okMessageProvider.errorMessage);
                    return;
                }
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        /// <summary>
        /// Clears m_bConnected before looking at the result, so Dispose does not disconnect again
        /// whatever the outcome.
        /// </summary>
        private void writeParametersForRestoreDisconnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            m_bConnected = false;
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("writeParametersForRestoreDisconnect abort by user");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("writeParametersForRestoreDisconnectCallback: Version conversion done.");
                    return;
                }
                writeLogLine("writeParametersForRestoreDisconnectCallback successfully disconnected.");
                processNextStep();
            }
            else
            {
                writeLogLine("writeParametersForRestoreDisconnect a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
                return;
            }
        }

        /// <summary>
        /// Restart after the backup restore, only when restartParameter is set and
        /// restartConditions contains POST_BACKUP_RESTORE; startRestartDevice prefers
        /// postBackupRestoreRestartParameter when it is set.
        /// </summary>
        private void startPostBackupRestart()
        {
            if ((restartParameter != null) &&
                (restartConditions.HasFlag(RestartConditions.POST_BACKUP_RESTORE)))
            {
                startRestartDevice();
            }
            else
            {
                writeLogLine("Skipping startPostBackupRestart");
                processNextStep();
            }
        }

        /// <summary>
        /// Last step: reloads defaults in the application, clears modified flags and reports
        /// completion to the GUI.
        /// </summary>
        private void makeFinish()
        {
            writeLogLine("MakeFinish()");
            m_applicationRemoteControl.loadDefaults();
            m_applicationRemoteControl.clearModified();
            m_firmwareUpdateGUI.completed();
        }
        #endregion

        /// <summary>
        /// Maps each parameter to its first tree node that is writeable (when a_bWrite) or
        /// readable, keeping order and length. A parameter without such a node throws with its id;
        /// an empty list gives an empty array.
        /// </summary>
        private IList<IBaseTreeNode> getParameterTreeNodes(IList<IBaseParameter> a_parameters, bool a_bWrite)
        {
            IBaseTreeNode[] tns = new IBaseTreeNode[a_parameters.Count];
            for (int i = 0; i < a_parameters.Count; ++i)
            {
                IBaseTreeNode tn = m_database.currentTreeTable.getParameterTreeNodes(a_parameters[i]).Where(tn => { return a_bWrite ? tn.isItemWriteable : tn.isItemReadable; }).FirstOrDefault();
                if (tn == null)
                    throw new Exception("Unable to read/write Parameter:" + a_parameters[i].id);
                tns[i] = tn;
            }
            return tns;
        }

        /// <summary>
        /// Shared by all four restart steps. The write completes through writeParameterToDevice's
        /// result events, which advance or end the run.
        /// </summary>
        private void startRestartDevice()
        {
            writeLogLine("restarting device.");
            m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartRestartDevice"));
            // The step that is running picks the restart parameter. PreBootloaderRestart2 requires
            // restartParameter2, which the gate in startPreBootloaderRestart2 checks.
            // PostBackupRestart falls back to restartParameter when no specific
            // one is set.
            if (m_currentAction == CurrentAction.PreBootloaderRestart2)
            {
                writeParameterToDevice(restartParameter2.communicationItem, restartValue2);
            }
            else if ((m_currentAction == CurrentAction.PostBackupRestart) && (postBackupRestoreRestartParameter != null))
            {
                writeParameterToDevice(postBackupRestoreRestartParameter.communicationItem, postBackupRestoreRestartValue);
            }
            else
            {
                writeParameterToDevice(restartParameter.communicationItem, restartValue);
            }
        }

        /// <summary>
        /// Writes one value through a communication adapter taken from the database, without using
        /// the application's tree writes. The attached handlers clear invokeObject, disconnect if
        /// the connect succeeded and dispose the adapter. They then call processNextStep on success
        /// or processError on error. Both handlers capture bConnected and so see it set after the
        /// connect.
        /// </summary>
        private void writeParameterToDevice(string a_strCommItem, string a_strCommValue)
        {
            bool bConnected = false;
            IEasyCommunicationAdapter communication = (IEasyCommunicationAdapter)m_database.getAdditionalValue("EasyCommunicationAdapter");
            communication.invokeObject = m_invoker;
            communication.writeAsyncResultEvent +=
                (s, e) =>
                {
                    writeLogLine("writeParameterToDevice():writeAsyncResultEvent() " +m_currentAction.ToString());
                    communication.invokeObject = null;
                    if (bConnected)
                    {
                        communication.getClientConnection().disconnectFromDevice();
                    }
                    communication.Dispose();
                    writeLogLine("writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                    processNextStep();
                };
            communication.errorResultEvent +=
                (s, e) =>
                {
                    writeLogLine("writeParameterToDevice():errorResultEvent() " + m_currentAction.ToString());
                    communication.invokeObject = null;
                    if (bConnected)
                    {
                        communication.getClientConnection().disconnectFromDevice();
                    }
                    communication.Dispose();
                    writeLogLine("writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                    processError(e.error);
                };
            writeLogLine("writeParameterToDevice():connectToDevice() " + m_currentAction.ToString());
            // connectToDevice runs synchronously here. If it throws, bConnected stays false and
            // neither result event fires, so the adapter is released and the error reported here.
            try
            {
                communication.getClientConnection().connectToDevice();
            }
            catch (Exception ex)
            {
                writeLogLine("writeParameterToDevice():connectToDevice() failed " + m_currentAction.ToString());
                communication.invokeObject = null;
                communication.Dispose();
                processError(ex.Message);
                return;
            }
            bConnected = true;
            writeLogLine("writeParameterToDevice():writeAsync(" + a_strCommItem + "," + a_strCommValue + ") " + m_currentAction.ToString());
            communication.writeAsync(a_strCommItem, a_strCommValue);
        }

        /// <summary>
        /// True when the client connection string starts with udp:, ignoring letter case.
        /// </summary>
        private bool isUDPConnection
        {
            get
            {
                using (IEasyCommunicationAdapter easyCommunication = m_database.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
                {
                    return easyCommunication.getClientConnection().connection.ToLowerInvariant().StartsWith("udp:");
                }
            }
        }

        /// <summary>
        /// Polls restartCheckParameter until the device reports the finish value. The call after
        /// the first flash is skipped when no second file is set, so in that case the check runs
        /// once, after the last flash. PostUpdate2RestartFinishCheck and
        /// PostResetRestartFinishCheck run it whenever restartCheckParameter is set.
        /// </summary>
        private void startRestartFinishCheck(bool a_bSecond)
        {
            if (!a_bSecond && String.IsNullOrEmpty(fileName2))
            {
                writeLogLine("Skipping RestartFinishCheck.");
                processNextStep();
                return;
            }
            if (restartCheckParameter != null)
            {
                writeLogLine("Start ");
                m_firmwareUpdateGUI.updateSubFunctionText(m_rm.getString("strStartRestartDevice"));
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, new asyncCommunicationDelegate(restartFinishConnectCallback), false, true);
            }
            else
            {
                writeLogLine("Skipping RestartFinishCheck.");
                processNextStep();
            }
        }

        /// <summary>
        /// Once connected, the connection is marked as held and the first read starts.
        /// </summary>
        private void restartFinishConnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("restartFinishConnect abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("restartFinishConnectCallback: Version conversion done.");
                    return;
                }
                m_bConnected = true;
                readRestartCheckParameter();
            }
            else
            {
                writeLogLine("restartFinishConnect a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        /// <summary>
        /// Reads the check parameter; restartFinishCallback issues the next read until the finish
        /// value appears.
        /// </summary>
        private void readRestartCheckParameter()
        {
            m_applicationRemoteControl.beginReadTreeNodes(getParameterTreeNodes(new IBaseParameter[] { restartCheckParameter }, false), false, false, false, false, GUIModeHandling.EXECUTE, new asyncCommunicationDelegate(restartFinishCallback));
        }


        /// <summary>
        /// Compares the value text with restartCheckFinishValue by exact string equality. A match
        /// disconnects and continues; anything else starts another read at once, with no delay
        /// between reads.
        /// </summary>
        private void restartFinishCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("restartFinish abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            if (a_result == AsyncCommResult.OK)
            {
                if (a_bVersionConverted)
                {
                    writeLogLine("restartFinishCallback: Version conversion done.");
                    return;
                }
                if (restartCheckParameter.Value == restartCheckFinishValue)
                {
                    m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, new asyncCommunicationDelegate(restartFinishDisconnectCallback), false);
                }
                else
                {
                    readRestartCheckParameter();
                }
            }
            else
            {
                writeLogLine("restartFinish a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        /// <summary>
        /// Any result other than a user abort clears m_bConnected; an abort leaves it set, so
        /// Dispose disconnects.
        /// </summary>
        private void restartFinishDisconnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if ((a_result == AsyncCommResult.UserReset) || (a_result == AsyncCommResult.UserAbort))
            {
                writeLogLine("restartFinishDisconnect abort by user.");
                m_firmwareUpdateGUI.updateCanceled(true);
                return;
            }

            m_bConnected = false;
            if (a_result == AsyncCommResult.OK)
            {
                processNextStep();
            }
            else
            {
                writeLogLine("restartFinishDisconnect a_result==" + a_result);
                m_firmwareUpdateGUI.updateCanceled(false);
            }
        }

        #region Dispose()
        /// <summary>
        /// Puts back the user level saved by start; nothing happens when start did not override it.
        /// </summary>
        private void resetUserLevel()
        {
            if (m_nOldUserLevel >= 0)
            {
                m_database.userLevel = m_nOldUserLevel;
            }
        }

        /// <summary>
        /// Ends the run and restores what start changed. m_bDisposed is set first so late callbacks
        /// stop advancing. The log file closes before the timer message, so that line goes to Trace
        /// only. Then the poll timer stops, any flash manager is disposed, user level and event
        /// system are restored, and a held application connection is released by a disconnect with
        /// no callback.
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
            restoreConnection();

            if (m_logWriter != null)
            {
                m_logWriter.Close();
                m_logWriter.Dispose();
                m_logWriter = null;
            }

            writeLogLine("Timer stopped in Dispose.");
            m_timer.Stop();
            if (m_manager != null)
            {
                m_manager.Dispose();
                m_manager = null;
            }
            resetUserLevel();
            if (m_bEventSystemSuspended)
            {
                m_applicationRemoteControl.resumeEventSystem();
                m_bEventSystemSuspended = false;
            }
            if (m_bConnected)
            {
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, null, false);
                m_bConnected = false;
            }
        }
        #endregion
    }
}
