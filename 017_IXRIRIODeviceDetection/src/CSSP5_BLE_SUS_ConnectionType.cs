/*
 * Ranks SSP5 BLE_SUS highest at 13, so its group is probed first.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_BLE_SUS_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 13;
			}
		}
	}
}
