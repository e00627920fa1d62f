using System;
using System.Diagnostics;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Exact wait: sleeps the bulk of the time and spins the rest.
    /// </summary>
    public class CSleep : IDisposable
    {
        private bool m_bDisposed;

        public void sleep(int a_nMS)
        {
            sleepUs(a_nMS * 1000L);
        }

        public void sleepUs(long a_nUS)
        {
            if (m_bDisposed)
            {
                throw new ObjectDisposedException("CSleep");
            }
            if (a_nUS <= 0)
            {
                return;
            }
            long nEnd = Stopwatch.GetTimestamp() + a_nUS * Stopwatch.Frequency / 1000000L;
            // Thread.Sleep is only exact to a few milliseconds, so the last 2 ms are spun.
            if (a_nUS > 2000)
            {
                Thread.Sleep((int)((a_nUS - 2000) / 1000));
            }
            while (Stopwatch.GetTimestamp() < nEnd)
            {
                Thread.SpinWait(10);
            }
        }

        public void Dispose()
        {
            m_bDisposed = true;
        }
    }
}
