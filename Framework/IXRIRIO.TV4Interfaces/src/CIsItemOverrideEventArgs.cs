using System;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Asks the handlers whether a tree node is shown; result starts as the node's own answer.
    /// </summary>
    public class CIsItemOverrideEventArgs : EventArgs
    {
        public CIsItemOverrideEventArgs(bool a_bResult)
        {
            result = a_bResult;
        }

        public bool result { get; set; }
    }
}
