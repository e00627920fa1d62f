namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// The struct of one command, with the planned durations of reading and writing it.
    /// </summary>
    public class CItemStruct<R, W> : CStruct<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        private CCommunicationCommand<R, W> m_command;
        private int m_nReadDuration;
        private int m_nWriteDuration;

        public CItemStruct(string a_strName)
            : base(a_strName)
        {
        }

        /// <summary>
        /// A struct holding only the given parameter, named after it.
        /// </summary>
        public CItemStruct(CParameter<R, W> a_parameter)
            : base(a_parameter.id)
        {
            parameters.Add(a_parameter);
        }

        public CCommunicationCommand<R, W> command
        {
            get { return m_command; }
            set { m_command = value; }
        }

        /// <summary>
        /// Planned duration of reading the command in ms, set by the database's duration parameters.
        /// </summary>
        public int readDuration
        {
            get { return m_nReadDuration; }
            set { m_nReadDuration = value; }
        }

        public int writeDuration
        {
            get { return m_nWriteDuration; }
            set { m_nWriteDuration = value; }
        }
    }
}
