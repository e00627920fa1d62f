/*
 * Probes one connection for an SSP5 device with one fixed setup at 9600 baud, reading the
 * $$DEVICE_FIRMWARE parameter. A successful read is parsed as UInt16 and passed to
 * matchDetectedDevice with the device type and serial number from the answer; any exception yields
 * an empty result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SSP;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSP5DeviceDetection : CSSPDeviceDetectionBase
	{
		private CSSP5DeviceDetection()
		{
		}

		internal static IEnumerable<CDetectedDeviceInfo> detectDevices(CDeviceDetection a_deviceDetection, CConnectionInfo a_connectionInfo)
		{
            try
            {
				CSSP ssp = new CSSP();
				ssp.connection = a_connectionInfo.connectionString;
				// The standard commands such as $$DEVICE_FIRMWARE come with a loaded database.
				string strDBFile = Path.GetTempFileName();
				File.WriteAllBytes(strDBFile, SSP4Data.SSP4Database);
				ssp.loadDatabase(strDBFile, false);
				File.Delete(strDBFile);
				ssp.baud = 9600;
				// Matching uses the type from the device's answer, lastAnswerDeviceType, not this
				// value.
				ssp.deviceType = 0xffff;
				ssp.serialNumber = -1;
				ssp.standardCommandsTimeout = 500;
				ssp.maxErrorRetries = 1;
				try
				{
					ssp.openConnection();
					CReadWriteParameter[] readParamDeviceVersion = new CReadWriteParameter[1];
					readParamDeviceVersion[0] = new CReadWriteParameter() { id = "$$DEVICE_FIRMWARE" };
					ssp.readParametersFromDevice(readParamDeviceVersion, false, null);
					if (readParamDeviceVersion[0].error.hasError == false)
					{
						// Text that is not a whole number from 0 to 65535, such as "70000", throws
						// and gives an empty result.
						return matchDetectedDevice(a_deviceDetection, UInt16.Parse(readParamDeviceVersion[0].data), ssp.lastAnswerDeviceType, ssp.lastAnswerSerialNumber, a_connectionInfo);
					}
				}
				finally
				{
					ssp.closeConnection();
				}
                
			}
            catch (Exception)
            {
			}
			finally
			{
			}
			return new CDetectedDeviceInfo[0];
		}
	}
}
