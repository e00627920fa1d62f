using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SdcWPFGUI.SdcSSP5GUI
{
    /// <summary>
    /// A named group of parameters and the read or write that runs on it in its own thread.
    /// </summary>
    internal class CSSPGroup
    {
        private readonly IList<CReadWriteParameter> m_parameters;
        private Thread m_thread;
        private volatile bool m_bAbort;
        private volatile bool m_bDone = true;
        private RWParameterErrorEnum m_error = RWParameterErrorEnum.OK;

        public CSSPGroup(IList<CReadWriteParameter> a_parameters)
        {
            m_parameters = a_parameters;
        }

        public IList<CReadWriteParameter> members
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Starts the action on the group's parameters; an exception of the action marks every
        /// parameter with ERROR_EXCEPTION and its message.
        /// </summary>
        public void start(Action<IList<CReadWriteParameter>, ProgressDelegate> a_action)
        {
            m_bAbort = false;
            m_bDone = false;
            m_error = RWParameterErrorEnum.OK;
            m_thread = new Thread(() =>
            {
                try
                {
                    a_action(m_parameters, onProgress);
                }
                catch (Exception x)
                {
                    foreach (CReadWriteParameter parameter in m_parameters)
                    {
                        parameter.errorEnum = RWParameterErrorEnum.ERROR_EXCEPTION;
                        parameter.errorText = x.Message;
                    }
                }
                foreach (CReadWriteParameter parameter in m_parameters)
                {
                    if (parameter.errorEnum != RWParameterErrorEnum.OK)
                    {
                        m_error = parameter.errorEnum;
                        break;
                    }
                }
                m_bDone = true;
            });
            m_thread.IsBackground = true;
            m_thread.Name = "SSP group";
            m_thread.Start();
        }

        private void onProgress(object a_sender, CProgressEventArgs a_args)
        {
            a_args.cancel = m_bAbort;
        }

        /// <summary>
        /// The state of the group: 100 when the action is done, else 0; the error of the first
        /// parameter that failed.
        /// </summary>
        public void getState(out RWParameterErrorEnum a_error, out byte a_nProgress)
        {
            bool bDone = m_bDone;
            a_error = bDone ? m_error : RWParameterErrorEnum.OK;
            a_nProgress = bDone ? (byte)100 : (byte)0;
        }

        /// <summary>
        /// Stops the running action at the driver's next step and waits for it.
        /// </summary>
        public void abort()
        {
            m_bAbort = true;
            Thread thread = m_thread;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }
    }
}
