/*
 * Wraps one WINUSB connection for the SSP5 probe; detectDevices forwards the connection and owning
 * search to CSSP5DeviceDetection. All instances share one static type object, so they form a
 * single group that is probed in parallel.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_WINUSB_DeviceConnection : IDeviceConnection
	{
		private static CSSP5_WINUSB_ConnectionType m_connectionType = new CSSP5_WINUSB_ConnectionType();

		public CSSP5_WINUSB_DeviceConnection(CConnectionInfo a_connectionInfo, CDeviceDetection a_deviceDetection)
		{
			connectionInfo = a_connectionInfo;
			m_deviceDetection = a_deviceDetection;
		}

		public CConnectionInfo connectionInfo { get; private set; }

		private CDeviceDetection m_deviceDetection;

		public IConnectionType connectionTyp
		{
			get
			{
				return m_connectionType;
			}
		}

		public IEnumerable<CDetectedDeviceInfo> detectDevices()
		{
			return CSSP5DeviceDetection.detectDevices(m_deviceDetection, connectionInfo);
		}
	}
}
