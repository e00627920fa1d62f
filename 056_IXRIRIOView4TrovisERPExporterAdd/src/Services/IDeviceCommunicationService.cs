using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that provides device communication.
    /// </summary>
    public interface IDeviceCommunicationService
    {
        /// <summary>
        /// Begins to connect to device.
        /// </summary>
        /// <param name="a_callback">Callback if the task is done or if an error occurred.</param>
        void BeginConnectToDevice(Action<bool, string> a_callback);

        /// <summary>
        /// Begins to disconnect to device.
        /// </summary>
        /// <param name="a_callback">Callback if the task is done or if an error occurred.</param>
        void BeginDisconnectFromDevice(Action<bool, string> a_callback);

        /// <summary>
        /// Begins to read data from device.
        /// </summary>
        /// <param name="a_callback">Callback if the task is done or if an error occurred. Returns a success flag, the error message and the parameter value.</param>
        void BeginRead(string a_parameterId, Action<bool, string, string> a_callback);

        /// <summary>
        /// Begins to read device.
        /// </summary>
        /// <param name="a_callback">Callback if the task is done or if an error occurred.</param>
        void BeginReadDevice(Action<bool, string> a_callback);

        /// <summary>
        /// Begins to read tree nodes to device.
        /// </summary>
        /// <param name="a_treeNodes">Tree nodes to be read from device.</param>
        /// <param name="a_callback">Callback if the task is done or if an error occurred.</param>
        void BeginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback);

        /// <summary>
        /// Begins to write tree nodes to device.
        /// </summary>
        /// <param name="a_treeNodes">Tree nodes to be written to device.</param>
        /// <param name="a_callback">Callback if the task is done or if an error occurred.</param>
        void BeginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, Action<bool, string> a_callback);

        /// <summary>
        /// Sets the TrovisView is device communication to off-line.
        /// </summary>
        void GoOffline();

        /// <summary>
        /// Gets a value indicating whether TrovisView has device communication and is on-line. 
        /// </summary>
        /// <returns>Returns a <see cref="bool"/> value indicating whether TrovisView has device communication and is on-line.</returns>
        bool IsOnline();
    }
}
