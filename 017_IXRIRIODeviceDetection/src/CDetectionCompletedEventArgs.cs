/*
 * Carries a search outcome to detectionCompletedEvent; exception is a failure, or null in the
 * closing report.
 */
using System;

namespace IXRIRIO.DeviceDetection
{
	public class CDetectionCompletedEventArgs : System.EventArgs
	{
		internal CDetectionCompletedEventArgs(Exception a_exception)
		{
			exception = a_exception;
		}

		public System.Exception exception { get; private set; }
	}
}
