using System.Diagnostics;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// High resolution stopwatch: start() sets the start point, endus() gives the microseconds since.
    /// </summary>
    public class CPerformanceCounter
    {
        private static readonly Stopwatch s_absolute = Stopwatch.StartNew();
        private long m_nStart = Stopwatch.GetTimestamp();

        public void start()
        {
            m_nStart = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Microseconds since the last start().
        /// </summary>
        public double endus()
        {
            return (Stopwatch.GetTimestamp() - m_nStart) * 1000000.0 / Stopwatch.Frequency;
        }

        /// <summary>
        /// Milliseconds since the first use of the counter in this process, never 0 after the
        /// first millisecond; used as time stamp.
        /// </summary>
        public static long getAbsoluteMS()
        {
            return s_absolute.ElapsedMilliseconds + 1;
        }
    }
}
