using System;

namespace IXRIRIO.TestDeviceAddOn
{
    //------------------------------------------------------------------------------
    internal class CProgressEventArgs : EventArgs
    {
        //------------------------------------------------------------------------------
        public string progressText { get; set; }
    }
}
