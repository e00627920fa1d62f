/*
 * Turns each connection reported by the SSPSCM2 scanner into probe objects chosen by
 * connection-string prefix. COM, WINUSB and BLE_SUS connections get an SSP5 and an SSP4 probe, and
 * USB and UDP only SSP5. EMULATOR connections appear only while a process named SDE runs. The
 * getter is a lazy iterator, so each enumeration creates and disposes its own scanner.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSPConnectionProvider : IDeviceConnectionProvider
	{
		private CDeviceDetection m_deviceDetection;

		public CSSPConnectionProvider(CDeviceDetection a_deviceDetection)
		{
			m_deviceDetection = a_deviceDetection;
		}

        public IEnumerable<IDeviceConnection> possibleDeviceConnections
		{
			get
			{
				using (IXRIRIO.SSPSCM2.CSSPSCM2 sspscm2 = new IXRIRIO.SSPSCM2.CSSPSCM2())
				{
					// Looked up once per enumeration, not per connection.
					bool bSDE = Process.GetProcessesByName("SDE").Length > 0;
					foreach (BaseInterfacesAndTypes.CConnectionInfo connectionInfo in sspscm2.getPossibleConnections())
					{
						// Checks are ordinal and independent, so one string may match several;
						// "WINUSB" does not start with "USB" and gets only WINUSB probes.
						if (connectionInfo.connectionString.StartsWith("COM", System.StringComparison.Ordinal))
						{
							// Yield order does not set probe order; the search orders groups by
							// propability.
							yield return new CSSP5_COM_DeviceConnection(connectionInfo,m_deviceDetection);
							yield return new CSSP4_COM_DeviceConnection(connectionInfo, m_deviceDetection);
						}
						if (connectionInfo.connectionString.StartsWith("USB", System.StringComparison.Ordinal))
						{
							yield return new CSSP5_USB_DeviceConnection(connectionInfo, m_deviceDetection);
						}
						if (connectionInfo.connectionString.StartsWith("WINUSB", System.StringComparison.Ordinal))
						{
							yield return new CSSP5_WINUSB_DeviceConnection(connectionInfo, m_deviceDetection);
							yield return new CSSP4_WINUSB_DeviceConnection(connectionInfo, m_deviceDetection);
						}
						if (connectionInfo.connectionString.StartsWith("EMULATOR", System.StringComparison.Ordinal) & bSDE)
						{
							yield return new CSSP5_EMULATOR_DeviceConnection(connectionInfo, m_deviceDetection);
						}
						if (connectionInfo.connectionString.StartsWith("BLE_SUS:", System.StringComparison.Ordinal))
						{
							yield return new CSSP5_BLE_SUS_DeviceConnection(connectionInfo, m_deviceDetection);
							yield return new CSSP4_BLE_SUS_DeviceConnection(connectionInfo, m_deviceDetection);
						}
						if (connectionInfo.connectionString.StartsWith("UDP:", System.StringComparison.Ordinal))
						{
							yield return new CSSP5_UDP_DeviceConnection(connectionInfo, m_deviceDetection);
						}
					}
				}
			}
		}
	}
}
