using System;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Runs methods on the thread that owns an object (the GUI thread).
    /// </summary>
    public interface IInvokeObject
    {
        /// <summary>
        /// True when the calling thread is not the owning thread, so invoke is needed.
        /// </summary>
        bool isInvokeRequired { get; }

        /// <summary>
        /// Runs the method on the owning thread, waits for it and returns its result.
        /// </summary>
        object invoke(Delegate a_method, params object[] a_args);

        /// <summary>
        /// Queues the method on the owning thread and returns at once.
        /// </summary>
        void beginInvoke(Delegate a_method, params object[] a_args);
    }
}
