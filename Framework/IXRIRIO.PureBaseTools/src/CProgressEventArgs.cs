using System;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Progress of a longer operation. The handler may set cancel to stop the operation.
    /// </summary>
    public class CProgressEventArgs : EventArgs
    {
        private int m_nProgress;
        private string m_strAction;
        private bool m_bCancel;
        private bool m_bHasError;

        public CProgressEventArgs()
        {
        }

        public CProgressEventArgs(int a_nProgress, string a_strAction, bool a_bHasError)
        {
            m_nProgress = a_nProgress;
            m_strAction = a_strAction;
            m_bHasError = a_bHasError;
        }

        /// <summary>
        /// Progress in percent (0..100).
        /// </summary>
        public int progress
        {
            get { return m_nProgress; }
            set { m_nProgress = value; }
        }

        /// <summary>
        /// Name of the action that is running.
        /// </summary>
        public string action
        {
            get { return m_strAction; }
            set { m_strAction = value; }
        }

        public bool cancel
        {
            get { return m_bCancel; }
            set { m_bCancel = value; }
        }

        public bool hasError
        {
            get { return m_bHasError; }
            set { m_bHasError = value; }
        }
    }
}
