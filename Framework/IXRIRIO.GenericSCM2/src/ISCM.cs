using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.GenericSCM2
{
    /// <summary>
    /// A serial communication module (SCM): connects to a device over one of the possible
    /// connections, takes communication parameters by name and reads and writes parameters by id,
    /// once in the background or cyclically.
    /// </summary>
    public interface ISCM
    {
        string connection { get; set; }
        ILogging log { get; set; }
        string language { get; set; }
        string moduleName { get; set; }

        void connectToDevice();
        void disconnectFromDevice();
        bool isDeviceConnected();
        IList<CConnectionInfo> getPossibleConnections();
        bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet);
        void setCommunicationParameter(string a_strParameterName, string a_strParameterValue);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();
        void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList);
        void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);
        void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);
        void stopAllThreads();
    }
}
