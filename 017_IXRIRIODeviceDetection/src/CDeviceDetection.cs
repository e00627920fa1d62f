/*
 * Runs a background search over every connection the SSP provider lists, reporting each distinct
 * device and then the end through the two events. Connections are grouped by type, highest
 * propability first. Each group's connections are probed in parallel, and the next group waits for
 * all of them. Dispose detaches the events, sets isDisposed and waits for a running search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IXRIRIO.DeviceDetection
{
	public class CDeviceDetection : IDisposable
	{
        public string unknownVersionText { get; set; }
        public string language { get; private set; }

        public CDeviceDetection(string a_strLanguage) 
		{
			language = a_strLanguage;
		}

		public event EventHandler<CDetectedDeviceInfoEventArgs> deviceDetectedEvent;
		public event EventHandler<CDetectionCompletedEventArgs> detectionCompletedEvent;

		/// <summary>
		/// Returns at once; m_bRunning is set before the task starts, so a Dispose right after this
		/// call still waits.
		/// </summary>
		public void startDetection()
		{
			m_bRunning = true;
			Task.Factory.StartNew(() =>
			{
				try
				{
					// Marks the search thread so a Dispose from a handler running here does not
					// wait on itself.
					s_searchOwner = this;
					IEnumerable<IDeviceConnection> allDeviceConnections = new IDeviceConnection[0];
					CSSPDeviceDetectionBase.init();

					List<IDeviceConnectionProvider> deviceConnectionProviders = new List<IDeviceConnectionProvider>();
					deviceConnectionProviders.Add(new CSSPConnectionProvider(this));

					foreach (IDeviceConnectionProvider deviceConnectionProvider in deviceConnectionProviders)
					{
						allDeviceConnections = allDeviceConnections.Concat(deviceConnectionProvider.possibleDeviceConnections.ToArray());
					}
					// Negated propability sorts descending and GroupBy keeps first-seen key order,
					// e.g. BLE types 13 and 12 go before WINUSB 11 and COM 5 and 0.
					IEnumerable<IGrouping<IConnectionType, IDeviceConnection>> deviceConnectionsOrderedByTypSortedByPossiblity = allDeviceConnections.OrderBy(dc => -dc.connectionTyp.propability).GroupBy(dc => dc.connectionTyp);
					List<CDetectedDeviceInfo> foundedDevices = new List<CDetectedDeviceInfo>();
					foreach (IGrouping<IConnectionType, IDeviceConnection> grpOfTyp in deviceConnectionsOrderedByTypSortedByPossiblity)
					{
						List<Task> allTasks = new List<Task>();
						foreach (IDeviceConnection deviceConnection in grpOfTyp)
						{
							allTasks.Add(Task.Factory.StartNew(() =>
							{
								IEnumerable<CDetectedDeviceInfo> detectedDevices;
								
								try
								{
									detectedDevices = deviceConnection.detectDevices();
								}
								catch(Exception ex)
								{
									// The wrapped exception comes out of Task.WaitAll as an
									// AggregateException and ends the whole search through the
									// outer catch.
									throw new Exception("deviceConnection detection failed:" + deviceConnection.connectionInfo?.ToString(), ex);
								}
								
								foreach (CDetectedDeviceInfo deviceInfo in detectedDevices)
								{
									// The lock also serializes the event, so handlers never run at
									// the same time.
									lock (foundedDevices)
									{
										// The list spans all groups, so a device found over two
										// connections or by two probes is reported once.
										if (foundedDevices.Any(fd => fd.moduleKey == deviceInfo.moduleKey && fd.version == deviceInfo.version && fd.serialNr == deviceInfo.serialNr))
											continue;
										foundedDevices.Add(deviceInfo);

										// The probe may run inlined on the search thread, so the
										// owner it had is put back afterwards.
										CDeviceDetection previousOwner = s_searchOwner;
										s_searchOwner = this;
										try
										{
											deviceDetectedEvent?.Invoke(this, new CDetectedDeviceInfoEventArgs(deviceInfo));
										}
										finally
										{
											s_searchOwner = previousOwner;
										}
									}
								}
							}));
						}
						//Do not start wirless luetooth searching in parrallel to not destroy connections
						Task.WaitAll(allTasks.ToArray());
						if (isDisposed)
							break;
					}
				}
				catch (Exception ex)
				{
					// The finally below reports again with null, so a failed search raises two
					// completions.
					detectionCompletedEvent?.Invoke(this, new CDetectionCompletedEventArgs(ex));
				}
				finally
				{
					m_bRunning = false;
					s_searchOwner = null;
					detectionCompletedEvent?.Invoke(this, new CDetectionCompletedEventArgs(null));
				}
			});
		}

		internal bool isDisposed { get; private set; }
		private volatile bool m_bRunning = false;
		[ThreadStatic]
		private static CDeviceDetection s_searchOwner;

		/// <summary>
		/// Blocks until the running search finishes, unless called from the search itself; detaching the events first keeps any further
		/// reports from reaching callers.
		/// </summary>
		public void Dispose()
		{
			deviceDetectedEvent = null;
			detectionCompletedEvent = null;
			isDisposed = true;
			while (m_bRunning && s_searchOwner != this)
				System.Threading.Thread.Sleep(10);
		}
	}
}
