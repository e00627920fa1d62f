namespace IXRIRIO.DeviceDetection
{
	/// <summary>
	/// A kind of probe; kinds with a higher propability are searched first.
	/// </summary>
	public interface IConnectionType
	{
		int propability { get; }
	}
}
