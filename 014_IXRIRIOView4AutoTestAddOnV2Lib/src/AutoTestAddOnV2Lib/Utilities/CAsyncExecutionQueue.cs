namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Runs queued asynchronous jobs one after the other, in the order they were queued; a job that
/// fails does not stop the ones after it.
/// </summary>
public class CAsyncExecutionQueue
{
    private readonly object m_Lock = new object();
    private Task m_Last = Task.CompletedTask;

    /// <summary>
    /// Queues a_Job and returns the task of its run.
    /// </summary>
    public Task Run(Func<Task> a_Job)
    {
        lock (m_Lock)
        {
            m_Last = m_Last.ContinueWith(_ => a_Job(), TaskScheduler.Default).Unwrap();
            return m_Last;
        }
    }

    /// <summary>
    /// Waits until every job queued so far has run.
    /// </summary>
    public Task WhenIdle()
    {
        lock (m_Lock)
        {
            return m_Last.ContinueWith(_ => { }, TaskScheduler.Default);
        }
    }
}
