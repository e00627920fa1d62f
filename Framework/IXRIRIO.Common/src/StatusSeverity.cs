namespace IXRIRIO.Common
{
    /// <summary>
    /// How much a status info weighs: a message, a warning or an error.
    /// </summary>
    public enum StatusSeverity
    {
        Message,
        Warning,
        Error
    }
}
