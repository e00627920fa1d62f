using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Reading and writing parameters of a device in named groups: an async action starts on the
    /// group and getAsyncGroupState tells its progress (0..100, 100 when done) and its result; each
    /// parameter carries its own error afterwards.
    /// </summary>
    public interface IClientDeviceCommunication
    {
        void clearGroup(string a_strGroupName);
        void clearAllGroups();
        IList<CReadWriteParameter> getGroupMembers(string a_strGroupName);
        void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
        void abortAsyncGroupAction(string a_strGroupName);
        void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress);
    }
}
