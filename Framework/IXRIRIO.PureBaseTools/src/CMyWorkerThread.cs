using System.Threading;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// A background thread that runs workerMain until it returns; stopThread asks it to end
    /// (m_bTerminate) and wakes it from sleep.
    /// </summary>
    public abstract class CMyWorkerThread
    {
        private readonly ManualResetEvent m_stopEvent = new ManualResetEvent(false);
        private Thread m_thread;

        /// <summary>Set by stopThread; workerMain ends when it sees it.</summary>
        protected volatile bool m_bTerminate;

        /// <summary>The object whose thread (the GUI thread) results are handed to.</summary>
        protected IInvokeObject m_IInvokeObject;

        protected CMyWorkerThread(IInvokeObject a_IInvokeObject)
        {
            m_IInvokeObject = a_IInvokeObject;
        }

        /// <summary>The thread's work; its result is the thread's exit code.</summary>
        protected abstract int workerMain();

        /// <summary>The exit code of workerMain once the thread has ended.</summary>
        public int exitCode { get; private set; }

        public bool isRunning
        {
            get { return m_thread != null && m_thread.IsAlive; }
        }

        public void startThread()
        {
            m_bTerminate = false;
            m_stopEvent.Reset();
            m_thread = new Thread(() => { exitCode = workerMain(); });
            m_thread.IsBackground = true;
            m_thread.Name = GetType().Name;
            m_thread.Start();
        }

        public void stopThread()
        {
            m_bTerminate = true;
            m_stopEvent.Set();
        }

        /// <summary>
        /// Waits until the thread has ended; without a_bWait it only asks whether it has.
        /// Returns true when it has ended (or never ran).
        /// </summary>
        public bool waitForTerminate(bool a_bWait)
        {
            if (m_thread == null)
            {
                return true;
            }
            if (a_bWait)
            {
                m_thread.Join();
            }
            return !m_thread.IsAlive;
        }

        /// <summary>
        /// Sleeps for the time in ms, or until stopThread is called.
        /// </summary>
        protected void sleep(int a_nMilliseconds)
        {
            m_stopEvent.WaitOne(a_nMilliseconds);
        }
    }
}
