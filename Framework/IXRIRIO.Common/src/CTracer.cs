using System.Diagnostics;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// Info and warning lines to the trace listeners.
    /// </summary>
    public static class CTracer
    {
        public static void traceInfo(string a_strSource)
        {
            Trace.TraceInformation(a_strSource);
        }

        public static void traceInfo(string a_strSource, string a_strMessage)
        {
            Trace.TraceInformation(a_strSource + ": " + a_strMessage);
        }

        public static void traceWarning(string a_strSource, string a_strMessage)
        {
            Trace.TraceWarning(a_strSource + ": " + a_strMessage);
        }
    }
}
