/*
 * Resets a device to its delivery state using reset parameters from the mapping file, but only
 * while the device's operating hours counter is within the first entry's limit. Each asynchronous
 * call to the communication service is made blocking: its callback signals an AutoResetEvent, and
 * the calling thread waits on that event. GetTreeNodes maps each mapping entry to a tree node.
 * Entries whose usage is "Reset" are edited or written to the device, and a "ResetState" entry, if
 * one exists, is polled until it stops reporting active. Exceptions inside the try block become
 * one localized error, and the automated message box provider is switched off in every such case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.TrovisERPExporterAddOn.Model.TypeExtensions;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

public class ResetDeviceToDeliveryStateActivity : ExportActivity
{
    private readonly IDeviceCommunicationService m_deviceCommunicationService;
    /// <summary>
    /// Shared by the write callbacks and ReadParameterValue, so only one of these waits may be
    /// pending at a time; as an auto-reset event, each Set releases one WaitOne.
    /// </summary>
    private readonly AutoResetEvent m_autoResetEvent = new(false);
    public ResetDeviceToDeliveryStateActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ResetDeviceToDeliveryStateActivityName"))
    {
        m_deviceCommunicationService = a_deviceCommunicationService;
    }

    /// <summary>
    /// Usage values that the mapping file assigns to entries: "Reset" marks a parameter that
    /// triggers the reset, "ResetState" marks a status parameter to poll, and "1" is the status
    /// value meaning the reset is still running.
    /// </summary>
    private const string RESET_USAGE = "Reset";
    private const string RESET_STATE_USAGE = "ResetState";
    private const string RESET_IS_ACTIVE = "1";

    [SuppressMessage(category: "Style", checkId: "IDE0062:Make local function \'static\'")]
    protected override void doWork()
    {
        // In online mode the activity stops with an error before the try block, so the message box
        // provider is neither activated nor deactivated.
        if (m_deviceCommunicationService.IsOnline())
        {
            setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("TrovisViewEnterdOnlineModeError"));
            return;
        }

        try
        {
            // If the record is not this type, the cast throws, and the catch below turns that into
            // the failure error.
            var dataRecord = (TrovisERPExporterDataRecord)DataManagerService.DataRecord;

            var protocol = dataRecord.Protocol;
            protocol.LogSectionBegin(sectionName: "Reset device data ...");

            var mappingData = DataManagerService.DataRecord.ExportMappingFile
                .GetActivitySpecificMappingData<ResetDeviceToDeliveryStateActivityMappingData>(
                    a_trovisViewModuleVersion: DataManagerService.DataRecord.TrovisViewModuleVersion);
            // Must come before any device edit, which may raise message boxes; the finally block
            // switches the provider off again.
            TrovisViewModuleService.ActivateAutomatedMessageBoxProvider();

            // Single throws if there is no "operatingHoursCounter" item or more than one, and
            // int.Parse throws on a non-numeric id; either way the catch reports the failure.
            var operatingHoursCounterId = int.Parse(s: DataManagerService
                .DataRecord.SourceItems
                .Single(a_dataRecordItem => a_dataRecordItem.ERPPropertyName == "operatingHoursCounter")
                .TrovisViewParameterId);

            // The counter's current value is only known after the read below fills
            // treeItemParameter.Value.
            var operatingHoursTreeNode = TrovisViewModuleService.Database.getSapExportSuitableTreeNode(operatingHoursCounterId);

            var beginReadTreeNodesAutoResetEvent = new AutoResetEvent(initialState: false);
            m_deviceCommunicationService.BeginReadTreeNodes(
                a_treeNodes: [operatingHoursTreeNode],
                a_callback: (a_successFlag,
                    a_errorMessage) =>
                {
                    if (!a_successFlag)
                        setError(error: a_errorMessage ??
                                        TrovisERPExporterAddOnResources.LanguageManager.getString("ReadingParametersFailed"));

                    beginReadTreeNodesAutoResetEvent.Set();
                });
            // Blocks until the read callback has run; if the read failed, the callback has already
            // set an error.
            beginReadTreeNodesAutoResetEvent.WaitOne();

            // Only the first entry's OperatingHoursLimit is used. For example, with a limit of 100
            // and a counter value of 150 the reset is skipped, while a value of 100 goes ahead.
            var firmwareDependentResetInformationValue = mappingData.FirmwareDependentResetInfo.FirstOrDefault();

            // No entries at all means the device type has no reset support; this sets a message,
            // not an error.
            if (mappingData.FirmwareDependentResetInfo.Count <= 0)
            {
                message = TrovisERPExporterAddOnResources.LanguageManager.getString("ResetForDeviceNotSupported");
                protocol.logLine(text: "The activity 'ResetDeviceToDeliveryStateActivity' was skipped. No Reset information for this device type.");
            }
            else if (firmwareDependentResetInformationValue != null &&
                     long.Parse(s: operatingHoursTreeNode.treeItemParameter.Value) > firmwareDependentResetInformationValue.OperatingHoursLimit)
                protocol.logLine(text: $"The activity 'ResetDeviceToDeliveryStateActivity' was skipped. The limit of the operating hours counter has been exceeded.");
            else
            {
                // Entries without a usable parameter id or tree node are left out, and an error is
                // set for each one.
                var treeNodesWithData = GetTreeNodes(a_resetInformation: mappingData.FirmwareDependentResetInfo);

                foreach (KeyValuePair<IBaseTreeNode, ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation>
                             treeNodeAndData in treeNodesWithData)
                {
                    IBaseTreeNode treeNode = treeNodeAndData.Key;
                    ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation
                        resetInformation = treeNodeAndData.Value;

                    // Only "Reset" entries trigger work; the "ResetState" entry is handled inside
                    // each reset pass.
                    if (resetInformation.UsageValue != RESET_USAGE)
                        continue;

                    // Action parameters are reset by running their edit on the dispatcher thread;
                    // nothing here waits for a callback from that edit.
                    if (treeNode.treeItemParameter.actionFlag)
                    {
                        TrovisViewModuleService.InvokeInDispatcherThread(() => { ((CBaseParameter)treeNode.treeItemParameter).edit(treeNode, new List<IDelayedOperation>()); });

                        protocol.logLine(text: $"Reset device via doEdit-Action on treenode with id '{treeNode.id}'.");
                    }
                    else
                    {
                        // Writes the node's current value to the device; the callback sets an
                        // error on failure and always releases the wait below.
                        m_deviceCommunicationService.BeginWriteTreeNodes(
                            a_treeNodes:
                            [
                                treeNode
                            ],
                            a_callback: (a_successFlag,
                                a_errorMessage) =>
                            {
                                if (!a_successFlag)
                                    setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("WritingParametersToDeviceFailed") + " " + a_errorMessage);
                                
                                protocol.logLine(text: $"Write treenode with id '{treeNode.id}' to reset device.");
                                m_autoResetEvent.Set();
                            });

                        m_autoResetEvent.WaitOne();
                    }

                    // When no "ResetState" entry exists, the default pair has a null Key, and both
                    // polling steps are skipped.
                    var resetStateTreeNodeAndData = treeNodesWithData.FirstOrDefault(item => item.Value.UsageValue == RESET_STATE_USAGE);


                    if (resetStateTreeNodeAndData.Key != null)
                    {
                        string? resetState;

                        do
                        {
                            // Waits before every read, including the first, so a state entry with
                            // a 2000 ms wait time delays each poll by 2 seconds.
                            Thread.Sleep(millisecondsTimeout: resetStateTreeNodeAndData.Value.WaitTimeInMilliseconds);

                            protocol.logLine(
                                text: $"Repeatingly read reset status parameter and wait for '{resetStateTreeNodeAndData.Value.WaitTimeInMilliseconds}' ms.");

                            // Loops while the status reads "1"; any other value, including an
                            // empty string, ends the polling.
                            resetState = ReadParameterValue(a_parameterId: resetStateTreeNodeAndData.Key.treeItemParameter.communicationItem);
                        } while (resetState == RESET_IS_ACTIVE);
                    }

                    // The reset entry's own wait time spaces out consecutive resets.
                    Thread.Sleep(millisecondsTimeout: resetInformation.WaitTimeInMilliseconds);
                    protocol.logLine(text: $"Wait between multiple resets for '{resetInformation.WaitTimeInMilliseconds}' ms before moving on.");

                    // One more status read after the wait; it throws if the device fails to answer
                    // twice.
                    if (resetStateTreeNodeAndData.Key != null)
                        ReadParameterValue(a_parameterId: resetStateTreeNodeAndData.Key.treeItemParameter.communicationItem);
                }
            }

            protocol.LogSectionEnd();
        }
        catch (Exception e)
        {
            // Every exception in the sequence, including parse, lookup and read failures, ends up
            // here as one localized error with the exception message appended.
            setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("ResetDeviceToDeliveryStateFailure") + "\r\n" + e.Message);
        }
        finally
        {
            TrovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
        }
    }

    protected override void OnLanguageChanged()
    {
        // Reloads the display name so it follows the current UI language.
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("ResetDeviceToDeliveryStateActivityName");
    }

    /// <summary>
    /// Reads one parameter by its communication id and blocks until the callback returns. A failed
    /// attempt stores the error message, counts as a retry and waits 5 seconds before the next one.
    /// After two failures the next loop pass throws with the last error message: fail, fail, throw.
    /// </summary>
    private string ReadParameterValue(string a_parameterId)
    {
        var readValue = string.Empty;
        var retryReading = true;
        var retries = 0;

        var errorMessage = string.Empty;

        do
        {
            // Checked before each attempt, so at most two reads are made.
            if (retries >= 2)
                throw new Exception(errorMessage);

            m_deviceCommunicationService.BeginRead(a_parameterId: a_parameterId, a_callback: (a_successFlag, a_readValue, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    errorMessage = a_errorMessage;
                    retries++;
                    // This sleep runs in the callback, before the event is set, so the caller
                    // stays blocked for the delay.
                    Thread.Sleep(millisecondsTimeout: 5000);
                }
                else
                {
                    readValue = a_readValue;
                    retryReading = false;
                }

                // Set on success and on failure alike, so the loop always gets to re-check
                // retryReading.
                m_autoResetEvent.Set();
            });

            m_autoResetEvent.WaitOne();
        } while (retryReading);

        return readValue;
    }

    /// <summary>
    /// Maps each entry's parameter id to its tree node. Entries with a blank id or no matching node
    /// set an error and are skipped, so the result can hold fewer entries than were passed in.
    /// </summary>
    private Dictionary<IBaseTreeNode, ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation> GetTreeNodes(
        List<ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation> a_resetInformation)
    {
        var treeNodes = new Dictionary<IBaseTreeNode, ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation>();

        foreach (var resetInformationEntry in a_resetInformation)
        {
            if (string.IsNullOrWhiteSpace(resetInformationEntry.TV4ParameterId))
            {
                setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                continue;
            }

            // A non-numeric id makes int.Parse throw; the exception reaches the catch in doWork.
            var treeNode = TrovisViewModuleService.Database.getSapExportSuitableTreeNode(int.Parse(s: resetInformationEntry.TV4ParameterId));

            if (treeNode == null)
            {
                setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                continue;
            }

            // Two entries that resolve to the same tree node make Add throw, which also ends in
            // doWork's catch.
            treeNodes.Add(key: treeNode,
                value: resetInformationEntry);
        }

        return treeNodes;
    }
}
