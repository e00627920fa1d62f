namespace IXRIRIO.StandardTrovisCommonSIF.EventLogging
{
	using IXRIRIO.StandardTrovisCommonSIF.EventLogging;


	/// <summary>
	/// all possible arbitrary messages that need a parameter for more resolution.
	/// </summary>
	public enum EventLoggingStatusBarArbitraryMessages
	{
		/// <summary>
		/// no arbitrary statuse bar message ID. so loading and converting resource text to message is not needed.
		/// </summary>
		None,
		/// <summary>
		/// client connection is requested. perform action to handle this.
		/// </summary>
		ConnectionRequest,
		/// <summary>
		/// error in data.
		/// </summary>
		DataError,
		/// <summary>
		/// export items to CSV file.
		/// </summary>
		ExportData,
		/// <summary>
		/// data is filtered.
		/// </summary>
		Filter,
		/// <summary>
		/// loading from file.
		/// </summary>
		LoadFromFile,
		/// <summary>
		/// error loading form file.
		/// </summary>
		LoadFromFileError,
		/// <summary>
		/// new event logging data is generated.
		/// </summary>
		NewLoggingData,
		/// <summary>
		/// status bar message is disabled.
		/// </summary>
		NoMessages,
		/// <summary>
		/// event log data is being read from the client.
		/// </summary>
		Reading,
		/// <summary>
		/// reading from the client is canceled.
		/// </summary>
		ReadingAbort,
        /// <summary>
        /// error in reading from the client.
        /// </summary>
        ReadingError,
        /// <summary>
        /// reading progress represent.
        /// </summary>
        ReadingProgress,
        /// <summary>
        /// reading finished without any errors.
        /// </summary>
        ReadingSuccess,
		/// <summary>
		/// event logging table items is writen to a CSV file.
		/// </summary>
		WriteToFile,
	}



	/// <summary>
	/// event logging status bar possible messages.
	/// </summary>
	internal enum StatusBarMessages
	{
		/// <summary>
		/// error in data.
		/// </summary>
		DataError,
		/// <summary>
		/// export items to CSV file.
		/// </summary>
		ExportData,
		/// <summary>
		/// data is filtered.
		/// </summary>
		Filter,
		/// <summary>
		/// loading from file.
		/// </summary>
		LoadFromFile,
		/// <summary>
		/// error loading form file.
		/// </summary>
		LoadFromFileError,
		/// <summary>
		/// new event logging data is generated.
		/// </summary>
		NewLoggingData,
		/// <summary>
		/// status bar message is disabled.
		/// </summary>
		NoMessages,
		/// <summary>
		/// SIF is in online mode.
		/// </summary>
		Online,
		/// <summary>
		/// event log data is being read from the client.
		/// </summary>
		Reading,
		/// <summary>
		/// reading from the client is canceled.
		/// </summary>
		ReadingAbort,
		/// <summary>
		/// error in reading from the client.
		/// </summary>
		ReadingError,
		/// <summary>
		/// SIF is ready to operate. no other actions are active
		/// </summary>
		Ready,
		/// <summary>
		/// event logging table items is writen to a CSV file.
		/// </summary>
		WriteToFile,
	}
}
