/*
 * Ranks SSP5 COM at 5, ahead of only SSP4 COM.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5_COM_ConnectionType : IConnectionType
	{		
		public int propability
		{
			get
			{
				return 5;
			}
		}
	}
}
