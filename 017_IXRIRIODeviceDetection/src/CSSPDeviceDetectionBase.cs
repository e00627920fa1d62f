using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// Shared part of the SSP probes: the table of device types (table "DeviceTypes": DEVICE_TYPE,
	/// MODULE_KEY, DEVICE_DESC) and of firmware versions (table "DeviceVersions": MODULE_KEY,
	/// FIRMWARE, VERSION, VERSION_DESC), and turning an answer into a detected device of an
	/// installed module.
	/// </summary>
	internal abstract class CSSPDeviceDetectionBase
	{
		private struct TDeviceVersion
		{
			public double firmware;
			public int version;
			public string versionDesc;
		}

		/// <summary>
		/// Module keys per device type, in table order.
		/// </summary>
		protected static Dictionary<UInt16, List<string>> m_deviceTypeDict = new Dictionary<UInt16, List<string>>();
		private static Dictionary<string, string> m_deviceDescDict = new Dictionary<string, string>();
		private static Dictionary<string, List<TDeviceVersion>> m_versionDict = new Dictionary<string, List<TDeviceVersion>>();
		private static readonly object m_lock = new object();

		/// <summary>
		/// Reads the device type table; called at the start of every detection.
		/// </summary>
		internal static void init()
		{
			lock (m_lock)
			{
				string strFile = Path.GetTempFileName();
				CTurboDataSet dataSet = new CTurboDataSet();
				try
				{
					File.WriteAllBytes(strFile, SSP4Data.DeviceTypes);
					dataSet.readXml(strFile);
				}
				finally
				{
					File.Delete(strFile);
				}
				Dictionary<UInt16, List<string>> deviceTypeDict = new Dictionary<UInt16, List<string>>();
				Dictionary<string, string> deviceDescDict = new Dictionary<string, string>();
				CTurboDataTable typeTable = dataSet.getTable("DeviceTypes");
				for (int nRow = 0; nRow < typeTable.rowCount; nRow++)
				{
					UInt16 nDeviceType = UInt16.Parse(typeTable.getItem("DEVICE_TYPE", nRow), CultureInfo.InvariantCulture);
					string strModuleKey = typeTable.getItem("MODULE_KEY", nRow);
					if (!deviceTypeDict.ContainsKey(nDeviceType))
					{
						deviceTypeDict.Add(nDeviceType, new List<string>());
					}
					deviceTypeDict[nDeviceType].Add(strModuleKey);
					deviceDescDict[strModuleKey] = typeTable.getItem("DEVICE_DESC", nRow);
				}
				Dictionary<string, List<TDeviceVersion>> versionDict = new Dictionary<string, List<TDeviceVersion>>();
				CTurboDataTable versionTable = dataSet.getTable("DeviceVersions");
				for (int nRow = 0; nRow < versionTable.rowCount; nRow++)
				{
					string strModuleKey = versionTable.getItem("MODULE_KEY", nRow);
					if (!versionDict.ContainsKey(strModuleKey))
					{
						versionDict.Add(strModuleKey, new List<TDeviceVersion>());
					}
					versionDict[strModuleKey].Add(new TDeviceVersion()
					{
						firmware = double.Parse(versionTable.getItem("FIRMWARE", nRow), NumberStyles.Float, CultureInfo.InvariantCulture),
						version = int.Parse(versionTable.getItem("VERSION", nRow), CultureInfo.InvariantCulture),
						versionDesc = versionTable.getItem("VERSION_DESC", nRow)
					});
				}
				m_deviceTypeDict = deviceTypeDict;
				m_deviceDescDict = deviceDescDict;
				m_versionDict = versionDict;
			}
		}

		/// <summary>
		/// The full key ("Family\ModuleKey") of the installed module with that key, null when it
		/// is not installed.
		/// </summary>
		protected static string getFullModuleKey(string a_strModuleKey)
		{
			foreach (string strFullKey in CSettingsManager.installedModulesKeys)
			{
				string[] parts = strFullKey.Split('\\');
				if (parts.Length > 1 && parts[1] == a_strModuleKey)
				{
					return strFullKey;
				}
			}
			return null;
		}

		/// <summary>
		/// The device of the first installed module of the device type, with the module version
		/// whose firmware equals the answered one (version 0 and the unknown version text when no
		/// version matches). Empty when no module of the type is installed.
		/// </summary>
		protected static IEnumerable<CDetectedDeviceInfo> matchDetectedDevice(CDeviceDetection a_deviceDetection, double a_dFirmware, UInt16 a_nDeviceType, int a_nSerialNumber, CConnectionInfo a_connectionInfo)
		{
			List<string> moduleKeys;
			if (m_deviceTypeDict.TryGetValue(a_nDeviceType, out moduleKeys))
			{
				foreach (string strModuleKey in moduleKeys)
				{
					if (getFullModuleKey(strModuleKey) == null)
					{
						continue;
					}
					CSSPDetectedDeviceInfo deviceInfo = new CSSPDetectedDeviceInfo()
					{
						deviceDesc = m_deviceDescDict[strModuleKey],
						deviceVersionDesc = a_deviceDetection.unknownVersionText,
						connectionInfo = a_connectionInfo,
						moduleKey = strModuleKey,
						version = 0,
						connection = a_connectionInfo.connectionString,
						serialNr = a_nSerialNumber.ToString(CultureInfo.InvariantCulture)
					};
					List<TDeviceVersion> versions;
					if (m_versionDict.TryGetValue(strModuleKey, out versions))
					{
						foreach (TDeviceVersion deviceVersion in versions)
						{
							if (deviceVersion.firmware == a_dFirmware)
							{
								deviceInfo.version = deviceVersion.version;
								deviceInfo.deviceVersionDesc = deviceVersion.versionDesc;
								break;
							}
						}
					}
					return new CDetectedDeviceInfo[] { deviceInfo };
				}
			}
			return new CDetectedDeviceInfo[0];
		}
	}
}
