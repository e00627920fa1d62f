/*
 * Runs the configuration step of a test: each configure parameter in ExecutionParameters has the
 * configured raw value written to the device or emulator, and the outcome is judged from the
 * communication result and the node's errorMessage. Settings such as checkWriteSuccess,
 * verifyRead, PostWriteDelay and IgnoreErrors change that judgement. Run drives each parameter in
 * turn: optional ReportPortal start, a one-time cross-reference read, executeConfigParameter, then
 * writeConfigureValueCallback and, if verifyRead is set, readConfigureValueCallback. Pause and
 * cancel are checked before the write, after it, before judging and after each parameter, and a
 * cancel found in Run stops the loop. Per-parameter statuses are merged into the step's return
 * code, and message box registration made before the write is undone after each parameter or in
 * Cancel.
 */
using System.Globalization;
using Newtonsoft.Json;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.CExecutionParameterBase;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps
{
    /// <summary>
    /// A configure test step; its execution parameters are CExecutionConfigureParameter instances
    /// whose parameter items are expected to be CConfigurationParameterItem.
    /// </summary>
    public class CConfigureTestStep : CTestStepBase
    {
        public CConfigureTestStep(CExecutionContainerBase a_ExecutionContainerBase, IEnumerable<CExecutionConfigureParameter> a_ExecutionParameters) :
            base(a_ExecutionContainerBase, a_ExecutionParameters)
        { }

        /// <summary>
        /// Resolves through the base class's CurrentExecutionParameter, not through a parameter
        /// passed to a method; the cast throws InvalidCastException if that item is a different
        /// type.
        /// </summary>
        public CConfigurationParameterItem CurrentConfigurationParameterItem => (CConfigurationParameterItem)CurrentExecutionParameter.ParameterItem;

        /// <summary>
        /// Lazily projects every execution parameter's item; enumeration throws at the first item
        /// that is not a CConfigurationParameterItem.
        /// </summary>
        public IEnumerable<CConfigurationParameterItem> ConfigurationParameterItems => ExecutionParameters.Select(e => e.ParameterItem).Cast<CConfigurationParameterItem>();

        public override EExecutionStatus Run(object? a_runConfig = null)
        {
            // Starts at NotRun and is combined with each parameter's result via Merge, so an empty
            // parameter list returns NotRun.
            var l_ReturnCode = EExecutionStatus.NotRun;

            foreach (CExecutionConfigureParameter currentParameter in ExecutionParameters.LoopMutable(ExecutionParameterIndexComparer))
            {
                var l_CurrentBaseParameter = currentParameter.ConfigurationParameterItem;
                // The start time is taken before the ReportPortal call and the cross-reference
                // read, so both count toward the parameter's recorded duration.
                currentParameter.ParameterStartDateTime = DateTime.Now;

                // Reporting happens only when uploading is enabled and an uploader exists;
                // otherwise the parameter runs without any ReportPortal calls.
                if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
                {
                    TestExecutionControlUnit.ReportPortalUploader.StartExecutionParameter(currentParameter.ExecutionContainerTest,
                        currentParameter, ETestStep.Config, TestExecutionControlUnit.UploadRetriesAsReruns);
                }

                Logger.Debug($"Running Configure Parameter {l_CurrentBaseParameter.id}: {l_CurrentBaseParameter.name}");

                // Runs before the first pause check; a failed cross-reference lookup or read is
                // only logged and does not stop the write below.
                readConfigureCrossReferenceParameter(currentParameter);

                // A cancel detected here ends the whole step: the return code is overwritten with
                // Cancelled rather than merged, the parameter is closed in ReportPortal and the
                // remaining parameters are not run.
                if (WaitIfPausedAndCheckIfCancelled(currentParameter, EControlUnitRunningStatus.Paused))
                {
                    l_ReturnCode = EExecutionStatus.Cancelled;
                    currentParameter.ParameterEndDateTime = DateTime.Now;
                    finishParameterInReportPortal(currentParameter, ETestStep.Config);
                    break;
                }

                // Performs the write and its evaluation; the returned status is what gets merged
                // into the step's return code.
                var ret = executeConfigParameter(currentParameter);

                //for messagebox data, remove "this" from parameter again
                currentParameter.ConfigurationParameterItem.RemoveThisAsMessageBoxProvider(false);

                // Merge is done before the second pause check, so this parameter's result is kept
                // in the return code even if a cancel is found next.
                l_ReturnCode = l_ReturnCode.Merge(ret);

                //check again if paused until end, even though end can be reached during "writeConfigureValueCallback" and sub-functions
                if (WaitIfPausedAndCheckIfCancelled(currentParameter, EControlUnitRunningStatus.Paused))
                {
                    // Here only the parameter's own status absorbs Cancelled; the step's return
                    // code keeps the merged value from above.
                    currentParameter.ExecutionStatus = currentParameter.ExecutionStatus.Merge(EExecutionStatus.Cancelled);
                    currentParameter.ParameterEndDateTime = DateTime.Now;
                    finishParameterInReportPortal(currentParameter, ETestStep.Config);
                    break;
                }

                // Normal completion path: end time and ReportPortal finish happen only when no
                // cancel was detected after the write.
                currentParameter.ParameterEndDateTime = DateTime.Now;
                finishParameterInReportPortal(currentParameter, ETestStep.Config);


                Logger.Debug($"Finished Configure Parameter {l_CurrentBaseParameter.id}: {l_CurrentBaseParameter.name} " +
                    $"with status {ret}");
            }

            // Checked after the loop, whether it ended normally or by a cancel break, so message
            // box providers are released for all parameters when the container is cancelled.
            if (m_ExecutionContainerBase.TestIsCancelled)
            {
                Cancel();
            }

            return l_ReturnCode;
        }

        /// <summary>
        /// Walks every parameter, not only those already run, and calls
        /// RemoveThisAsMessageBoxProvider only on items that are CWritingParameter; other item
        /// types are skipped.
        /// </summary>
        public override void Cancel()
        {
            foreach (var parameter in ExecutionParameters.LoopMutable(ExecutionParameterIndexComparer))
            {
                if (parameter.ParameterItem is CWritingParameter writingParameter)
                {
                    writingParameter.RemoveThisAsMessageBoxProvider(false);
                }
            }
        }

        #region ReadConfigureCrossReferenceParameter

        /// <summary>
        /// Reads the parameter referenced by crossReferenceParameterTID and stores its raw and
        /// processed values on the execution parameter. A TID of 0 means there is nothing to read.
        /// IsCrossReferenceUpdated makes the read happen once per execution parameter object. On
        /// lookup or read failure the method returns before setting the flag, so a later run of the
        /// same parameter tries again.
        /// </summary>
        private void readConfigureCrossReferenceParameter(CExecutionConfigureParameter a_ExecutionConfigureParameter)
        {
            int l_CrossReferenceTid = a_ExecutionConfigureParameter.ConfigurationParameterItem.crossReferenceParameterTID;
            if (l_CrossReferenceTid != 0)
            {
                if (!a_ExecutionConfigureParameter.IsCrossReferenceUpdated)
                {
                    // The cast lets the CollectionExtensions.GetValueOrDefault overload be called,
                    // which yields null when the TID is not a key instead of throwing.
                    var l_ParameterTreeNode = CollectionExtensions.GetValueOrDefault((IReadOnlyDictionary<int, IBaseTreeNode>)TestEnvironmentProvider.Database.currentTreeTable.nodeDictionary, 
                        l_CrossReferenceTid);

                    if (l_ParameterTreeNode is null)
                    {
                        addLog_Error_ParameterNotFound(a_ExecutionConfigureParameter);
                        return;
                    }

                    var l_CrossReferenceParameterResult = new CCommunicationHelper(TestEnvironmentProvider).ReadParameters(new[] { l_ParameterTreeNode });
                    // SuccessWithErrors is accepted like OK here; any other result counts as a
                    // failed read.
                    if (l_CrossReferenceParameterResult.Result != AsyncCommResult.OK && l_CrossReferenceParameterResult.Result != AsyncCommResult.SuccessWithErrors)
                    {
                        addLog_Error_ParameterRead(a_ExecutionConfigureParameter);
                        return;
                    }

                    // Values are taken from the tree node after ReadParameters, which is where the
                    // read result is held.
                    a_ExecutionConfigureParameter.ReadCrossReferenceParameterValueResult.RawValue = l_ParameterTreeNode.treeItemParameter.Value;
                    a_ExecutionConfigureParameter.ReadCrossReferenceParameterValueResult.ProcessedValue = l_ParameterTreeNode.treeItemParameter.getProcessed();

                    a_ExecutionConfigureParameter.IsCrossReferenceUpdated = true;
                }
            }
        }

        #endregion ReadConfigureCrossReferenceParameter


        #region ExecuteConfigureParameter

        /// <summary>
        /// Writes the configured raw value to the parameter's tree node and returns a status. A
        /// missing node ends with Error straight away. A false termination-timeout or custom-reason
        /// flag ends with Error only when canParameterError returns true; otherwise the method
        /// continues to evaluation with the parameter status already set to Error.
        /// </summary>
        private EExecutionStatus executeConfigParameter(CExecutionConfigureParameter a_ExecutionConfigureParameter)
        {
            var l_ParameterTreeNode = GetTreeNode(a_ExecutionConfigureParameter);
            if (l_ParameterTreeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionConfigureParameter);
                a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                // The return value of canParameterError is not used on this path; Error is
                // returned either way.
                canParameterError(a_ExecutionConfigureParameter);
                return EExecutionStatus.Error;
            }

            CMessageBoxModelData? l_MessageBoxModelData = null;
            // Message box data is only looked up and registered when language data exists;
            // TryGetMessageBoxDataForCurrentLanguage may yield null, which is passed on as is.
            if (a_ExecutionConfigureParameter.ConfigurationParameterItem.MessageBoxLanguageData != null)
            {
                l_MessageBoxModelData = a_ExecutionConfigureParameter.ConfigurationParameterItem.TryGetMessageBoxDataForCurrentLanguage();

                a_ExecutionConfigureParameter.ConfigurationParameterItem.SetThisForMessageBoxProvider(a_ExecutionConfigureParameter, l_MessageBoxModelData);
            }

            CAsyncCommunicationResult l_AsyncCommunicationResult;
            // The two flags stay null unless the helper reports them, and null is treated as no
            // failure by the checks below.
            bool? l_AsyncCommunicationTerminationTimeOutResult = null;
            bool? l_AsyncCommunicationCustomCommReasonResult = null;

            // Emulator IO parameters go through WriteEmulatorParameters, all others through
            // WriteParameters; both get one node and a one-element list holding rawValue.
            if (!a_ExecutionConfigureParameter.ParameterItem.IsEmulatorIoParameter)
            {
                (l_AsyncCommunicationResult, l_AsyncCommunicationTerminationTimeOutResult, l_AsyncCommunicationCustomCommReasonResult) =
                    new CCommunicationHelper(TestEnvironmentProvider).WriteParameters(new[] { l_ParameterTreeNode }, new List<string>() { a_ExecutionConfigureParameter.ConfigurationParameterItem.rawValue }, true, true, null);
            }
            else
            {
                (l_AsyncCommunicationResult, l_AsyncCommunicationTerminationTimeOutResult, l_AsyncCommunicationCustomCommReasonResult) =
                    new CCommunicationHelper(TestEnvironmentProvider).WriteEmulatorParameters(new[] { l_ParameterTreeNode }, new List<string>() { a_ExecutionConfigureParameter.ConfigurationParameterItem.rawValue }, true, true, null);
            }

            // Only an explicit false counts as a timeout failure.
            if (l_AsyncCommunicationTerminationTimeOutResult.HasValue && !l_AsyncCommunicationTerminationTimeOutResult.Value)
            {
                addLog_Error_ParameterWrite(a_ExecutionConfigureParameter);
                a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                if (canParameterError(a_ExecutionConfigureParameter))
                {
                    return EExecutionStatus.Error;
                }
            }

            // Same handling as the timeout flag, for the custom communication reason result.
            if (l_AsyncCommunicationCustomCommReasonResult.HasValue && !l_AsyncCommunicationCustomCommReasonResult.Value)
            {
                addLog_Error_ParameterWrite(a_ExecutionConfigureParameter);
                a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;

                if (canParameterError(a_ExecutionConfigureParameter))
                {
                    return EExecutionStatus.Error;
                }
            }

            // A cancel during the write stops the parameter before its result is judged.
            if (WaitIfPausedAndCheckIfCancelled(a_ExecutionConfigureParameter, EControlUnitRunningStatus.Paused))
            {
                return EExecutionStatus.Cancelled;
            }

            return writeConfigureValueCallback(a_ExecutionConfigureParameter, l_ParameterTreeNode, l_AsyncCommunicationResult);
        }

        /// <summary>
        /// Judges the write result. Only OK counts as success. SuccessWithErrors and
        /// DifferingValues count as success with errors. Any of these, a result other than OK, or a
        /// non-null errorMessage on the node makes l_IsError true. For example, DifferingValues
        /// gives IsSuccess false, IsSuccessWithErrors true and IsError true.
        /// </summary>
        private EExecutionStatus writeConfigureValueCallback(CExecutionConfigureParameter a_ExecutionConfigureParameter, IBaseTreeNode a_ParameterTreeNode,
            CAsyncCommunicationResult a_AsyncCommunicationResult)
        {
            var l_AsyncCommResult = a_AsyncCommunicationResult.Result;
            bool l_IsSuccess = l_AsyncCommResult == AsyncCommResult.OK;
            bool l_IsSuccessWithErrors = l_AsyncCommResult == AsyncCommResult.SuccessWithErrors || l_AsyncCommResult == AsyncCommResult.DifferingValues;

            if (WaitIfPausedAndCheckIfCancelled(a_ExecutionConfigureParameter, EControlUnitRunningStatus.Paused))
            {
                return EExecutionStatus.Cancelled;
            }

            //count the switch as error (else-clause) if write is not successful or write successfull but with errorMessage set
            bool l_IsError = !l_IsSuccess || l_IsSuccessWithErrors || a_ParameterTreeNode.treeItemParameter.errorMessage != null;

            // WriteSuccessful is set before the post-write delay so it reflects the raw write
            // outcome even if the delay is cancelled.
            a_ExecutionConfigureParameter.WriteSuccessful = !l_IsError;

            // The delay is skipped for SuccessWithErrors or DifferingValues results and when
            // PostWriteDelay is 0; Task.Run(...).Result blocks this thread until TaskDelay
            // finishes.
            if (!l_IsSuccessWithErrors && CurrentConfigurationParameterItem.PostWriteDelay != 0)
            {
                var l_Time = DateTime.Now;
                bool l_PostWriteDelayResult = Task.Run(async () =>
                {
                    return await TaskDelay(CurrentConfigurationParameterItem.PostWriteDelay);
                }).Result;
                var l_Duration = DateTime.Now - l_Time;
                // Stores the measured wall-clock wait in milliseconds, which can differ from
                // PostWriteDelay.
                a_ExecutionConfigureParameter.TimeWaited = l_Duration.TotalMilliseconds;

                // A false result from TaskDelay is treated as a cancel and skips the evaluation
                // below.
                if (!l_PostWriteDelayResult)
                {
                    return EExecutionStatus.Cancelled;
                }
            }

            EExecutionStatus l_Status;

            // Failed write with checkWriteSuccess set: an IgnoreErrors entry of type
            // Config_WriteError downgrades the result to SuccessWithErrors, merged into the
            // status; without it the status is overwritten with Error.
            if (l_IsError && CurrentConfigurationParameterItem.checkWriteSuccess)
            {
                a_ExecutionConfigureParameter.WriteSuccessful = false;
                if (a_ExecutionConfigureParameter.ConfigurationParameterItem.IgnoreErrors.Any(e => e.IgnoreErrorType == CIgnoreError.EIgnoreErrorType.Config_WriteError))
                {
                    l_Status = EExecutionStatus.SuccessWithErrors;
                    a_ExecutionConfigureParameter.ExecutionStatus = a_ExecutionConfigureParameter.ExecutionStatus.Merge(EExecutionStatus.SuccessWithErrors);

                    addLog_Warning_ParameterWrite(a_ExecutionConfigureParameter);
                }
                else
                {
                    l_Status = EExecutionStatus.Error;
                    a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                    addLog_Error_ParameterWrite(a_ExecutionConfigureParameter);
                }
            }
            else if (l_IsSuccess && !l_IsSuccessWithErrors && a_ParameterTreeNode.treeItemParameter.errorMessage == null && !CurrentConfigurationParameterItem.checkWriteSuccess)
            {
                // Reached only for a clean write (OK, no errorMessage) while checkWriteSuccess is
                // false, which is logged as success where a failure was expected.
                // Config_CheckWriteSuccessError in IgnoreErrors turns this into a merged Warning;
                // otherwise the status becomes Error.
                if (a_ExecutionConfigureParameter.ConfigurationParameterItem.IgnoreErrors.Any(e => 
                e.IgnoreErrorType == CIgnoreError.EIgnoreErrorType.Config_CheckWriteSuccessError))
                {
                    addLog_Error_ParameterWriteSuccessExpectedFail(a_ExecutionConfigureParameter, ELogLevel.WARNING);
                    l_Status = EExecutionStatus.Warning;
                    a_ExecutionConfigureParameter.ExecutionStatus = a_ExecutionConfigureParameter.ExecutionStatus.Merge(EExecutionStatus.Warning);
                }
                else
                {
                    addLog_Error_ParameterWriteSuccessExpectedFail(a_ExecutionConfigureParameter, ELogLevel.ERROR);
                    l_Status = EExecutionStatus.Error;
                    a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                }
            }
            else
            {
                // The remaining cases are a clean write with checkWriteSuccess set, or a failed
                // write with checkWriteSuccess not set; both continue to optional read-back.
                if (WaitIfPausedAndCheckIfCancelled(a_ExecutionConfigureParameter, EControlUnitRunningStatus.Paused))
                {
                    return EExecutionStatus.Cancelled;
                }

                // With verifyRead the value is read back and compared; without it the parameter is
                // counted as Success merged into its existing status.
                if (CurrentConfigurationParameterItem.verifyRead)
                {
                    var l_AsyncCommunicationResult = new CCommunicationHelper(TestEnvironmentProvider).ReadParameters(new[] { a_ParameterTreeNode });
                    l_Status = readConfigureValueCallback(a_ExecutionConfigureParameter, a_ParameterTreeNode, l_AsyncCommunicationResult);
                }
                else
                {
                    l_Status = EExecutionStatus.Success;
                    a_ExecutionConfigureParameter.ExecutionStatus = a_ExecutionConfigureParameter.ExecutionStatus.Merge(EExecutionStatus.Success);
                }
            }

            return l_Status;
        }

        #region Read Functionality

        /// <summary>
        /// Checks the read-back after a write. A read counts as failed only when the result is
        /// neither OK nor SuccessWithErrors and the node also has an errorMessage; a bad result
        /// without an errorMessage falls through to the value comparison.
        /// </summary>
        private EExecutionStatus readConfigureValueCallback(CExecutionConfigureParameter a_ExecutionConfigureParameter, IBaseTreeNode a_ParameterTreeNode,
            CAsyncCommunicationResult a_AsyncCommunicationResult)
        {
            if (a_AsyncCommunicationResult.Result != AsyncCommResult.OK
                    && a_AsyncCommunicationResult.Result != AsyncCommResult.SuccessWithErrors && a_ParameterTreeNode.treeItemParameter.errorMessage != null)
            {
                // The ignore type checked for a failed read is Config_WriteError; if present the
                // read failure becomes a Warning instead of an Error.
                if (a_ExecutionConfigureParameter.ConfigurationParameterItem.IgnoreErrors.Any(e => e.IgnoreErrorType == CIgnoreError.EIgnoreErrorType.Config_WriteError))
                {
                    addLog_Error_ParameterRead(a_ExecutionConfigureParameter, ELogLevel.WARNING);
                    a_ExecutionConfigureParameter.ExecutionStatus = a_ExecutionConfigureParameter.ExecutionStatus.Merge(EExecutionStatus.Warning);
                    // canParameterError's return value is ignored here; the method returns Warning
                    // either way.
                    canParameterError(a_ExecutionConfigureParameter);
                    return EExecutionStatus.Warning;
                }
                else
                {
                    addLog_Error_ParameterRead(a_ExecutionConfigureParameter, ELogLevel.ERROR);
                    a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                    canParameterError(a_ExecutionConfigureParameter);
                    return EExecutionStatus.Error;
                }
            }

            // Both sides are parsed with invariant culture and NumberStyles.Any, so a value that
            // only differs in formatting counts as equal. A read-back value or a configured raw
            // value that is not numeric is compared as text instead.
            if (!(double.TryParse(a_ParameterTreeNode.treeItemParameter.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var l_ReadValue) &&
                  double.TryParse(CurrentConfigurationParameterItem.rawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var l_ConfiguredValue)
                    ? l_ReadValue == l_ConfiguredValue
                    : a_ParameterTreeNode.treeItemParameter.Value == CurrentConfigurationParameterItem.rawValue))
            {
                // Example: read-back "1,000" against raw "1000" both parse to 1000 under invariant
                // culture with NumberStyles.Any, so they match; read-back "5" against "6" reaches
                // this error.
                addLog_Error_WriteOverwrittenByDevice(a_ExecutionConfigureParameter);
                a_ExecutionConfigureParameter.ExecutionStatus = EExecutionStatus.Error;
                canParameterError(a_ExecutionConfigureParameter);
                return EExecutionStatus.Error;
            }

            // Success is merged rather than assigned so an earlier Error or Warning on the
            // parameter is not lost.
            a_ExecutionConfigureParameter.ExecutionStatus = a_ExecutionConfigureParameter.ExecutionStatus.Merge(EExecutionStatus.Success);

            return EExecutionStatus.Success;
        }
        #endregion Read Functionality

        #endregion ExecuteConfigureParameter

        #region Logging

        /// <summary>
        /// Logs that the value read back differs from the configured one. The tree node is looked
        /// up again only as a guard; if it is missing, a parameter-not-found entry is logged
        /// instead. The entry carries language key names as strings for expected values, actual
        /// values, title and message.
        /// </summary>
        protected void addLog_Error_WriteOverwrittenByDevice(CExecutionConfigureParameter a_ExecutionParameter)
        {
            var l_ParameterTreeNode = GetTreeNode(a_ExecutionParameter);
            if (l_ParameterTreeNode == null)
            {
                addLog_Error_ParameterNotFound(a_ExecutionParameter);
                return;
            }

            a_ExecutionParameter.LogEntries.Add(new CLogEntryConfigParameter(ELogLevel.ERROR, DateTime.Now, a_ExecutionParameter,
                                                                       ELogLanguageKeys.LogExpectedValues.ToString(), ELogLanguageKeys.LogActualValues.ToString(),
                                                                       ELogLanguageKeys.LogTitle_Error_ParameterWriteOverwrittenByDevice.ToString(), 
                                                                       ELogLanguageKeys.LogMessage_Error_ParameterWriteOverwrittenByDevice.ToString()));
        }

        #endregion Logging
    }
}
