namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A database command: its struct and the protocol commands for reading and writing it.
    /// </summary>
    public class CCommunicationCommand<R, W>
        where R : class, IReadWriteCommand<R, W>, new()
        where W : class, IReadWriteCommand<R, W>, new()
    {
        public string id { get; set; }
        public CItemStruct<R, W> Struct { get; set; }
        public R readCommand { get; set; }
        public W writeCommand { get; set; }
        public int readTimeout { get; set; }
        public int writeTimeout { get; set; }
        public bool isReadable { get; set; }
        public bool isWriteable { get; set; }
        /// <summary>
        /// True for commands the driver adds itself, not loaded from the database.
        /// </summary>
        public bool isGenerated { get; set; }
        public CResponseCodeTable respCodeTable { get; set; }

        public override string ToString()
        {
            return id;
        }
    }
}
