/*
 * Ranks SSP4 BLE_SUS probing at 12, right after SSP5 BLE_SUS.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP4_BLE_SUS_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 12;
			}
		}
	}
}
