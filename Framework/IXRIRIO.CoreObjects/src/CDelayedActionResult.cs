using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Result of a hook that may leave delayed operations: ok (with the index of the next delayed
    /// operation the hook would use), delayed (the operations in delayedPropertyStore are to run
    /// first, then the hook is called again), or abort.
    /// </summary>
    public class CDelayedActionResult : CSimpleActionResult
    {
        public CDelayedActionResult(TResult a_result, int a_nIndex)
        {
            result = a_result;
            index = a_nIndex;
        }

        public TResult result { get; set; }

        public int index { get; set; }

        /// <summary>
        /// The delayed operations this result asks for.
        /// </summary>
        public IList<IDelayedOperation> delayedPropertyStore { get; } = new List<IDelayedOperation>();

        public override bool success
        {
            get { return result != TResult.abort; }
        }

        public static CDelayedActionResult ok()
        {
            return new CDelayedActionResult(TResult.OK, 0);
        }

        public static CDelayedActionResult ok(int a_nIndex)
        {
            return new CDelayedActionResult(TResult.OK, a_nIndex);
        }

        public static CDelayedActionResult abort()
        {
            return new CDelayedActionResult(TResult.abort, 0);
        }

        /// <summary>
        /// Queues the operation in the hook's list of delayed operations and asks for it to run.
        /// </summary>
        public static CDelayedActionResult delay(IList<IDelayedOperation> a_delayedOperations, IDelayedOperation a_operation)
        {
            CDelayedActionResult result = new CDelayedActionResult(TResult.delayed, a_delayedOperations.Count);
            a_delayedOperations.Add(a_operation);
            result.delayedPropertyStore.Add(a_operation);
            return result;
        }
    }
}
