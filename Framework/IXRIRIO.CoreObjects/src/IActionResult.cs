namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Result of a hook method of a parameter or directory: whether it succeeded.
    /// </summary>
    public interface IActionResult
    {
        bool success { get; }
    }
}
