namespace IXRIRIO.Common
{
    /// <summary>
    /// Where a piece of the program runs: in the program on its own (Local), in a program that
    /// reaches the device through a communication server (Client), or on that server (Server).
    /// The program hands it on as the additional value "ClientServerContext".
    /// </summary>
    public enum EClientServerContexts
    {
        Local,
        Client,
        Server
    }
}
