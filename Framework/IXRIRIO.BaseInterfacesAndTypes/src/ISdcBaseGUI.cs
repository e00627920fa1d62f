using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// A communication library with its dialogs, created by the program from the protocol library
    /// name.
    /// </summary>
    public interface ISdcBaseGUI : IDisposable
    {
        /// <summary>
        /// The connection to the device, null until the server dialog has connected.
        /// </summary>
        IRemoteClientConnection remoteClientConnection { get; }
        string language { get; set; }
        string serverDialogName { get; }
        bool hasConnectionDialog { get; }
        bool hasAddressingDialog { get; }
        string connectionDialogName { get; }
        string addressingDialogName { get; }
        string[] otherDialogNames { get; }

        void showServerDialog(bool a_bShowAlways);
        void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg);
        void showConnectionDialog();
        string showAddressingDialog(string a_strCurrentAddress);
        void showOtherDeviceDialog(Int32 a_nIndex);

        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();

        string getParameterErrorText(CReadWriteParameter a_readWriteParameter);
        string getParameterErrorEnumText(RWParameterErrorEnum a_error);
    }
}
