namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// An operation that a hook leaves to run after the current action (e.g. a message box): the
    /// program runs it by name with its arguments, stores what it answered in results and calls
    /// the hook again with the same list of operations.
    /// </summary>
    public interface IDelayedOperation
    {
        string operationName { get; }

        object[] operationArguments { get; }

        /// <summary>
        /// What the operation answered; null while it has not run.
        /// </summary>
        object[] results { get; set; }
    }
}
