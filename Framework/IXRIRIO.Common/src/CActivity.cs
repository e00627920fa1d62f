using System;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A step whose work (doWork) runs on the calling thread between the events Executing and
    /// Executed. An exception of the work becomes the step's error.
    /// </summary>
    public abstract class CActivity : CNotifyPropertyChangedObject, IActivity
    {
        private string m_strName;
        private string m_strErrorMessage;
        private string m_strMessage;
        private bool m_bCancelled;
        private bool m_bExecuted;

        protected CActivity(string a_strName)
        {
            m_strName = a_strName;
        }

        public event EventHandler Executing;
        public event EventHandler Executed;
        public event EventHandler Reset;

        public string name
        {
            get { return m_strName; }
            set { setProperty(ref m_strName, value); }
        }

        /// <summary>
        /// Null while the step has no error.
        /// </summary>
        public string errorMessage
        {
            get { return m_strErrorMessage; }
            private set
            {
                setProperty(ref m_strErrorMessage, value);
                raisePropertyChangedEvent(nameof(isFailed));
            }
        }

        /// <summary>
        /// A note of the step that is no error.
        /// </summary>
        public string message
        {
            get { return m_strMessage; }
            set { setProperty(ref m_strMessage, value); }
        }

        public bool isFailed
        {
            get { return m_strErrorMessage != null; }
        }

        public bool isCancelled
        {
            get { return m_bCancelled; }
            private set { setProperty(ref m_bCancelled, value); }
        }

        public bool isExecuted
        {
            get { return m_bExecuted; }
            private set { setProperty(ref m_bExecuted, value); }
        }

        protected abstract void doWork();

        public virtual void execute()
        {
            Executing?.Invoke(this, EventArgs.Empty);
            try
            {
                if (!isCancelled)
                {
                    doWork();
                }
            }
            catch (Exception e)
            {
                setError(e.Message);
            }
            isExecuted = true;
            Executed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void cancel()
        {
            isCancelled = true;
        }

        /// <summary>
        /// Clears error, message and cancel, so that the step can run again.
        /// </summary>
        public virtual void reset()
        {
            errorMessage = null;
            message = null;
            isCancelled = false;
            isExecuted = false;
            Reset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The first error is kept; later ones are added on new lines.
        /// </summary>
        public void setError(string error)
        {
            string strError = error ?? string.Empty;
            errorMessage = m_strErrorMessage == null ? strError : m_strErrorMessage + Environment.NewLine + strError;
        }
    }
}
