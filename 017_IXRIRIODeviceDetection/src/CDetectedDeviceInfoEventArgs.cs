/*
 * Carries one newly found device to deviceDetectedEvent handlers; only this assembly constructs
 * it.
 */
namespace IXRIRIO.DeviceDetection
{
	public class CDetectedDeviceInfoEventArgs : System.EventArgs
	{
		internal CDetectedDeviceInfoEventArgs(CDetectedDeviceInfo a_detectedDevice)
		{
			detectedDevice = a_detectedDevice;
		}

		public CDetectedDeviceInfo detectedDevice { get; private set; }
	}
}
