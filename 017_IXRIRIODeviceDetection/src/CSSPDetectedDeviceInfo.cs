/*
 * Makes a found SSP device current by writing its connection string as the Connection value under
 * a per-user registry key, created if missing.
 */
using Microsoft.Win32;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSPDetectedDeviceInfo : CDetectedDeviceInfo
    {
        public CSSPDetectedDeviceInfo() { }

        public override void setConnectionAsCurrent()
        {
			RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\SdcSSP5GUI");
			try
			{
				settingsKey.SetValue("Connection", connectionInfo.connectionString);
			}
			finally
			{
				settingsKey.Close();
			}
		}
	}
}
