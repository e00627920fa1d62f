namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A delayed operation as a hook describes it: name, arguments, and after it ran its results.
    /// delayState is free for the hook to mark the operation with.
    /// </summary>
    public class CDelayedOperationDesc : IDelayedOperation
    {
        public string operationName { get; set; }

        public object[] operationArguments { get; set; }

        public object[] results { get; set; }

        public object delayState { get; set; }
    }
}
