/*
 * Base for a worker that runs the overridable threadMain on its own thread and ends it through a
 * manual-reset stop event. start creates and launches the thread when none exists; if a thread
 * handle is still held, it runs threadMain on the caller's thread instead. stop sets the event,
 * waits until the thread has ended and clears the handle so a later start launches a fresh thread.
 * m_ktsppscm must be set before start or stop, since both log through it.
 */
using System.Threading;


namespace IXRIRIO.FENTELOR
{
    public class CCommThread
    {
        protected Thread m_Ithread;
        public ManualResetEvent m_StopEvent;
        public bool m_bStop;
        public CFENTELOR m_ktsppscm;
        public CCommThread()
        {
            m_StopEvent = new ManualResetEvent(false);
            m_bStop = false;
            m_Ithread = null;
        }

        public virtual void threadMain()
        {
        }

        public virtual void start()
        {
            if (m_Ithread == null)
            {
                // erstelle für den Lese- und Schreibvorgang eigene Threads
                m_ktsppscm.m_Logger.Log("CCommThread::start 1");
                m_Ithread = new Thread(threadMain);
                // Stoppereignis zuasetzen
                m_StopEvent.Reset();
                m_Ithread.Start();
                m_ktsppscm.m_Logger.Log("CCommThread::start 2");
            }
            else
            {
                m_ktsppscm.m_Logger.Log("CCommThread::start 3");
                threadMain();
                m_ktsppscm.m_Logger.Log("CCommThread::start 4");
            }
        }

        public virtual void stop()
        {
            if (m_Ithread != null)
            {
                m_StopEvent.Set();
                // warten bis Thread stoppt
                m_ktsppscm.m_Logger.Log("CCommThread::stop 1");
                // Polls instead of Join; the loop ends once the thread has terminated.
                while (m_Ithread.IsAlive)
                {
                    Thread.Sleep(10);
                }

                m_Ithread = null;
                m_ktsppscm.m_Logger.Log("CCommThread::stop 2");
            }
            else
            {
                m_ktsppscm.m_Logger.Log("CCommThread::m_Ithread is null");
            }
        }
    }
}
