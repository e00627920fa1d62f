using System.Collections.Generic;

namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// Supplies the probes of one driver.
	/// </summary>
	public interface IDeviceConnectionProvider
	{
		IEnumerable<IDeviceConnection> possibleDeviceConnections { get; }
	}
}
