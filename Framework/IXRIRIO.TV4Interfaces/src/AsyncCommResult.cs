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
        DifferingValues,
        /// <summary>Nothing had to be read: the values were up to date.</summary>
        UpToDate
    }
}
