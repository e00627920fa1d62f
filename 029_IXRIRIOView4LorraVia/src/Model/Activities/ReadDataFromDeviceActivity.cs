using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    /// <summary>
    /// A class for Renvirex controller export activities that read all parameters
    /// from the Renvirex controller.
    /// </summary>
    public class ReadDataFromDeviceActivity : ExportActivity
    {
        /// <summary>
        /// The <see cref="IDeviceCommunicationService"/>.
        /// </summary>
        private IDeviceCommunicationService m_deviceCommunicationService;

        /// <summary>
        /// The <see cref="Thread"/> synchronization object.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Initializes the <see cref="ReadDataFromDeviceActivity"/> instance using
        /// the given parameter.
        /// </summary>
        /// <param name="a_dataManagerService"> The <see cref="IDataManagerService"/>-Instance to use.</param>
        /// <param name="a_trovisViewModuleService"> The <see cref="ITrovisViewModuleService"/>-Instance to use.</param>
        /// <param name="a_deviceCommunicationService"> The <see cref="IDeviceCommunicationService"/>-Instance to use.</param>
        public ReadDataFromDeviceActivity(IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService) : 
            base(a_dataManagerService, a_trovisViewModuleService, 
                LorraViaResources.LanguageManager.getString("ReadDataFromDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService ??
                throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
        }

        /// <summary>
        /// Does the actual work by reading the entire device from the connected device.
        /// </summary>
        protected override void doWork()
        {
            // The whole device is read asynchronously; the callback records any failure and then
            // releases the wait.
            m_deviceCommunicationService.BeginReadDevice((a_successFlag, a_errorMessage) =>
            {
                if (!a_successFlag)
                {
                    // The service message is preferred; the localized text is used when it gives
                    // none.
                    this.setError(a_errorMessage ?? 
                        LorraViaResources.LanguageManager.getString("ReadingParametersFromDeviceFailed"));
                }

                // Set on both paths, otherwise WaitOne below blocks forever.
                m_autoResetEvent.Set();
            });

            // Blocks until the read completes so the next step sees the device values.
            m_autoResetEvent.WaitOne();
        }

        /// <summary>
        /// Handles the <see cref="DatabaseBasis.languageChangedEvent"/> by updating the
        /// activity's name if necessary.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            this.name = LorraViaResources.LanguageManager.getString("ReadDataFromDeviceActivityName");
        }
    }
}
