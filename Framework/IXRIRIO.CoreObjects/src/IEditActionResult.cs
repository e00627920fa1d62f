namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Result of an edit: whether the edited value is to be taken.
    /// </summary>
    public interface IEditActionResult : IActionResult
    {
    }
}
