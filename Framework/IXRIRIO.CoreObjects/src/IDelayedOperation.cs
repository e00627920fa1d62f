namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// An operation that a hook leaves to run after the current action.
    /// </summary>
    public interface IDelayedOperation
    {
    }
}
