using System;
using System.Threading;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A communication command is starting. A handler that shows progress sets signalReady once
    /// it is ready, so the command waits for it.
    /// </summary>
    public class CCommunicationCommandStartEventArgs : EventArgs
    {
        public CCommunicationCommandStartEventArgs(AutoResetEvent a_signalReady)
        {
            signalReady = a_signalReady;
        }

        public AutoResetEvent signalReady { get; }
    }
}
