using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// Settings and state of an SSP driver, as the SSP monitor shows them.
    /// </summary>
    public interface ISSPSettings
    {
        CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> fastestReadCommand { get; }
        string databaseFileName { get; }
        string connection { get; set; }
        string language { get; set; }
        ILogging log { get; set; }
        int baud { get; set; }
        int manualCommandDelay { get; set; }
        int addReadCommandDelay { get; set; }
        int addWriteCommandDelay { get; set; }
        int standardCommandsTimeout { get; set; }
        int openWaitTime { get; set; }
        bool reopen { get; set; }
        UInt16 deviceType { get; set; }
        int serialNumber { get; set; }
        /// <summary>
        /// The get-only members report the driver's state; only the settable ones can be changed
        /// through the settings.
        /// </summary>
        int lastAnswerSerialNumber { get; }
        bool isOpen { get; }
        int maxBusyRetries { get; set; }
        int busyWait { get; set; }
        int maxErrorRetries { get; set; }
        DateTime lastAswerReceived { get; }

        void startMonitor();
        void stopMonitor();
        void openConnection();
        void closeConnection();
        void loadDatabase(string a_strFilename, bool a_bBinary);
        void readParametersFromDevice(IList<CReadWriteParameter> a_ParameterList, bool a_bLoop, ProgressDelegate a_progessDelegate);
        void writeParametersToDevice(IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progessDelegate);
    }
}
