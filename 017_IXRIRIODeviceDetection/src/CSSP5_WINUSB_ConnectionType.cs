/*
 * Ranks SSP5 WINUSB at 11, right after both BLE_SUS types.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_WINUSB_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 11;
			}
		}
	}
}
