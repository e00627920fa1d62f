using System;
using System.Diagnostics;
using System.IO;

namespace IXRIRIO.Common.Diagnostics
{
    /// <summary>
    /// Writes the trace lines to the log file "Trace.log" in the user's IXRIRIO folder while it is
    /// enabled.
    /// </summary>
    public class CLogFileTraceListener : TextWriterTraceListener
    {
        private static readonly object s_lock = new object();
        private static CLogFileTraceListener s_listener;

        private CLogFileTraceListener(string a_strFileName)
            : base(new StreamWriter(a_strFileName, true) { AutoFlush = true })
        {
        }

        /// <summary>
        /// Adds the listener to the trace listeners, or removes it.
        /// </summary>
        public static void setEnabling(bool a_bEnabled)
        {
            lock (s_lock)
            {
                if (a_bEnabled && s_listener == null)
                {
                    string strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IXRIRIO");
                    Directory.CreateDirectory(strFolder);
                    s_listener = new CLogFileTraceListener(Path.Combine(strFolder, "Trace.log"));
                    Trace.Listeners.Add(s_listener);
                }
                else if (!a_bEnabled && s_listener != null)
                {
                    Trace.Listeners.Remove(s_listener);
                    s_listener.Dispose();
                    s_listener = null;
                }
            }
        }
    }
}
