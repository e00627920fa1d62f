/*
 * Writes each log message to the diagnostics trace, prefixed with "logger::", for the device
 * class.
 */
using System.IO;

namespace IXRIRIO.FENTELOR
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
