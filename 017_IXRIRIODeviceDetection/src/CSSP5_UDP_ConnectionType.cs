/*
 * Ranks SSP5 UDP probing at 8, just above the emulator.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_UDP_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 8;
			}
		}
	}
}
