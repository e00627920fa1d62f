// Stand-in for the communication error event of the firmware loader engine (see
// CFLoad2ControlManager).
using System;

namespace IXRIRIO.FLoad2Logic
{
    public class CCommunicationErrorEventArgs : EventArgs
    {
        public CCommunicationErrorEventArgs(Exception a_exception)
        {
            exception = a_exception;
        }

        public Exception exception { get; }
    }
}
