using System.Threading;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// Logs the validation state. When the record has an error, warning or message, it blocks the
    /// worker thread until the user confirms with no error left, or the activity is cancelled.
    /// </summary>
    public class ValidateDataActivity : ExportActivity
    {
        private AutoResetEvent m_autoResetEvent;
        private RenvirexExportDataRecordProtocol m_protocol;

        public bool IsUserConfirmationRequired { get; private set; }

        public ValidateDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ValidateDataActivityName"))
        {
        }

        protected override void doWork()
        {
            var z_renvirexDataRecord = (RenvirexExportDataRecord)DataManagerService.DataRecord;
            m_protocol = z_renvirexDataRecord.Protocol;

            m_protocol.LogSectionBegin("Validating data record items ...");
            m_protocol.LogDataRecordItems(z_renvirexDataRecord.SourceItems);
            m_protocol.logEmptyLine();
            m_protocol.logLine("StatusInfo objects of all SOURCE data record items:");
            m_protocol.logLine("---------------------------------------------------");
            m_protocol.LogDataRecordItemsStatusInfoObjects(z_renvirexDataRecord.SourceItems);
            m_protocol.logLine("---------------------------------------------------");
            m_protocol.logEmptyLine();

            // An AutoResetEvent stays signaled until the next WaitOne, so a confirmation arriving
            // before the wait is not lost.
            m_autoResetEvent = new AutoResetEvent(false);

            // Each status refresh wakes the loop so it re-evaluates HasError.
            z_renvirexDataRecord.StatusInfoInvalidated += (_, _) =>
            {
                // signal the worker thread to continue execution after the data record information has been updated
                m_autoResetEvent.Set();
            };

            if (z_renvirexDataRecord.HasError || z_renvirexDataRecord.HasWarning || z_renvirexDataRecord.HasMessage)
            {
                IsUserConfirmationRequired = true;

                // Confirmation alone does not end the wait while HasError is true, so only
                // warnings and messages can be confirmed away. A cancel ends it in every case.
                while ((z_renvirexDataRecord.HasError || IsUserConfirmationRequired) && !isCancelled && !IsCancelledByUserInteraction)
                {
                    // wait until the worker thread is signaled; repeat the loop if the validation still has an error or warning and the user has not confirmed the proceeding in the ui
                    m_autoResetEvent.WaitOne();
                }
            }

            if (IsCancelledByUserInteraction)
            {
                // Only a cancel through IsCancelledByUserInteraction sets this error here.
                // isCancelled alone does not.
                setError("Abbruch durch Benutzer!");
                m_protocol.logLine($"UserInteraction: '{nameof(ValidateDataActivity)}' cancelled");
            }

            m_protocol.logEmptyLine();
            m_protocol.logLine("StatusInfo objects of all EXPORT data record items:");
            m_protocol.logLine("---------------------------------------------------");
            m_protocol.LogDataRecordItemsStatusInfoObjects(z_renvirexDataRecord.ExportItems);
            m_protocol.logLine("---------------------------------------------------");
            m_protocol.logEmptyLine();

            m_protocol.LogSectionEnd();
        }

        /// <summary>
        /// Setting the flag also wakes the waiting loop. The null check covers a cancel before
        /// doWork has created the event.
        /// </summary>
        public override bool IsCancelledByUserInteraction
        {
            get => base.IsCancelledByUserInteraction;
            set
            {
                base.IsCancelledByUserInteraction = value;
                m_autoResetEvent?.Set(); // resume exeuction of the current "doWork" thread to exit
            }
        }

        protected override void OnLanguageChanged()
        {
            name = LorraViaResources.LanguageManager.getString("ValidateDataActivityName");
        }

        /// <summary>
        /// Clears the confirmation flag and wakes the loop, which proceeds only if the record has
        /// no error at that moment.
        /// </summary>
        public void ConfirmProceeding()
        {
            IsUserConfirmationRequired = false;
            m_autoResetEvent.Set(); // signal the worker thread to continue execution and check whether the validation still has an error or warning
            m_protocol.LogUserInteraction($"'{nameof(ValidateDataActivity)}' proceeding confirmed");
        }
    }
}
