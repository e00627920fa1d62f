namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// One parameter to read from or write to a device: its ID, its value as text, and the outcome.
    /// </summary>
    public class CReadWriteParameter
    {
        private string m_strID;
        private string m_strData;
        private long m_nTimeStamp;
        private TParameterErrorInfo m_error = new TParameterErrorInfo();

        public string id
        {
            get { return m_strID; }
            set { m_strID = value; }
        }

        public string data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }

        /// <summary>
        /// Time of the last result in ms; 0 while no result has been set.
        /// </summary>
        public long timeStamp
        {
            get { return m_nTimeStamp; }
            set
            {
                m_nTimeStamp = value;
                if (value != 0)
                {
                    onProcessed();
                }
            }
        }

        /// <summary>
        /// Called when the communication library has processed the parameter (it stamps the
        /// result time).
        /// </summary>
        protected virtual void onProcessed()
        {
        }

        public RWParameterErrorEnum errorEnum
        {
            get { return m_error.errorEnum; }
            set { m_error.errorEnum = value; }
        }

        public string errorText
        {
            get { return m_error.errorText; }
            set { m_error.errorText = value; }
        }

        public TParameterErrorInfo error
        {
            get { return m_error; }
        }

        public override string ToString()
        {
            return m_strID + "=" + m_strData;
        }
    }
}
