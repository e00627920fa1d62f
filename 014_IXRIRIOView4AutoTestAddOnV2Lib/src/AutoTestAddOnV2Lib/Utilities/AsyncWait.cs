namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Waits for a wait handle without blocking the caller's thread.
/// </summary>
public static class AsyncWait
{
    /// <summary>
    /// True when a_handle is set, false after a_nTimeoutMs (-1: no timeout); cancelled by
    /// a_token.
    /// </summary>
    public static async Task<bool> WaitOneAsync(WaitHandle a_handle, int a_nTimeoutMs, CancellationToken a_token)
    {
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        RegisteredWaitHandle registration = ThreadPool.RegisterWaitForSingleObject(a_handle,
            (state, bTimedOut) => completion.TrySetResult(!bTimedOut), null, a_nTimeoutMs, true);
        try
        {
            using (a_token.Register(() => completion.TrySetCanceled(a_token)))
            {
                return await completion.Task;
            }
        }
        finally
        {
            registration.Unregister(null);
        }
    }
}
