using System;
using System.Collections.Generic;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The tree nodes one caller wants highlighted now (an empty list clears its highlights).
    /// </summary>
    public class CFlashItemsEventArgs : EventArgs
    {
        public CFlashItemsEventArgs(Guid a_callerGUID, IEnumerable<CFlashInfo> a_flashTreeNodes)
        {
            callerGUID = a_callerGUID;
            flashTreeNodes = a_flashTreeNodes;
        }

        public Guid callerGUID { get; }

        public IEnumerable<CFlashInfo> flashTreeNodes { get; }
    }
}
