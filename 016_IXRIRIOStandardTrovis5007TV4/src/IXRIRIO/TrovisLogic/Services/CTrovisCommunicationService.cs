/*
 * Reads single device parameters as tasks through a communication adapter that is fetched from the
 * application info on first use, and reports online mode through the remote control set up by the
 * base class. ReadParameterAsync attaches result and error handlers filtered by parameter id,
 * starts the read, waits on a pool thread until one handler signals, then detaches them and throws
 * if error text came back. Dispose releases the adapter only if it was ever created.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisLogic.Services
{
    /// <summary>
    /// Service used to comunicate with the device.
    /// </summary>
    public class CTrovisCommunicationService : CTrovisServiceBase, 
                                               IDisposable, 
                                               ITrovisCommunicationService
    {
        private Lazy<IEasyCommunicationAdapter> m_lazyEasyCommunicationAdapter;

        #region Constructor

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="a_applicationInfo">The application information.</param>
        public CTrovisCommunicationService(IApplicationInfo a_applicationInfo) : base(a_applicationInfo)
        {
            // The lookup runs on the first access to Value, not here, so constructing the service
            // does not touch the adapter.
            m_lazyEasyCommunicationAdapter = new Lazy<IEasyCommunicationAdapter>(() => (IEasyCommunicationAdapter)this.applicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Checking IsValueCreated keeps Dispose from creating the adapter only to dispose it;
            // the null-conditional covers a lookup that yielded null.
            if(m_lazyEasyCommunicationAdapter.IsValueCreated)
            {
                m_lazyEasyCommunicationAdapter.Value?.Dispose();
            }
        }

        #endregion

        #region ITrovisCommunicationService Implementations

        /// <summary>
        /// Gets the state of the if online mode is active.
        /// </summary>
        public bool IsOnlineModeActive
        {
            get
            {
                return this.applicationRemoteControl.isOnlineMode;
            }
        }

        /// <summary>
        /// Reads the value of a parameter from the device.
        /// </summary>
        public Task<string> ReadParameterAsync(string a_parameterId)
        {
            return Task.Run(
                    (() => 
                    {
                        String paramValue = string.Empty;
                        String errorMessage = string.Empty;
                        AutoResetEvent readAsyncAutoResetEvent = new AutoResetEvent(false);
                        // Both handlers compare e.item with the requested id, so events for other
                        // parameters on the same adapter are ignored and do not release this wait.
                        ErrorEventHandler errorResultEventHandler = (sender, e) =>
                            {
                                if(e.item == a_parameterId)
                                {
                                    errorMessage = e.error;
                                    readAsyncAutoResetEvent.Set();
                                }
                            };

                        ReadResultEventHandler readResultEventHandler = (sender, e) =>
                            {
                                if(e.item == a_parameterId)
                                {
                                    paramValue = e.Value;
                                    readAsyncAutoResetEvent.Set();
                                }
                            };

                        // Handlers are attached before readAsync is called, so a reply raised
                        // immediately is not lost; the AutoResetEvent stays signaled until WaitOne
                        // consumes it.
                        m_lazyEasyCommunicationAdapter.Value.errorResultEvent += errorResultEventHandler;
                        m_lazyEasyCommunicationAdapter.Value.readAsyncResultEvent += readResultEventHandler;
                        try
                        {
                            m_lazyEasyCommunicationAdapter.Value.readAsync(a_parameterId);
                            readAsyncAutoResetEvent.WaitOne();
                        }
                        finally
                        {
                            // Detaching in finally keeps handlers from piling up on the shared
                            // adapter even when readAsync throws.
                            m_lazyEasyCommunicationAdapter.Value.errorResultEvent -= errorResultEventHandler;
                            m_lazyEasyCommunicationAdapter.Value.readAsyncResultEvent -= readResultEventHandler;
                        }

                        // Error text that is empty or only whitespace does not throw, so the
                        // method returns paramValue, which is still an empty string if no read
                        // result arrived.
                        if(!string.IsNullOrWhiteSpace(errorMessage))
                        {
                            throw new Exception(errorMessage);
                        }

                        return paramValue;
                    })
                );

        }

        #endregion
    }
}
