/*
 * Resets a device to its delivery state as one export step, driven by firmware-dependent reset
 * entries that the export mapping file holds for the record's module version. GetTreeNodes
 * resolves each entry to the first visible tree node of its parameter. For each entry whose usage
 * is "Reset", doWork then either runs the node's edit action on the dispatcher thread or writes
 * the node to the device. It then polls the "ResetState" node through ReadParameterValue until the
 * value is no longer "1", and waits the reset entry's own delay. Write and read callbacks hand
 * control back to the worker through one shared AutoResetEvent, so requests go out one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ResetDeviceToDeliveryStateActivity : ExportActivity
    {
        private const string RESET_USAGE = "Reset";
        private const string RESET_STATE_USAGE = "ResetState";
        /// <summary>
        /// This is the status value that means the device is still resetting. Any other value ends
        /// the polling loop, including the empty string that ReadParameterValue returns after three
        /// failed reads.
        /// </summary>
        private const string RESET_IS_ACTIVE = "1";

        /// <summary>
        /// Created unsignaled and shared by the write callback in doWork and the read callback in
        /// ReadParameterValue. Each Set releases one WaitOne, which is why the requests are issued
        /// one at a time.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);
        private IDeviceCommunicationService m_deviceCommunicationService;

        public ResetDeviceToDeliveryStateActivity(IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ResetDeviceToDeliveryStateActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService;
        }

        protected override void doWork()
        {
            try
            {
                // The direct cast throws for any other record type, and the catch below reports
                // that as a reset failure.
                var z_exportDataRecord = (RenvirexExportDataRecord)DataManagerService.DataRecord;
                var z_protocol = z_exportDataRecord.Protocol;
                z_protocol.LogSectionBegin("Reset device data ...");

                var z_mappingData = DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData<
                    ResetDeviceToDeliveryStateActivityMappingData>(DataManagerService.DataRecord.TrovisViewModuleVersion);
                // Switched on before any node is edited or written. The finally block switches it
                // off again on every exit, including exceptions.
                TrovisViewModuleService.ActivateAutomatedMessageBoxProvider();

                // With no reset entries the activity reports a not-supported message instead of an
                // error, and the section is still closed below.
                if (z_mappingData.FirmwareDependentResetInfo.Count <= 0)
                {
                    message = LorraViaResources.LanguageManager.getString("ResetForDeviceNotSupported");
                    z_protocol.logLine($"The activity '{nameof(ResetDeviceToDeliveryStateActivity)}' was skipped. No Reset information for this device type.");
                }
                else
                {
                    // Entries that have no parameter id or no visible tree node are dropped there,
                    // each with an error set, so this loop sees only resolved nodes.
                    var z_resetInformation = GetTreeNodes(z_mappingData.FirmwareDependentResetInfo);

                    foreach (var z_resetPair in z_resetInformation)
                    {
                        var z_treeNode = z_resetPair.Key;
                        var z_resetInfo = z_resetPair.Value;
                        // Only "Reset" entries trigger a reset. A "ResetState" entry is used only
                        // for the status lookup below, and other usages are skipped.
                        if (z_resetInfo.UsageValue != RESET_USAGE)
                        {
                            continue;
                        }

                        // Action parameters are reset by running their edit action on the
                        // dispatcher thread. All other parameters are reset by writing the node to
                        // the device.
                        if (z_treeNode.treeItemParameter.actionFlag)
                        {
                            TrovisViewModuleService.InvokeInDispatcherThread(() =>
                            {
                                ((CBaseParameter)z_treeNode.treeItemParameter).edit(z_treeNode, new List<IDelayedOperation>());
                            });
                            z_protocol.logLine($"Reset device via doEdit-Action on treenode with id '{z_treeNode.id}'.");
                        }
                        else
                        {
                            // A failed write sets an error but still logs and signals, so a
                            // reported failure does not leave the worker blocked, and the steps
                            // after the write still run.
                            m_deviceCommunicationService.BeginWriteTreeNodes(new List<IBaseTreeNode> {z_treeNode},
                                (a_successFlag, a_errorMessage) =>
                                {
                                    if (!a_successFlag)
                                    {
                                        setError(LorraViaResources.LanguageManager.getString("WritingParametersToDeviceFailed") + " " + a_errorMessage);
                                    }

                                    z_protocol.logLine($"Write treenode with id '{z_treeNode.id}' to reset device.");
                                    // signal the worker thread to continue execution
                                    m_autoResetEvent.Set();
                                });

                            m_autoResetEvent.WaitOne();
                        }

                        // This lookup runs again for each reset entry. When nothing matches,
                        // FirstOrDefault returns the default pair, whose Key is null, and the null
                        // checks below rely on that.
                        var z_stateNode = z_resetInformation.FirstOrDefault(a_item => a_item.Value.UsageValue == RESET_STATE_USAGE);
                        if (z_stateNode.Key != null)
                        {
                            // Wait for Reset to actually be carried out on device
                            do
                            {
                                // The loop sleeps before each read, so the first read comes only
                                // after one full delay. For example, with a 500 ms delay and reads
                                // of "1", "1", "0", it sleeps three times, about 1.5 s in all,
                                // before moving on.
                                Thread.Sleep(z_stateNode.Value.WaitTimeInMilliseconds);
                                z_protocol.logLine($"Repeatingly read reset status parameter and wait for '{z_stateNode.Value.WaitTimeInMilliseconds}' ms.");
                            } while (ReadParameterValue(z_stateNode.Key.treeItemParameter.communicationItem) == RESET_IS_ACTIVE);
                        }

                        // Wait for multiple resets in between
                        Thread.Sleep(z_resetInfo.WaitTimeInMilliseconds);
                        z_protocol.logLine($"Wait between multiple resets for '{z_resetInfo.WaitTimeInMilliseconds}' ms before moving on.");

                        if (z_stateNode.Key != null)
                        {
                            // Read the reset status parameter from the device after the operation
                            ReadParameterValue(z_stateNode.Key.treeItemParameter.communicationItem);
                        }
                    }
                }

                // Reached only when no exception occurs. On an exception the section stays open,
                // and the error is the failure text followed by the exception message.
                z_protocol.LogSectionEnd();
            }
            catch (Exception e)
            {
                setError(LorraViaResources.LanguageManager.getString("ResetDeviceToDeliveryStateFailure") + "\r\n" + e.Message);
            }
            finally
            {
                TrovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
            }
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("ResetDeviceToDeliveryStateActivityName");
        }

        /// <summary>
        /// Loops until a read succeeds or the third read fails, waiting 5 s after each failure, and
        /// returns the value of the successful read, or an empty string if reading failed.
        /// </summary>
        private string ReadParameterValue(string a_parameterId)
        {
            string z_readValue = string.Empty;
            bool z_retryReading = true;
            int z_retries = 0;

            do
            {
                m_deviceCommunicationService.BeginRead(a_parameterId, (a_successFlag, a_readValue, a_errorMessage) =>
                {
                    if (!a_successFlag)
                    {
                        // z_retries counts failures. The first two failures set no error; the
                        // third (z_retries 2) sets one and ends the retries.
                        if (z_retries >= 2)
                        {
                            setError(LorraViaResources.LanguageManager.getString("ResetStateReadingFailure") + " " + a_errorMessage);
                            z_retryReading = false;
                        }

                        z_retries++;
                        // The 5 s pause runs inside the callback before Set, so the worker thread
                        // stays blocked through it before the next attempt.
                        Thread.Sleep(5000);
                    }
                    else
                    {
                        z_readValue = a_readValue;
                        z_retryReading = false;
                    }

                    // signal the worker thread to continue execution
                    m_autoResetEvent.Set();
                });

                // One BeginRead is issued per pass. The callback updates the captured locals
                // before calling Set, so the loop condition sees the new z_retryReading.
                m_autoResetEvent.WaitOne();
            } while (z_retryReading);

            return z_readValue;
        }

        private Dictionary<IBaseTreeNode, ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation> GetTreeNodes(List<ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation> a_resetInformation)
        {
            var z_resetTreeNodesWithInformation = new Dictionary<IBaseTreeNode, ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation>();

            foreach (var z_resetInfo in a_resetInformation)
            {
                if (string.IsNullOrWhiteSpace(z_resetInfo.TV4ParameterId))
                {
                    setError(LorraViaResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                    continue;
                }

                // The id must parse as an integer. A non-numeric id makes Convert.ToInt32 throw,
                // and doWork's catch reports that as a reset failure.
                IBaseParameter z_resetParameter = TrovisViewModuleService.Database.currentParameterTable.parameters[Convert.ToInt32(z_resetInfo.TV4ParameterId)];

                // Get tree items/nodes based on visibility of parameters
                var z_resetTreeNode = TrovisViewModuleService.Database.currentTreeTable.getParameterTreeNodes(z_resetParameter).Where(a_treeNode => a_treeNode.isItemVisible)
                    .FirstOrDefault();

                if (z_resetTreeNode == null)
                {
                    setError(LorraViaResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                    continue;
                }

                // Add throws if the node is already present, so two entries that resolve to the
                // same visible node end in doWork's catch.
                z_resetTreeNodesWithInformation.Add(z_resetTreeNode, z_resetInfo);
            }

            return z_resetTreeNodesWithInformation;
        }
    }
}
