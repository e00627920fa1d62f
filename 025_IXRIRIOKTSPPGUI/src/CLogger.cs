/*
 * Sends each log message to the diagnostic trace output with a "logger::" prefix; nothing is
 * written to a file.
 */
using System.IO;

namespace IXRIRIO.KTSPPGUI
{
	public class CLogger
	{
		private StreamWriter w;
		private string m_strFilename;

		public CLogger(string strFilename)
        {
        }


		public void Log(string logMessage)
		{
            System.Diagnostics.Trace.WriteLine("logger::" + logMessage);
		}

		public void Dispose()
		{
		}
	}
}
