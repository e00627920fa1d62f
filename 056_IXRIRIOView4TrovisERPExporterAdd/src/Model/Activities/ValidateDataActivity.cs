/*
 * Logs the source items and their status, then, if the record has an error, a warning or a
 * message, blocks the worker thread until the user acts. The wait sleeps on an AutoResetEvent that
 * is woken by three sources: the record's StatusInfoInvalidated event, ConfirmProceeding, and the
 * IsCancelledByUserInteraction setter. After each wake-up the loop checks its condition again.
 * Finally, the status of the export items is logged.
 */
using System.Threading;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;
using IXRIRIO.View4.TrovisERPExporterAddOn.Services;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.Activities;

/// <summary>
/// Activity that checks if the value of each <see cref="TrovisERPExporterDataRecordItem"/> is valid and applies status codes for invalid values.
/// </summary>
public class ValidateDataActivity : ExportActivity
{
    /// <summary>
    /// Created in doWork; until then, the null-conditional calls make the cancel setter do nothing,
    /// while ConfirmProceeding's null-forgiving call would throw.
    /// </summary>
    private AutoResetEvent? m_autoResetEvent;
    private TrovisERPExporterDataRecordProtocol? m_protocol;
    /// <summary>
    /// True while the thread waits for the user; ConfirmProceeding clears it.
    /// </summary>
    public bool IsUserConfirmationRequired { get; private set; }

    public ValidateDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
        : base(a_dataManagerService, a_trovisViewModuleService, TrovisERPExporterAddOnResources.LanguageManager.getString("ValidateDataActivityName"))
    {

    }

    protected override void doWork()
    {
        var dataRecord = (TrovisERPExporterDataRecord)DataManagerService.DataRecord;

        m_protocol = dataRecord.Protocol;
        m_protocol.LogSectionBegin(sectionName: "Validating data record items ...");

        m_protocol.LogDataRecordItems(items: dataRecord.SourceItems);
        m_protocol.logEmptyLine();
        
        m_protocol.logLine(text: "StatusInfo objects of all SOURCE data record items:");
        m_protocol.logLine(text: "---------------------------------------------------");
        m_protocol.LogDataRecordItemsStatusInfoObjects(items: dataRecord.SourceItems);
        m_protocol.logLine(text: "---------------------------------------------------");

        m_protocol.logEmptyLine();
        
        m_autoResetEvent = new AutoResetEvent(initialState: false);
        // Each status change wakes the wait loop, so clearing the last error can end the wait once
        // confirmation has been given.
        dataRecord.StatusInfoInvalidated += delegate { m_autoResetEvent?.Set(); };

        // A record with no error, warning or message goes on without asking the user.
        if (dataRecord.HasError || dataRecord.HasWarning || dataRecord.HasMessage)
        {
            IsUserConfirmationRequired = true;

            // Confirming alone is not enough while an error remains. The loop only ends when the
            // record is error-free and confirmed, or when the run is cancelled by the system or by
            // the user.
            while ((dataRecord.HasError || IsUserConfirmationRequired) && !isCancelled && !IsCancelledByUserInteraction)
                m_autoResetEvent!.WaitOne();
        }

        // A user cancel ends the activity with an error, but the export items are still logged
        // below.
        if (IsCancelledByUserInteraction)
        {
            setError(error: TrovisERPExporterAddOnResources.LanguageManager.getString("CancelledByUser"));
            m_protocol.logLine(text: "UserInteraction: 'ValidateDataActivity' cancelled");
        }

        m_protocol.logEmptyLine();
        m_protocol.logLine(text: "StatusInfo objects of all EXPORT data record items:");
        m_protocol.logLine(text: "---------------------------------------------------");
        m_protocol.LogDataRecordItemsStatusInfoObjects(items: dataRecord.ExportItems);
        m_protocol.logLine(text: "---------------------------------------------------");

        m_protocol.logEmptyLine();
        m_protocol.LogSectionEnd();
    }

    /// <summary>
    /// The setter also wakes the wait loop, so a cancel takes effect at once rather than at the
    /// next status change.
    /// </summary>
    public override bool IsCancelledByUserInteraction
    {
        get => base.IsCancelledByUserInteraction;
        set
        {
            base.IsCancelledByUserInteraction = value;
            m_autoResetEvent?.Set();
        }
    }

    protected override void OnLanguageChanged()
    {
        name = TrovisERPExporterAddOnResources.LanguageManager.getString("ValidateDataActivityName");
    }

    /// <summary>
    /// Called from outside the worker thread to let a waiting validation go on; if errors remain,
    /// the loop waits again.
    /// </summary>
    public void ConfirmProceeding()
    {
        IsUserConfirmationRequired = false;
        // Throws if called before doWork has created the event.
        m_autoResetEvent!.Set();

        m_protocol!.LogUserInteraction(a_message: "'ValidateDataActivity' proceeding confirmed");
    }
}
