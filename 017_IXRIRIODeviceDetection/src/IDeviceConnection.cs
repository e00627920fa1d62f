using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// One probe: a protocol on one connection.
	/// </summary>
	public interface IDeviceConnection
	{
		CConnectionInfo connectionInfo { get; }
		IConnectionType connectionTyp { get; }
		IEnumerable<CDetectedDeviceInfo> detectDevices();
	}
}
