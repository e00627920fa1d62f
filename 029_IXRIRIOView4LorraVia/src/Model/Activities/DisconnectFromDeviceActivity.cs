using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for Renvirex controller export activities that disconnect from the Renvirex controller.
    /// </summary>
    public class DisconnectFromDeviceActivity: ExportActivity
    {
        /// <summary>
        /// The <see cref="IDeviceCommunicationService"/>.
        /// </summary>
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// Initializes the <see cref="DisconnectFromDeviceActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        /// <param name="a_deviceCommunicationService"> The <see cref="IDeviceCommunicationService"/>-Instance to use.</param>
        public DisconnectFromDeviceActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
             IDeviceCommunicationService a_deviceCommunicationService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("DisconnectFromDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ??
                throw new ArgumentNullException("The IDeviceCommunicationService argument may not be null!");

        }

        /// <summary>
        /// Does the actual work by disconnecting from the Renvirex controller.
        /// </summary>
        protected override void doWork()
        {
            // The call returns without waiting; an error reported by the callback may be set after
            // doWork has returned.
            m_deviceCommunicationService.BeginDisconnectFromDevice((a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    this.setError(a_errorMessage ?? LorraViaResources.LanguageManager.getString("DisconnectFromDeviceFailure"));
                }
            });
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("DisconnectFromDeviceActivityName");
        }
    }
}
