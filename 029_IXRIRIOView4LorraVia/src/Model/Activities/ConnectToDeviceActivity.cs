using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model.TypeExtensions;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Linq;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for Renvirex controller export activities that connect to the Renvirex controller.
    /// </summary>
    public class ConnectToDeviceActivity : ExportActivity
    {
        /// <summary>
        /// The <see cref="IDeviceCommunicationService"/>.
        /// </summary>
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// A switch to indeicate whether a version conversion has been detected
        /// durint the connect opertion or not..
        /// </summary>
        private Boolean m_isVersionConversionDetected;
        
        /// <summary>
        /// Initializes the <see cref="ConnectToDeviceActivity"/> instance using the
        /// given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        /// <param name="a_deviceCommunicationService"> The <see cref="IDeviceCommunicationService"/>-Instance to use.</param>
        public ConnectToDeviceActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("ConnectToDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ?? 
                throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");
        }

        /// <summary>
        /// Handles the <see cref="ITrovisViewModuleService.VersionConverted"/> event 
        /// by remembering that a version conversion has been detected.
        /// </summary>
        /// <param name="sender"> The event's sender. </param>
        /// <param name="e"> The event parameter. </param>
        private void TrovisViewModuleService_VersionConverted(object sender, EventArgs e)
        {
            // Raised while connecting; it only records the fact, which doWork checks after the
            // connection completes.
            m_isVersionConversionDetected = true;
        }

        /// <summary>
        /// Does the actual work by connecting to the Renvirex controller.
        /// </summary>
        protected override void doWork()
        {
            // Subscribed before connecting so a conversion raised during the connect is not
            // missed. The flag is reset first, so a value left from an earlier run does not carry
            // into the next.
            m_isVersionConversionDetected = false;
            TrovisViewModuleService.VersionConverted += TrovisViewModuleService_VersionConverted;

            AutoResetEvent beginConnectToDeviceAutoResetEvent = new AutoResetEvent(false);

            // The callback records errors and then releases the wait below.
            m_deviceCommunicationService.BeginConnectToDevice((a_successFlag, a_errorMessage) =>
                {
                    if (!a_successFlag)
                    {
                        this.setError(a_errorMessage ?? 
                            LorraViaResources.LanguageManager.getString("ConnectToDeviceFailure"));
                    }

                    beginConnectToDeviceAutoResetEvent.Set();
                });

            // Blocks until the connection attempt has finished and any conversion event has fired.
            beginConnectToDeviceAutoResetEvent.WaitOne();

            // When a conversion was detected the step fails when the read fails or the read
            // firmware differs from the record value.
            if (m_isVersionConversionDetected)
            {
                // Single requires exactly one item with id "FIRMWARE"; its TrovisView parameter id
                // must be numeric.
                RenvirexExportDataRecordItem firmwareDataRecordItem =
                    this.DataManagerService.DataRecord.SourceItems.Single(a_dataRecordItem => a_dataRecordItem.OracleParameterId == "FIRMWARE");
                int tb4ParameterId = Int32.Parse(firmwareDataRecordItem.TrovisViewParameterId);
                IBaseTreeNode firmwareTreeNode = TrovisViewModuleService.Database.getSapExportSuitableTreeNode(tb4ParameterId);

                AutoResetEvent beginReadTreeNodesAutoResetEvent = new AutoResetEvent(false);

                // Only the firmware node is read, just enough to show its value in the message.
                m_deviceCommunicationService.BeginReadTreeNodes(new[] { firmwareTreeNode }, (a_successFlag, a_errorMessage) =>
                {
                    if (!a_successFlag)
                    {
                        this.setError(a_errorMessage ?? 
                            LorraViaResources.LanguageManager.getString("ReadingParametersFailed"));
                    }
                    else
                    {
                        // The processed, displayable value is used so the message shows the same
                        // text the user sees.
                        String firmwareTreeNodeValue = firmwareTreeNode.treeItemParameter.getProcessed();

                        if (!String.Equals(firmwareTreeNodeValue, Convert.ToString(firmwareDataRecordItem.OracleParameterValue), StringComparison.Ordinal))
                        {
                            string errorMessage = String.Format(
                                LorraViaResources.LanguageManager.getString("FirmwareVerificationFailed"),
                                firmwareTreeNodeValue, firmwareDataRecordItem.OracleParameterValue);
                     
                            this.setError(errorMessage);
                        }
                    }

                    // Set on every path so the WaitOne below returns.
                    beginReadTreeNodesAutoResetEvent.Set();
                });

                beginReadTreeNodesAutoResetEvent.WaitOne();
            }

            // Unsubscribed so later conversions do not affect a reused instance; an exception
            // above skips this line and leaves the handler attached.
            TrovisViewModuleService.VersionConverted -= TrovisViewModuleService_VersionConverted;
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("ConnectToDeviceActivityName");
        }
    }
}
