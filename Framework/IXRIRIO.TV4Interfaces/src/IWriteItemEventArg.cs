namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// An asynchronous write of an item that succeeded.
    /// </summary>
    public interface IWriteItemEventArg
    {
        /// <summary>The communication item that was written.</summary>
        string item { get; }

        /// <summary>The value written.</summary>
        string Value { get; }
    }
}
