/*
 * Probes one connection for SSP4 devices by trying each table entry in turn with its own baud
 * rate, device type and retry settings. Entries whose type no installed device family supports are
 * skipped. For the rest, the connection is opened and the entry's parameter is read, and the first
 * successful read goes to matchDetectedDevice. Any exception ends the probe quietly with an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SSP;

namespace IXRIRIO.DeviceDetection
{
	internal class CSSP4DeviceDetection : CSSPDeviceDetectionBase
	{
		private CSSP4DeviceDetection()
		{
		}

		private struct TSSP4DeviceInfo
		{
			public int baud;
			public string parameterID;
			public UInt16 deviceType;
			public int maxErrorRetries;
			public int openWaitTime;
		}
		/// <summary>
		/// Table order is probe order: the first entry whose read succeeds wins.
		/// </summary>
		private static TSSP4DeviceInfo[] m_ssp4Devices = new TSSP4DeviceInfo[]
		{
			new TSSP4DeviceInfo()
			{
				baud = 4800,
				parameterID = "3730_81",
				deviceType = 3730,
				maxErrorRetries = 1,
				openWaitTime = 50
			},
			new TSSP4DeviceInfo()
			{
				baud = 2400,
				parameterID = "5006_121",
				deviceType = 5006,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5724_3_6611",
				deviceType = 5724,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5757_3_6611",
				deviceType = 5757,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5724_8_6611",
				deviceType = 57248,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5824_6611",
				deviceType = 5824,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5857_6611",
				deviceType = 5857,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5725_7_6611",
				deviceType = 57247,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
			new TSSP4DeviceInfo()
			{
				baud = 9600,
				parameterID = "5757_7_6611",
				deviceType = 57577,
				maxErrorRetries = 0,
				openWaitTime = 0
			},
		};

        internal static IEnumerable<CDetectedDeviceInfo> detectDevices(CDeviceDetection a_deviceDetection, CConnectionInfo a_connectionInfo)
		{
            try
            {
				CSSP ssp = new CSSP();
				ssp.connection = a_connectionInfo.connectionString;
				
				// loadDatabase takes a path, so the embedded bytes pass through a temp file that
				// is deleted once loaded.
				string strDBFile = Path.GetTempFileName();
				File.WriteAllBytes(strDBFile, SSP4Data.SSP4Database);
				ssp.loadDatabase(strDBFile, false);
				File.Delete(strDBFile);

				ssp.serialNumber = -1;

				foreach (TSSP4DeviceInfo sspDeviceInfo in m_ssp4Devices)
				{
					// Stops between entries once the owning search is disposed.
					if (a_deviceDetection.isDisposed)
						break;
					// Skips an entry unless getFullModuleKey finds at least one of its family
					// keys, saving an open and a read.
					if (isAnyDeviceFamilyInstalled(sspDeviceInfo.deviceType) == false)
						continue;

					// The one CSSP object is reused, so all four settings are rewritten before
					// each open.
					ssp.baud = sspDeviceInfo.baud;
					ssp.deviceType = sspDeviceInfo.deviceType;
					ssp.maxErrorRetries = sspDeviceInfo.maxErrorRetries;
					ssp.openWaitTime = sspDeviceInfo.openWaitTime;
					try
					{
						ssp.openConnection();
						CReadWriteParameter[] readParamDeviceVersion = new CReadWriteParameter[1];
						readParamDeviceVersion[0] = new CReadWriteParameter() { id = sspDeviceInfo.parameterID };
						ssp.readParametersFromDevice(readParamDeviceVersion, false, null);
						if (readParamDeviceVersion[0].error.hasError == false)
						{
							// A comma decimal sign becomes a point and parses invariantly, e.g.
							// "1,23" gives 1.23; the finally still closes the connection after
							// this return.
							return matchDetectedDevice(a_deviceDetection, double.Parse(readParamDeviceVersion[0].data.Replace(',', '.'), NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture), sspDeviceInfo.deviceType, ssp.lastAnswerSerialNumber, a_connectionInfo);
						}
					}
					finally
					{
						ssp.closeConnection();
					}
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

		/// <summary>
		/// An unknown type, or a list whose keys all map to null, gives false.
		/// </summary>
		private static bool isAnyDeviceFamilyInstalled(UInt16 a_nDeviceType)
		{
			if (m_deviceTypeDict.ContainsKey(a_nDeviceType) == false)
				return false;
			foreach (string deviceKey in m_deviceTypeDict[a_nDeviceType])
			{
				if (getFullModuleKey(deviceKey) != null)
					return true;
			}
			return false;
		}
	}
}
