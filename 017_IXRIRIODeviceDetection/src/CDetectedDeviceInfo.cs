/*
 * Base record for a found device; the search treats equal moduleKey, version and serialNr as the
 * same device.
 */
namespace IXRIRIO.DeviceDetection
{
	public abstract class CDetectedDeviceInfo
	{
		public string deviceDesc { get; set; }
		public string deviceVersionDesc { get; set; }
		public BaseInterfacesAndTypes.CConnectionInfo connectionInfo { get; set; }

		public string moduleKey { get; set; }
		public int version { get; set; }

		public string connection { get; set; }
		public string serialNr { get; set; }

		public override string ToString()
		{
			return deviceDesc + " " + deviceVersionDesc + " @" + connection;
		}
		public abstract void setConnectionAsCurrent();
	}
}
