using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The program is about to close; a handler sets cancelClosing to keep it open.
    /// </summary>
    public class CAppClosingEventArgs : EventArgs
    {
        public bool cancelClosing { get; set; }
    }
}
