namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// State of a CDelayedActionResult: done, waiting for delayed operations (the hook is called
    /// again with their results), or aborted.
    /// </summary>
    public enum TResult
    {
        OK,
        delayed,
        abort
    }
}
