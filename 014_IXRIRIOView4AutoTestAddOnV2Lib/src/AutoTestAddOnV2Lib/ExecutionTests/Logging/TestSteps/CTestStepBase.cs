/*
 * Provides the shared base for test steps. Each step holds an execution container and the
 * execution parameters it runs, with the first parameter taken as the representative one. Derived
 * steps implement Run and Cancel. They lean on helpers that read tree nodes from the database's
 * current tree table, react to pause and cancel requests, wait for a delay that can be paused, and
 * add log entries to a parameter's LogEntries. The control unit behind the container supplies all
 * shared state: the logger, the database, the running status, the cancellation token and the
 * ReportPortal uploader. Callers should wait for a pause before checking for cancellation, because
 * WaitIfPausedAndCheckIfCancelled runs in that order.
 */
using log4net;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps
{
    #nullable enable

    /// <summary>
    /// Gives derived steps access to the container, the control unit and the database. Its log
    /// helpers write into the LogEntries of the parameter passed to them.
    /// </summary>
    public abstract class CTestStepBase
    {
        /// <summary>
        /// The single link to the running test. Every control unit, token and pause access in this
        /// class goes through this container.
        /// </summary>
        protected CExecutionContainerBase m_ExecutionContainerBase;

        /// <summary>
        /// Read through the control unit on each access, so all steps log to the control unit's
        /// logger.
        /// </summary>
        protected ILog Logger => TestExecutionControlUnit.Logger;

        public CTestExecutionControlUnit TestExecutionControlUnit =>
            m_ExecutionContainerBase.TestExecutionControlUnit;

        /// <summary>
        /// Reads the database for tree node identified by CurrentExecutionParameter.ParameterItem.treeId.
        /// </summary>
        internal IBaseTreeNode? CurrentParameterTreeNode =>
            TestEnvironmentProvider.Database.currentTreeTable.nodeDictionary
            .GetValueOrDefault(CurrentExecutionParameter.ParameterItem.treeId);

        /// <summary>
        /// Contains a first (representative) execution parameter for the current test step
        /// </summary>
        protected CExecutionParameterBase CurrentExecutionParameter { get; private set; }

        /// <summary>
        /// Contains all execution parameters for the current test step
        /// </summary>
        protected IEnumerable<CExecutionParameterBase> ExecutionParameters { get; private set; }

        /// <summary>
        /// The control unit is assigned directly as ITestEnvironmentProvider, so it serves both as
        /// the control object and as the database provider.
        /// </summary>
        protected ITestEnvironmentProvider TestEnvironmentProvider =>
            m_ExecutionContainerBase.TestExecutionControlUnit;

        /// <summary>
        /// Class to compare <see cref="CExecutionParameterBase"/> objects by their TestStepIndex, TestBlockIndex, and ParameterStepIndex values.
        /// </summary>
        public CExecutionParameterEqualityComparerByIndex<CExecutionParameterBase>
            ExecutionParameterIndexComparer = new CExecutionParameterEqualityComparerByIndex<CExecutionParameterBase>();

        /// <summary>
        /// Receives the container and the parameters from whoever builds the step. The parameter
        /// sequence is stored as given, so a lazy sequence is enumerated again on each later use.
        /// </summary>
        internal CTestStepBase(CExecutionContainerBase a_ExecutionContainerBase,
            IEnumerable<CExecutionParameterBase> a_ExecutionParameters)
        {
            m_ExecutionContainerBase = a_ExecutionContainerBase;
            ExecutionParameters = a_ExecutionParameters;
            // First() throws InvalidOperationException on an empty sequence, so a step needs at
            // least one execution parameter.
            CurrentExecutionParameter = a_ExecutionParameters.First();
        }

        /// <summary>
        /// Runs the step and returns its overall status. a_runConfig is an optional, untyped
        /// configuration that each derived step reads in its own way.
        /// </summary>
        public abstract EExecutionStatus Run(object? a_runConfig = null);

        public abstract void Cancel();

        /// <summary>
        /// Used to set a finish time after a test step got executed for the last time if the last execution mode was "single execution" or "cumulative".
        /// </summary>
        /// <param name="a_Parameter">last executed parameter</param>
        /// <param name="a_TestStep">the corresponding ETestStep</param>
        protected void finishParameterInReportPortal(CExecutionParameterBase a_Parameter, ETestStep a_TestStep)
        {
            // Both conditions must hold. If uploading is switched off or no uploader exists, the
            // parameter is not finished and no error is raised.
            if (TestExecutionControlUnit.UploadDataToReportPortal &&
                TestExecutionControlUnit.ReportPortalUploader != null)
            {
                TestExecutionControlUnit.ReportPortalUploader
                    .FinishExecutionParameter(a_Parameter, a_TestStep);
            }
        }

        /// <summary>
        /// Waits a certain amount of time and can be paused and cancelled. By pausing the delay the delay
        /// will continue at this time point where it got paused.
        /// </summary>
        /// <param name="a_DelayMilliseconds">Waiting time in ms.</param>
        /// <returns>True if the delay has been waited successfully or false 
        /// if the delay has been cancelled while waiting</returns>
        public async Task<bool> TaskDelay(int a_DelayMilliseconds)
        {
            // startTime is later moved forward by each pause, so only unpaused time counts toward
            // the delay.
            DateTime startTime = System.DateTime.Now;
            int remainingTime = a_DelayMilliseconds;
            // A delay of zero or less skips the loop and returns true at once.
            while (remainingTime > 0)
            {
                // A true result means the full remaining time elapsed. A false result means the
                // token was cancelled or the wait failed, and the code below decides between a
                // cancel and a pause.
                if (await executeParallelDelayAsync(remainingTime)) return true; // success

                //immediately stop if cancelled
                if (m_ExecutionContainerBase.TestExecutionControlUnit.TestIsCancelled)
                    return false;

                // Example: a 1000 ms delay is interrupted after 300 ms and then paused for 5000
                // ms. startTime moves 5000 ms later, the time since startTime is about 300 ms, and
                // the remaining time becomes 700 ms.
                DateTime pauseStart = System.DateTime.Now;
                // Blocks in the container while a pause is in effect, then returns so the delay
                // can go on.
                WaitIfPaused();
                startTime += System.DateTime.Now - pauseStart;
                //the token has to be reset after pausing, because otherwise
                //Task.Delay would still refer to the old, already cancelled CancellationToken
                m_ExecutionContainerBase.TestExecutionControlUnit.ResetToken();
                // Remaining time is measured from the start, shifted by the paused interval, so the
                // pause does not count against it and the delay continues where it was paused.
                remainingTime = a_DelayMilliseconds - (int)(System.DateTime.Now - startTime).TotalMilliseconds;
            }

            // Reached when the recalculated remaining time is zero or below, meaning the delay had
            // already run out by the time the pause ended.
            return true;
        }

        /// <summary>
        /// Searches the current mbtd in the data base for the tree item with the given 
        /// parameter id and criteria
        /// </summary>
        /// <param name="a_ItemIdString"></param>
        /// <param name="a_bReadable"></param>
        /// <param name="a_bWritable"></param>
        /// <param name="a_bVisible"></param>
        /// <param name="lockedAndNotExecutable"></param>
        /// <returns></returns>
        internal IBaseTreeNode? searchForAlternativeTreeID(string a_ItemIdString,
            bool a_bReadable, bool a_bWritable, bool a_bVisible, bool lockedAndNotExecutable)
        {
            // An empty id returns null without searching. A non-numeric id makes Convert.ToInt32
            // throw FormatException as soon as the first parameter node is checked.
            if (a_ItemIdString != "")
            {
                // Walks nodeList in order and returns the first parameter node whose id matches
                // and which passes every filter that is switched on. Each flag set to true
                // requires the matching node property. lockedAndNotExecutable excludes nodes that
                // are locked and have executeFlag false. The match is then fetched from
                // nodeDictionary by node id, which yields null if the dictionary has no such
                // entry.
                foreach (IBaseTreeNode openMBDTreeNode
                    in TestEnvironmentProvider.Database.currentTreeTable.nodeList)
                    if (openMBDTreeNode.treeItemType == TTreeItemTypes.cParameter)
                        if (Convert.ToInt32(a_ItemIdString) == openMBDTreeNode.treeItemParameter.id)
                            if (!a_bReadable || a_bReadable && openMBDTreeNode.isItemReadable)
                                if (!a_bWritable || a_bWritable && openMBDTreeNode.isItemWriteable)
                                    if (!a_bVisible || a_bVisible && openMBDTreeNode.isItemVisible)
                                        if (!lockedAndNotExecutable
                                            || !openMBDTreeNode.isItemLocked
                                            || openMBDTreeNode.treeItemParameter.executeFlag)
                                            return TestEnvironmentProvider.Database
                                                    .currentTreeTable.nodeDictionary.GetValueOrDefault(openMBDTreeNode.id);
            }
            // Reached when the id is empty or no node passed all filters.
            return null;
        }

        
        /// <summary>
        /// Looks up the node by the parameter's tree id. A missing node is only logged at info
        /// level, and callers must handle the null result themselves.
        /// </summary>
        protected IBaseTreeNode? GetTreeNode(CExecutionParameterBase a_ExecutionParameterBase)
        {
            var treeNode = TestEnvironmentProvider.Database.currentTreeTable.nodeDictionary
                .GetValueOrDefault(a_ExecutionParameterBase.ParameterItem.treeId);
            
            if(treeNode == null) Logger.Info(
                    $"{a_ExecutionParameterBase.ParameterItem.ParameterType} Parameter with tree id {a_ExecutionParameterBase.ParameterItem.treeId} not found in database");
            return treeNode;
         }
        
        /// <summary>
        /// Same lookup as the overload above, but it takes a raw tree id, so the log message cannot
        /// name a parameter type.
        /// </summary>
        protected IBaseTreeNode? GetTreeNode(int a_ParameterTreeId)
        {
            var treeNode = TestEnvironmentProvider.Database.currentTreeTable.nodeDictionary
                .GetValueOrDefault(a_ParameterTreeId);
            
            if(treeNode == null) Logger.Info(
                $"Parameter with tree id {a_ParameterTreeId} not found in database");
            return treeNode;
        }
        
        /// <summary>
        /// Unlike the tree-id lookups, this searches by parameter id across each node's
        /// treeItemParameters collection and returns the first parameter node that has one with
        /// that id.
        /// </summary>
        protected IBaseTreeNode? GetParameter(int a_ParameterId)
        {
            // FirstOrDefault() yields null when no parameter node carries the id, which the null
            // check below logs.
            var treeNode = TestEnvironmentProvider.Database.currentTreeTable.nodeList.FirstOrDefault(
                node => node.treeItemType == TTreeItemTypes.cParameter &&
                        node.treeItemParameters.Any(p => p.id == a_ParameterId)
            );
            
            if(treeNode == null) Logger.Info(
                $"Parameter with id {a_ParameterId} not found in database");
            return treeNode;
        }

        /// <summary>
        /// Waits if PauseTests was triggered.
        /// </summary>
        /// <param name="a_DesiredPauseState">Desired state after pause, default value is Paused</param>
        protected void WaitIfPaused(EControlUnitRunningStatus a_DesiredPauseState =
            EControlUnitRunningStatus.Paused)
        {
            // Logging happens only while a pause is requested. The container's wait below is
            // called in every case.
            if (m_ExecutionContainerBase.TestExecutionControlUnit.ControlUnitRunningStatus ==
                EControlUnitRunningStatus.PauseRequested)
            {
                // The message names the representative first parameter, not necessarily the
                // parameter that is executing.
                Logger.Debug($"Pausing execution at {CurrentExecutionParameter.ParameterItem.ParameterType} " +
                             $"parameter {CurrentExecutionParameter.ParameterItem.id}: {CurrentExecutionParameter.ParameterItem.name}");
                // The log entry uses the paused keys for expected, actual, title and message, so
                // the report shows where the step stopped.
                CurrentExecutionParameter?.LogEntries.Add(new CLogEntryParameter(
                    ELogLevel.INFO, DateTime.Now, CurrentExecutionParameter, 
                    ELogLanguageKeys.LogExpectedPaused.ToString(), 
                    ELogLanguageKeys.LogActualPaused.ToString(), 
                    ELogLanguageKeys.LogTitle_Info_Paused.ToString(), 
                    ELogLanguageKeys.LogMessage_Info_Paused.ToString()));
            }

            // Called even when no pause was requested. The container decides whether to block, and
            // waits toward a_DesiredPauseState.
            m_ExecutionContainerBase.WaitIfPaused(a_DesiredPauseState);
        }

        /// <summary>
        /// Check if CancelTests was triggered.
        /// </summary>
        /// <param name="a_ExecutionParameterBase">CExecutionParameterBase to set a log entry</param>
        /// <returns></returns>
        protected bool CheckIfCancelled(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // Only a pending cancel request counts here. Any other status returns false without
            // side effects.
            if (m_ExecutionContainerBase.TestExecutionControlUnit.ControlUnitRunningStatus 
                == EControlUnitRunningStatus.CancelRequested)
            {
                // The type in the message comes from the argument, while the id and name come from
                // CurrentExecutionParameter.
                Logger.Debug($"Cancelling execution at {a_ExecutionParameterBase.ParameterItem.ParameterType} " +
                             $"parameter {CurrentExecutionParameter.ParameterItem.id}: {CurrentExecutionParameter.ParameterItem.name}");
                // The cancelling title key is passed as the expected, actual and title text, and a
                // separate message key is used for the message.
                a_ExecutionParameterBase?.LogEntries.Add(new CLogEntryParameter(
                    ELogLevel.INFO, DateTime.Now, a_ExecutionParameterBase, 
                    ELogLanguageKeys.LogTitle_Info_Cancelling.ToString(), 
                    ELogLanguageKeys.LogTitle_Info_Cancelling.ToString(), 
                    ELogLanguageKeys.LogTitle_Info_Cancelling.ToString(), 
                    ELogLanguageKeys.LogMessage_Info_Cancelling.ToString()));
                // The status is combined with Cancelled through Merge instead of being replaced,
                // so the parameter keeps its earlier status information in the merged result.
                if (a_ExecutionParameterBase != null)
                    a_ExecutionParameterBase.ExecutionStatus =
                        a_ExecutionParameterBase.ExecutionStatus.Merge(EExecutionStatus.Cancelled);
                // Returns true on a cancel request even when the parameter is null, so callers
                // stop executing regardless.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits if PauseTests was triggered and checks if CancelTests was triggered conditionally to PauseTests.
        /// </summary>
        /// <param name="a_ExecutionParameterBase">CExecutionParameterBase to set a log entry</param>
        /// <param name="a_DesiredPauseState">Desired state after pause, default value is Paused</param>
        /// <returns></returns>
        protected bool WaitIfPausedAndCheckIfCancelled(CExecutionParameterBase a_ExecutionParameterBase,
            EControlUnitRunningStatus a_DesiredPauseState = EControlUnitRunningStatus.Paused)
        {
            // Waiting comes first, so a cancel issued while the step is paused is seen by the
            // check that follows.
            WaitIfPaused(a_DesiredPauseState);

            return CheckIfCancelled(a_ExecutionParameterBase);
        }

        /// <summary>
        /// Checks if PauseOnError is true.
        /// </summary>
        /// <param name="a_ExecutionParameterBase"></param>
        /// <returns></returns>
        protected bool canParameterError(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // With PauseOnError off, the result is always true and no pause happens.
            if (TestExecutionControlUnit.PauseOnError)
            {
                // The pause is requested first. The wait that follows uses PausedOnError as the
                // desired state, which separates this pause from a pause started by the user.
                TestExecutionControlUnit.PauseTests();
                // A cancel requested during or after the error pause returns true. Resuming
                // without a cancel returns false.
                if (WaitIfPausedAndCheckIfCancelled(a_ExecutionParameterBase,
                    EControlUnitRunningStatus.PausedOnError))
                {
                    return true;
                }

                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Needs no tree node. The other log helpers fall back to this entry when their tree lookup
        /// fails.
        /// </summary>
        protected void addLog_Error_ParameterNotFound(CExecutionParameterBase a_ExecutionParameterBase)
        {
            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterNotFound.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterNotFound.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterNotFound.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterNotFound.ToString()));
        }

        protected void addLog_Error_ParameterWrite(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // If the node is missing, GetTreeNode writes an info line to the logger and a
            // ParameterNotFound entry is added instead of the write error.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            // The node's errorMessage is attached under the key parameterErrorMessage so the
            // report can show the database's own error text.
            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterWrite.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterWrite.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterWrite.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterWrite.ToString(),
                a_AdditionalMessages:new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        protected void addLog_Warning_ParameterWrite(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // If the node is missing, a ParameterNotFound error is recorded even though this
            // helper would otherwise log only a warning.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            // The expected and actual texts use the Error_ParameterWrite keys, and only the title
            // and message use the Warning keys.
            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                    ELogLevel.WARNING, DateTime.Now, a_ExecutionParameterBase,
                    ELogLanguageKeys.LogExpected_Error_ParameterWrite.ToString(),
                    ELogLanguageKeys.LogActual_Error_ParameterWrite.ToString(),
                    ELogLanguageKeys.LogTitle_Warning_ParameterWrite.ToString(),
                    ELogLanguageKeys.LogMessage_Warning_ParameterWrite.ToString(),
                    a_AdditionalMessages: new Dictionary<string, string>
                    {
                        { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                    }
                ));
        }

        protected void addLog_Debug_ParameterWrite(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // If the node is missing, an error-level ParameterNotFound entry is added, even though
            // the entry itself is at debug level.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            // The expected and actual texts use the Debug keys, while the title and message use
            // the Error_ParameterWrite keys.
            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                ELogLevel.DEBUG, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Debug_ParameterWrite.ToString(),
                ELogLanguageKeys.LogActual_Debug_ParameterWrite.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterWrite.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterWrite.ToString(),
                a_AdditionalMessages: new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        protected void addLog_Error_ParameterPostEdit(CExecutionParameterBase a_ExecutionParameterBase)
        {
            // If no tree node is found, a ParameterNotFound entry is added instead of the
            // post-edit error.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterPostEdit.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterPostEdit.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterPostEdit.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterPostEdit.ToString(),
                a_AdditionalMessages: new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        /// <summary>
        /// The steps match the post-edit helper, but the entry uses the PreEdit language keys.
        /// </summary>
        protected void addLog_Error_ParameterPreEdit(CExecutionParameterBase a_ExecutionParameterBase)
        {
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterPreEdit.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterPreEdit.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterPreEdit.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterPreEdit.ToString(),
                a_AdditionalMessages: new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        /// <summary>
        /// Both the log level and the parameter source can be chosen, so callers can record a
        /// failed read as something other than an error. The level defaults to ERROR and the source
        /// to null.
        /// </summary>
        protected void addLog_Error_ParameterRead(CExecutionParameterBase a_ExecutionParameterBase,
            ELogLevel logLevel = ELogLevel.ERROR, 
            CLogEntryParameter.EParameterSource? a_Source = null)
        {
            // If the node is missing, a ParameterNotFound entry is added at error level, whatever
            // logLevel was passed.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                logLevel, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterRead.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterRead.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterRead.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterRead.ToString(),
                a_Source,
                a_AdditionalMessages: new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        /// <summary>
        /// Records a visibility problem. Its level and source options work the same way as in
        /// addLog_Error_ParameterRead.
        /// </summary>
        protected void addLog_ParameterVisible(CExecutionParameterBase a_ExecutionParameterBase,
            ELogLevel logLevel = ELogLevel.ERROR, 
            CLogEntryParameter.EParameterSource? a_Source = null)
        {
            // If no tree node is found, a ParameterNotFound entry is added in place of the
            // visibility entry.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                logLevel, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterVisible.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterVisible.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterVisible.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterVisible.ToString(),
                a_Source,
                a_AdditionalMessages: new Dictionary<string, string>
                {
                    { "parameterErrorMessage", treeNode.treeItemParameter.errorMessage }
                }
            ));
        }

        /// <summary>
        /// Makes no tree lookup and attaches no errorMessage, so it works even when the parameter
        /// has no node in the database.
        /// </summary>
        protected void addLog_Error_ParameterWriteSuccessExpectedFail(CExecutionParameterBase a_ExecutionParameterBase, ELogLevel logLevel = ELogLevel.ERROR)
        {
            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(logLevel, DateTime.Now, a_ExecutionParameterBase,
                ELogLanguageKeys.LogExpected_Error_ParameterWriteSuccessExpectedFail.ToString(),
                ELogLanguageKeys.LogActual_Error_ParameterWriteSuccessExpectedFail.ToString(),
                ELogLanguageKeys.LogTitle_Error_ParameterWriteSuccessExpectedFail.ToString(),
                ELogLanguageKeys.LogMessage_Error_ParameterWriteSuccessExpectedFail.ToString()));
        }

        /// <summary>
        /// The caller's expectedValue and actualValue serve both as the entry's expected and actual
        /// texts and as items in the extra messages, together with the parser input, its error
        /// message and the field name.
        /// </summary>
        protected void addLog_Error_ParseError(CExecutionParameterBase a_ExecutionParameterBase, string parseErrorMsg,
            string parserInput, string field, string expectedValue, string actualValue,
            CLogEntryParameter.EParameterSource? a_Source = null)
        {
            // The node is only checked for existence here. Its errorMessage is not added to this
            // entry.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                    ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase, expectedValue,
                    actualValue, ELogLanguageKeys.LogTitle_Error_ParseError.ToString(),
                    ELogLanguageKeys.LogMessage_Error_ParseError.ToString(), a_Source,
                    new Dictionary<string, string>
                    {
                        { "parseErrorMsg", parseErrorMsg },
                        { "parserInput", parserInput },
                        { "expectedValues", expectedValue },
                        { "actualValues", actualValue },
                        { "field", field }
                    }
                ));
        }
        
        /// <summary>
        /// Uses the placeholder "-" for expected and actual, since an exception has no compared
        /// values. The exception text goes into the extra messages.
        /// </summary>
        protected void addLog_Error_RuntimeException(CExecutionParameterBase a_ExecutionParameterBase, 
            string exceptionMessage,
            CLogEntryParameter.EParameterSource? a_Source = null)
        {
            // If no tree node is found, the exception is not logged. A ParameterNotFound entry is
            // added instead.
            var treeNode = GetTreeNode(a_ExecutionParameterBase);
            if (treeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameterBase);
                return;
            }

            a_ExecutionParameterBase.LogEntries.Add(new CLogEntryParameter(
                    ELogLevel.ERROR, DateTime.Now, a_ExecutionParameterBase, "-",
                    "-", ELogLanguageKeys.LogTitle_Error_RuntimeException.ToString(),
                    ELogLanguageKeys.LogMessage_Error_RuntimeException.ToString(), a_Source,
                    new Dictionary<string, string>
                    {
                        { "exceptionMessage", exceptionMessage }
                    }
                ));
        }

        /// <summary>
        /// Runs the delay on the UI dispatcher with the current test cancellation token.
        /// Returns true if the delay elapsed and false if it was cancelled or failed.
        /// </summary>
        private async Task<bool> executeParallelDelayAsync(int delayMs)
        {
            // The token is read once, so a token replaced later by ResetToken only takes effect on
            // the next call from TaskDelay.
            var token = m_ExecutionContainerBase.TestCancellationToken;

            // If the token is already cancelled on entry, the method returns false at once without
            // waiting.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Invoke runs the async lambda on the dispatcher thread and returns its Task,
                    // which is then awaited here. This needs Application.Current to be set.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        await Task.Delay(delayMs, token);
                    });
                    // The delay ran to completion without cancellation.
                    return true;
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    //thrown when cancel is requested
                    return false;
                }
                catch (Exception)
                {
                    // Any other failure, including a cancellation exception raised while the token
                    // reports no cancellation, also yields false. TaskDelay then handles it in the
                    // same way as a pause.
                    return false;
                }
            }

            // Reached only when the token was cancelled before the first attempt, because every
            // pass through the loop body returns.
            return false;
        }
    }
}
