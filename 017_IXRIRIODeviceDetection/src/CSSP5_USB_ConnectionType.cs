/*
 * Ranks SSP5 USB at 10, between SSP5 and SSP4 WINUSB.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_USB_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 10;
			}
		}
	}
}
