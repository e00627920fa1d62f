namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Outcome of an asynchronous communication job.
    /// </summary>
    public enum AsyncCommResult
    {
        None,
        OK,
        SuccessWithErrors,
        Error,
        Timeout,
        UserAbort,
        UserReset,
        NoLongerNeeded,
        ControllerConnectBlocked,
        DifferingValues
    }
}
