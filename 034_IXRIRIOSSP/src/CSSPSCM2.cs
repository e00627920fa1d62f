using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BR;

namespace IXRIRIO.SSPSCM2
{
	/// <summary>
	/// Lists the connections the SSP driver can open: the serial ports ("COMn"), the USB devices
	/// ("USBn", the n-th IXRIRIO USB device) and the device emulator ("EMULATOR").
	/// </summary>
	public class CSSPSCM2 : IDisposable
	{
		public CSSPSCM2()
		{
		}

		public IList<CConnectionInfo> getPossibleConnections()
		{
			List<CConnectionInfo> connections = new List<CConnectionInfo>();
			string[] strPortNames;
			try
			{
				strPortNames = SerialPort.GetPortNames();
			}
			catch (Exception)
			{
				strPortNames = new string[0];
			}
			Array.Sort(strPortNames, StringComparer.Ordinal);
			foreach (string strPort in strPortNames)
			{
				connections.Add(new CConnectionInfo(strPort, strPort));
			}

			// The numbering matches CUSBSSP: only devices with the IXRIRIO description count.
			uint nDeviceCount;
			if (CFT232RPInvoke.FT_CreateDeviceInfoList(out nDeviceCount) == CFT232RPInvoke.FT_OK)
			{
				int nUSB = 0;
				for (uint i = 0; i < nDeviceCount; i++)
				{
					uint nFlags, nType, nID, nLocID;
					StringBuilder strSerial = new StringBuilder(128);
					StringBuilder strDesc = new StringBuilder(128);
					IntPtr hDevice;
					if (CFT232RPInvoke.FT_GetDeviceInfoDetail(i, out nFlags, out nType, out nID, out nLocID, strSerial, strDesc, out hDevice) == CFT232RPInvoke.FT_OK &&
						strDesc.ToString().ToUpper() == "IXRIRIO USB DEVICE")
					{
						connections.Add(new CConnectionInfo("USB" + nUSB, "USB" + nUSB + " (" + strSerial + ")"));
						nUSB++;
					}
				}
			}

			connections.Add(new CConnectionInfo("EMULATOR", "EMULATOR"));
			return connections;
		}

		public void Dispose()
		{
		}
	}
}
