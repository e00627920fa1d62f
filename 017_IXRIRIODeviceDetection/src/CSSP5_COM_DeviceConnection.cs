/*
 * Wraps one COM connection for the SSP5 probe by forwarding it and the owning search to
 * CSSP5DeviceDetection. One static type object is shared by all instances, so every COM port gets
 * its SSP5 probe in one parallel group before any SSP4 COM probe.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_COM_DeviceConnection : IDeviceConnection
	{
		private static CSSP5_COM_ConnectionType m_connectionType = new CSSP5_COM_ConnectionType();

		public CSSP5_COM_DeviceConnection(CConnectionInfo a_connectionInfo, CDeviceDetection a_deviceDetection)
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
