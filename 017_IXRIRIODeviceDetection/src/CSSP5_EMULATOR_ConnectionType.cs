/*
 * Ranks emulator probing at 7, between UDP and SSP5 COM.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_EMULATOR_ConnectionType : IConnectionType
	{
		public int propability
		{
			get
			{
				return 7;
			}
		}
	}
}
