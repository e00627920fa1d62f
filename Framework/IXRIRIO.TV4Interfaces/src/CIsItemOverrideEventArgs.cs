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
        /// The answer of a node after the handlers of its override event: a_bResult without handlers.
        /// </summary>
        public static bool ask(object a_node, EventHandler<CIsItemOverrideEventArgs> a_handler, bool a_bResult)
        {
            if (a_handler == null) {
                return a_bResult;
            }
            CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(a_bResult);
            a_handler(a_node, args);
            return args.result;
        }
    }
}
