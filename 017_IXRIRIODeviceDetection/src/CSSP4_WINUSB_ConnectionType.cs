/*
 * Ranks SSP4 WINUSB at 9, after SSP5 WINUSB and USB.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP4_WINUSB_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 9;
			}
		}
	}
}
