using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// A named group of parameters and the read or write that the communication module runs on it;
    /// the module reports the progress, which may cancel it.
    /// </summary>
    internal class CSCSGroup
    {
        private volatile int m_nProgress;
        private volatile bool m_bAbort;

        public CSCSGroup(IList<CReadWriteParameter> a_parameters)
        {
            members = a_parameters;
        }

        public IList<CReadWriteParameter> members { get; }

        /// <summary>
        /// Reports the progress to the group; an empty group is done at once.
        /// </summary>
        public ProgressDelegate start()
        {
            m_bAbort = false;
            m_nProgress = members.Count == 0 ? 100 : 0;
            return onProgress;
        }

        /// <summary>
        /// A cyclic read: the values are the module's latest, the group is done at once.
        /// </summary>
        public void startCyclic()
        {
            m_nProgress = 100;
        }

        private void onProgress(object a_sender, CProgressEventArgs a_args)
        {
            m_nProgress = a_args.progress;
            a_args.cancel = m_bAbort;
        }

        public void abort()
        {
            m_bAbort = true;
            m_nProgress = 100;
        }

        /// <summary>
        /// The progress in percent; once done, the error of the first parameter that failed.
        /// </summary>
        public void getState(out RWParameterErrorEnum a_error, out byte a_nProgress)
        {
            a_nProgress = (byte)m_nProgress;
            a_error = RWParameterErrorEnum.OK;
            if (a_nProgress < 100)
            {
                return;
            }
            foreach (CReadWriteParameter parameter in members)
            {
                if (parameter.errorEnum != RWParameterErrorEnum.OK)
                {
                    a_error = parameter.errorEnum;
                    return;
                }
            }
        }
    }
}
