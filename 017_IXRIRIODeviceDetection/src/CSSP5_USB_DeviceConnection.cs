/*
 * Wraps one USB connection for the SSP5 probe by forwarding it and the owning search to
 * CSSP5DeviceDetection. The shared static type object makes all USB connections one group, probed
 * in parallel after the SSP5 WINUSB group.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_USB_DeviceConnection : IDeviceConnection
	{
		private static CSSP5_USB_ConnectionType m_connectionType = new CSSP5_USB_ConnectionType();

		public CSSP5_USB_DeviceConnection(CConnectionInfo a_connectionInfo, CDeviceDetection a_deviceDetection)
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
