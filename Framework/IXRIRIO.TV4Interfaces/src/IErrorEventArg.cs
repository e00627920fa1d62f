namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A read or write of an item that failed.
    /// </summary>
    public interface IErrorEventArg
    {
        /// <summary>The communication item.</summary>
        string item { get; }

        /// <summary>The error text.</summary>
        string error { get; }
    }
}
