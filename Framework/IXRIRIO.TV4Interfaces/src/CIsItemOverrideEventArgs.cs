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

        /// <summary>
        /// The answer of the handlers for a node whose own answer is a_bResult.
        /// </summary>
        public static bool resultOf(EventHandler<CIsItemOverrideEventArgs> a_handlers, object a_sender, bool a_bResult)
        {
            if (a_handlers == null)
            {
                return a_bResult;
            }
            CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(a_bResult);
            a_handlers(a_sender, args);
            return args.result;
        }
    }
}
