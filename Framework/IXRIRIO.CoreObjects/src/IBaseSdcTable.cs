namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A communication protocol the module offers.
    /// </summary>
    public interface IBaseSdcTable
    {
        string protocolName { get; }
        string library { get; }
        bool hidden { get; }
        IBaseParameter address { get; }
        bool addressInfobar { get; }
    }
}
