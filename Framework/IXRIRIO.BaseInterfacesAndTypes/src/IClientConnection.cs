namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// The device side of a communication library: the connection to the device and its group
    /// reads and writes.
    /// </summary>
    public interface IClientConnection : IClientDeviceCommunication
    {
        string connection { get; set; }
        bool isDeviceConnected { get; }
        void connectToDevice();
        void disconnectFromDevice();
        TServerProperties getServerProperties();
    }
}
