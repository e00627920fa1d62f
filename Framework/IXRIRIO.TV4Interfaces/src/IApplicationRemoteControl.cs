using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The program's control of files, communication and views, offered to add-ons through the
    /// additional value "ApplicationRemoteControl".
    /// </summary>
    public interface IApplicationRemoteControl
    {
        string fileName { get; }
        CTV4VersionInfo getVersionInfo();

        /// <summary>
        /// The tree nodes selected in the views.
        /// </summary>
        List<IBaseTreeNode> currentSelectedTreeNodes { get; }

        bool openDirectory(IBaseDirectoryTreeNode a_directory);
        void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode);

        /// <summary>
        /// Registers a command by name that add-ons and the program call with executeCommand.
        /// </summary>
        void registerCommand(string a_strName, Delegate a_command);
        object executeCommand(string a_strName, params object[] a_args);

        event EventHandler versionChangedEvent;
        event EventHandler currentDirectoryChangedEvent;
        event EventHandler parametersRebuildAndTreeVisualsEvent;
        event EventHandler<CRebuildAllEventArgs> allChangedEvent;
    }
}
