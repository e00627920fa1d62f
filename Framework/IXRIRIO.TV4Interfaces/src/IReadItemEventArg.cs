namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The value an asynchronous read of an item returned.
    /// </summary>
    public interface IReadItemEventArg
    {
        /// <summary>The communication item that was read.</summary>
        string item { get; }

        /// <summary>The value as the device sent it.</summary>
        string Value { get; }

        double doubleValue { get; }

        int intValue { get; }
    }
}
