using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.FENTELOR
{
    /// <summary>
    /// Runs one list of parameters once: before each parameter the library's pre-command action,
    /// then the parameter's read or write and its time stamp. The progress delegate gets the share
    /// done after each parameter and may cancel the job.
    /// </summary>
    abstract class CParameterListThread : CCommThread
    {
        protected object m_jobLock = new object();
        private readonly object m_runLock = new object();
        string m_strActionName;
        List<CReadWriteParameter> m_ParameterList;
        ProgressDelegate m_progressDelegate;
        bool m_bFinished;

        protected CParameterListThread(CFENTELOR ktsppscm)
        {
            m_ktsppscm = ktsppscm;
            m_ParameterList = new List<CReadWriteParameter>();
            m_bFinished = true;
        }

        protected void setJob(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_jobLock)
            {
                m_strActionName = a_strActionName;
                m_ParameterList = new List<CReadWriteParameter>(a_ParameterList);
                m_progressDelegate = a_progressDelegate;
                m_bFinished = m_ParameterList.Count == 0;
            }
        }

        public bool finished()
        {
            lock (m_jobLock)
            {
                return m_bFinished;
            }
        }

        /// <summary>
        /// One run of the job at a time: start runs it on the caller's thread while the worker
        /// thread may still run it.
        /// </summary>
        public override void threadMain()
        {
            lock (m_runLock)
            {
                runJob();
            }
        }

        private void runJob()
        {
            m_bStop = false;
            List<CReadWriteParameter> parameterList;
            lock (m_jobLock)
            {
                if (m_bFinished)
                {
                    return;
                }
                parameterList = m_ParameterList;
            }

            // Word 2 of the header is the controller version, word 3 its hardware version; the
            // item layout depends on both.
            ushort[] buffer = new ushort[4];
            CKTCommPInvoke.EvteRiaPIReadHRBlock(1, 4, buffer);

            int nDone = 0;
            foreach (CReadWriteParameter parameter in parameterList)
            {
                if (m_StopEvent.WaitOne(0))
                {
                    // Stopped from outside: the job stays pending and the next start runs it again.
                    return;
                }

                string strPreActionError;
                RWParameterErrorEnum parameterError = m_ktsppscm.preCommandAction(out strPreActionError);
                if (parameterError != RWParameterErrorEnum.OK)
                {
                    parameter.errorEnum = parameterError;
                    parameter.errorText = strPreActionError;
                }
                else
                {
                    processParameter(parameter, buffer[2], buffer[3]);
                }
                parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();

                nDone++;
                if (m_progressDelegate != null)
                {
                    CProgressEventArgs args = new CProgressEventArgs(nDone * 100 / parameterList.Count, m_strActionName,
                        parameter.errorEnum != RWParameterErrorEnum.OK);
                    m_progressDelegate(m_ktsppscm, args);
                    if (args.cancel)
                    {
                        break;
                    }
                }
            }

            lock (m_jobLock)
            {
                if (parameterList == m_ParameterList)
                {
                    m_bFinished = true;
                }
            }
        }

        /// <summary>
        /// Reads or writes one parameter of the job for the controller version and hardware version.
        /// </summary>
        protected abstract void processParameter(CReadWriteParameter parameter, ushort nVersion, ushort nHWVersion);
    }
}
