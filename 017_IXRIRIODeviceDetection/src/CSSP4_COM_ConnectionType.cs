/*
 * Ranks SSP4 COM probing lowest; at 0 its group runs last.
 */
namespace IXRIRIO.DeviceDetection
{
	internal class CSSP4_COM_ConnectionType : IConnectionType
	{		
		public int propability
		{
			get
			{
				return 0;
			}
		}
	}
}
