using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Represents a service that connects to the device and reads and writes it. Each callback gets
    /// a success flag and an error text (and the value read).
    /// </summary>
    public interface IDeviceCommunicationService
    {
        void BeginConnectToDevice(Action<bool, string> a_callback);

        void BeginDisconnectFromDevice(Action<bool, string> a_callback);

        void BeginRead(string a_parameterId, Action<bool, string, string> a_callback);

        void BeginReadDevice(Action<bool, string> a_callback);

        void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback);

        void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback);
    }
}
