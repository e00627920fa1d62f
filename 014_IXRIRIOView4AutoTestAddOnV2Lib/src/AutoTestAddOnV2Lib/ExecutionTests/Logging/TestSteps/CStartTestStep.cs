/*
 * Writes each configured start value into the test environment's parameter tree, one parameter at
 * a time, and records start and end times, status and optional report-portal entries for each. Run
 * walks the parameters and calls executeStartParameter. That method checks the tree node, writes
 * the raw value through CCommunicationHelper, and passes the communication result to
 * writeStartValueCallback, which judges it against checkWriteSuccess and applies any post-action
 * delay. Pause and cancel checks sit between these stages. canParameterError decides whether a
 * logged error ends the parameter or lets it go on. Cancel only unregisters writing parameters as
 * message-box providers.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps
{
    /// <summary>
    /// This class applys a given start parameter to the testenvironment.
    /// </summary>
    public class CStartTestStep : CTestStepBase
    {
        #region Constructors
        public CStartTestStep(CExecutionContainerBase a_ExecutionContainerBase, IEnumerable<CExecutionStartParameter> a_ExecutionParameters) :
            base(a_ExecutionContainerBase,a_ExecutionParameters)
        { }

        #endregion

        #region Properties

        /// <summary>
        /// A direct cast, so this throws if the current parameter's item is not a
        /// CStartParameterItem.
        /// </summary>
        public CStartParameterItem CurrentStartParameterItem => (CStartParameterItem)CurrentExecutionParameter.ParameterItem;

        /// <summary>
        /// Cast is lazy: a parameter item of another type only throws when the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<CStartParameterItem> StartParameterItems => ExecutionParameters.Select(e => e.ParameterItem).Cast<CStartParameterItem>();

        #endregion

        #region Methods

        #region Inherited

        public override EExecutionStatus Run(object a_runConfig = null)
        {
            // Starts as NotRun, so an empty parameter list returns NotRun unchanged.
            EExecutionStatus l_TotalStatus = EExecutionStatus.NotRun;
            // Parameters are visited in the order given by ExecutionParameterIndexComparer.
            foreach (CExecutionStartParameter l_Parameter in ExecutionParameters.LoopMutable(comparer: ExecutionParameterIndexComparer))
            {
                l_Parameter.ParameterStartDateTime = DateTime.Now;

                // Report-portal entries are only created when uploading is enabled and an uploader
                // exists. The finish calls below pair with this start.
                if (TestExecutionControlUnit.UploadDataToReportPortal && TestExecutionControlUnit.ReportPortalUploader != null)
                {
                    TestExecutionControlUnit.ReportPortalUploader.StartExecutionParameter(l_Parameter.ExecutionContainerTest, l_Parameter, ETestStep.Start, TestExecutionControlUnit.UploadRetriesAsReruns);
                }

                EExecutionStatus l_ExecutionStatus = executeStartParameter(l_Parameter);

                // Stores the returned status, replacing any status that executeStartParameter set
                // on the parameter along the way.
                l_Parameter.ExecutionStatus = l_ExecutionStatus;

                //Remove Testable for MessageBox-Provider
                l_Parameter.StartParameterItem.RemoveThisAsMessageBoxProvider(false);

                // On cancel the loop breaks before the total is merged, so the returned total does
                // not include this parameter's status.
                if (WaitIfPausedAndCheckIfCancelled(l_Parameter, EControlUnitRunningStatus.Paused))
                {
                    l_Parameter.ExecutionStatus = l_Parameter.ExecutionStatus.Merge(EExecutionStatus.Cancelled);
                    l_Parameter.ParameterEndDateTime = DateTime.Now;
                    finishParameterInReportPortal(l_Parameter, ETestStep.Start);
                    break;
                }
                // Merges both the returned status and the stored status of this parameter into the
                // running total.
                l_TotalStatus = l_TotalStatus.MergeMultipleExecutionStatus(l_ExecutionStatus, l_Parameter.ExecutionStatus);

                // The end time is set before finishing the report-portal entry so that the entry
                // can use it.
                l_Parameter.ParameterEndDateTime = DateTime.Now;
                finishParameterInReportPortal(l_Parameter, ETestStep.Start);
            }
            return l_TotalStatus;
        }

        public override void Cancel()
        {
            foreach (CExecutionStartParameter l_Parameter in ExecutionParameters.LoopMutable(comparer: ExecutionParameterIndexComparer))
            {
                //Remove Testable for MessageBox-Provider
                if (l_Parameter.ParameterItem is CWritingParameter l_WritingParameterItem)
                {
                    // Unregisters writing parameters so that no message box is still served by
                    // this step after cancellation.
                    l_WritingParameterItem.RemoveThisAsMessageBoxProvider(false);
                }
            }
        }

        #endregion

        #region Private

        private EExecutionStatus executeStartParameter(CExecutionStartParameter a_ExecutionStartParameter)
        {
            // Looks up the tree node that the parameter refers to. All later checks and the write
            // itself use this node.
            IBaseTreeNode l_ParameterTreeNode = GetTreeNode(a_ExecutionStartParameter);

            if (l_ParameterTreeNode == null)
            {
                // A missing node always ends with Error, whatever canParameterError returns,
                // because the write needs the node.
                addLog_Error_ParameterNotFound(a_ExecutionStartParameter);
                a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                canParameterError(a_ExecutionStartParameter);
                return EExecutionStatus.Error;
            }
            else if (!l_ParameterTreeNode.isItemVisible)
            {
                // For an invisible node the error is logged. If canParameterError returns false,
                // the method still goes on and tries the write.
                addLog_ParameterVisible(a_ExecutionStartParameter, ELogLevel.ERROR, CLogEntryParameter.EParameterSource.Start);
                a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                if(canParameterError(a_ExecutionStartParameter))
                    return EExecutionStatus.Error;
            }
            else if (!l_ParameterTreeNode.isItemWriteable ||
                    (l_ParameterTreeNode.isItemLocked && !l_ParameterTreeNode.treeItemParameter.executeFlag))
            {
                // Reached when the node is not writeable, or when it is locked and its parameter
                // has no execute flag.
                addLog_Error_ParameterWrite(a_ExecutionStartParameter);
                a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                if(canParameterError(a_ExecutionStartParameter))
                    return EExecutionStatus.Error;
            }

            // Gives a pause or cancel request a chance to act before anything is written.
            if (WaitIfPausedAndCheckIfCancelled(a_ExecutionStartParameter, EControlUnitRunningStatus.Paused))
                return EExecutionStatus.Cancelled;

            CAsyncCommunicationResult l_AsyncCommunicationResult;
            bool? checkValue;
            bool? checkFLT;

            // Registers this parameter as message-box provider with the data for the current
            // language. Run removes it again after the parameter finishes.
            if (a_ExecutionStartParameter.StartParameterItem.MessageBoxLanguageData != null)
            {
                CMessageBoxModelData l_MessageBoxModelDataForCurrentLanguage = a_ExecutionStartParameter.StartParameterItem.TryGetMessageBoxDataForCurrentLanguage();
                a_ExecutionStartParameter.StartParameterItem.SetThisForMessageBoxProvider(a_ExecutionStartParameter, l_MessageBoxModelDataForCurrentLanguage);
            }

            // Null means no verdict. The HasValue checks below skip a null result.
            checkValue = null;
            checkFLT = null;

            // Emulator IO parameters go through WriteEmulatorParameters; all others go through
            // WriteParameters. Both get the single node and its single raw value.
            if (!a_ExecutionStartParameter.ParameterItem.IsEmulatorIoParameter)
            {
                (l_AsyncCommunicationResult, checkValue, checkFLT) = new CCommunicationHelper(TestEnvironmentProvider, false)
                                        .WriteParameters(new[] { l_ParameterTreeNode },
                                                         new List<string> { a_ExecutionStartParameter.StartParameterItem.rawValue },
                                                         true, true, null);
            }
            else
            {
                (l_AsyncCommunicationResult, checkValue, checkFLT) = new CCommunicationHelper(TestEnvironmentProvider, false)
                                        .WriteEmulatorParameters(new[] { l_ParameterTreeNode },
                                                         new List<string> { a_ExecutionStartParameter.StartParameterItem.rawValue },
                                                         true, true, null);
            }

            //Here the WriteSuccessful will be set in the WriteStartValueCallback

            //If the value was not written successfully, then write set this as default error
            if (checkValue.HasValue && !checkValue.Value)
            {
                // The helper reported that the value check failed.
                addLog_Error_ParameterWrite(a_ExecutionStartParameter);
                a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                if(canParameterError(a_ExecutionStartParameter))
                    return EExecutionStatus.Error;
            }
            if (checkFLT.HasValue && !checkFLT.Value)
            {
                // The helper reported that the FLT check failed. It is logged and handled in the
                // same way as a failed value check.
                addLog_Error_ParameterWrite(a_ExecutionStartParameter);
                a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                if(canParameterError(a_ExecutionStartParameter))
                    return EExecutionStatus.Error;
            }

            // Checks for pause or cancel again after the write, before the result is judged.
            if (WaitIfPausedAndCheckIfCancelled(a_ExecutionStartParameter, EControlUnitRunningStatus.Paused))
                return EExecutionStatus.Cancelled;

            return writeStartValueCallback(a_ExecutionStartParameter, l_ParameterTreeNode, l_AsyncCommunicationResult);
        }

        private EExecutionStatus writeStartValueCallback(CExecutionStartParameter a_ExecutionStartParameter,
                                                  IBaseTreeNode            a_ParameterTreeNode,
                                                  CAsyncCommunicationResult a_AsyncCommunicationResult)
        {
            // A write counts as good when the result is OK or UserAbort and the node has no error
            // message. A bad write is only an error when the item expects success. Otherwise the
            // failure was expected and the code falls through.
            if (!((a_AsyncCommunicationResult.Result == AsyncCommResult.OK || a_AsyncCommunicationResult.Result == AsyncCommResult.UserAbort) &&
                a_ParameterTreeNode.treeItemParameter.errorMessage == null))
            {
                if (a_ExecutionStartParameter.StartParameterItem.checkWriteSuccess)
                {
                    a_ExecutionStartParameter.WriteSuccessful = false;
                    addLog_Error_ParameterWrite(a_ExecutionStartParameter);
                    EExecutionStatus l_Status = a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                    if (canParameterError(a_ExecutionStartParameter))
                        return l_Status;
                }
            }
            else if (a_AsyncCommunicationResult.Result == AsyncCommResult.OK &&
                     a_ParameterTreeNode.treeItemParameter.errorMessage == null &&
                    !a_ExecutionStartParameter.StartParameterItem.checkWriteSuccess)
            {
                // The write succeeded even though the item expected it to fail, so this is logged
                // as an error. A UserAbort with no error message and checkWriteSuccess false
                // matches neither branch and reaches the success path.
                a_ExecutionStartParameter.WriteSuccessful = true;
                addLog_Error_ParameterWriteSuccessExpectedFail(a_ExecutionStartParameter, ELogLevel.ERROR);
                EExecutionStatus l_Status = a_ExecutionStartParameter.ExecutionStatus = EExecutionStatus.Error;
                if (canParameterError(a_ExecutionStartParameter))
                    return l_Status;

            }
            // Reached when there was no error, or when canParameterError let execution go on after
            // one.
            a_ExecutionStartParameter.WriteSuccessful = true;
            if (WaitIfPausedAndCheckIfCancelled(a_ExecutionStartParameter, EControlUnitRunningStatus.Paused))
                return EExecutionStatus.Cancelled;

            // A PostActionDelay of zero skips the wait entirely.
            if (a_ExecutionStartParameter.StartParameterItem.PostActionDelay != 0)
            {
                DateTime l_TimeBeforeDelay = DateTime.Now;
                // Result blocks the current thread until TaskDelay finishes. A false result is
                // treated as a cancellation.
                bool l_TaskStatus = Task.Run(async () => await TaskDelay(a_ExecutionStartParameter.StartParameterItem.PostActionDelay)).Result;
                // Records the time actually waited in milliseconds, measured around the delay. It
                // is stored even when the delay ends in cancellation.
                a_ExecutionStartParameter.TimeWaited = (DateTime.Now - l_TimeBeforeDelay).TotalMilliseconds;
                if (!l_TaskStatus)
                {
                    return EExecutionStatus.Cancelled;
                }
            }

            // Success is reached only after the write was accepted or tolerated and any delay
            // completed.
            return EExecutionStatus.Success;
        }

        #endregion

        #endregion
    }
}
