using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// What screen modules use of the program's control manager (the additional value
    /// "ApplicationRemoteControl"): its GUI thread, its commands, online mode and the settings of
    /// the communication library.
    /// </summary>
    public interface IApplicationControlManagerBase
    {
        /// <summary>Runs methods on the GUI thread.</summary>
        IInvokeObject invokeObject { get; }

        /// <summary>
        /// A communication setting of the current protocol (a column of its row in the module's
        /// table "_Protocols"); null when the protocol has none.
        /// </summary>
        string getCommunicationParamameter(string a_strName);

        /// <summary>
        /// Registers a command by name that add-ons and the program call with executeCommand.
        /// </summary>
        void registerCommand(string a_strName, Delegate a_command);
        object executeCommand(string a_strName, params object[] a_args);

        bool isOnlineMode { get; }
        bool openDirectory(IBaseDirectoryTreeNode a_directory);

        /// <summary>
        /// Raises the collected changes; with a_bAll everything is rebuilt as after a change of the
        /// database's tree (rebuildAllByDatabaseChange).
        /// </summary>
        void fireEvents(bool a_bAll);
    }
}
