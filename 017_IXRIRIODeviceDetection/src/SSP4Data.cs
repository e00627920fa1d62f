using System.IO;

namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// Data embedded in the assembly: the SSP4 device database (the version read commands of the
	/// protocol 4 devices) and the device type table (device type to module key, firmware to
	/// module version).
	/// </summary>
	internal static class SSP4Data
	{
		internal static byte[] SSP4Database
		{
			get { return getResource("SSP4Database.xml"); }
		}

		internal static byte[] DeviceTypes
		{
			get { return getResource("DeviceTypes.xml"); }
		}

		private static byte[] getResource(string a_strName)
		{
			using (Stream stream = typeof(SSP4Data).Assembly.GetManifestResourceStream("IXRIRIO.DeviceDetection." + a_strName))
			{
				MemoryStream data = new MemoryStream();
				stream.CopyTo(data);
				return data.ToArray();
			}
		}
	}
}
