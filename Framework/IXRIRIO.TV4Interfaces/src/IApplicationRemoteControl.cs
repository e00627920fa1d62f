using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SSGUIF;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The program's control of files, communication and views, offered to add-ons through the
    /// additional value "ApplicationRemoteControl".
    /// </summary>
    public interface IApplicationRemoteControl : IApplicationControlManagerBase
    {
        string fileName { get; set; }
        CTV4VersionInfo getVersionInfo();

        /// <summary>
        /// The tree nodes selected in the views.
        /// </summary>
        List<IBaseTreeNode> currentSelectedTreeNodes { get; }

        void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode);

        event EventHandler versionChangedEvent;
        event EventHandler currentDirectoryChangedEvent;
        event EventHandler parametersRebuildAndTreeVisualsEvent;
        event EventHandler<CRebuildAllEventArgs> allChangedEvent;
        event EventHandler isOnlineModeChangedEvent;

        /// <summary>
        /// The parameter set was changed since it was loaded, read or saved.
        /// </summary>
        bool isModified();

        void clearModified();

        /// <summary>
        /// The customer data of the loaded parameter file.
        /// </summary>
        IProjectData projectData { get; }

        /// <summary>
        /// Highlights the nodes in the views; a call replaces the highlights given before under the
        /// same guid (an empty list clears them).
        /// </summary>
        void flashTreeNodes(IEnumerable<CFlashInfo> a_flashInfos, Guid a_guid);

        /// <summary>
        /// Creates an empty virtual folder (not part of the module database) of that type below
        /// the parent.
        /// </summary>
        ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_parent, IDirectoryType a_directoryType);

        /// <summary>
        /// Adds to a virtual folder a node that stands for a node of the tree; a_bLast on the last
        /// node of a batch raises the tree's events.
        /// </summary>
        void addVirtualTreeNode(ITV4DirectoryTreeNode a_directory, IBaseTreeNode a_linkedNode, IDirectoryType a_directoryType, bool a_bLast);

        /// <summary>
        /// Removes a virtual folder (with its nodes) or a virtual node from the tree.
        /// </summary>
        void deleteVirtualTreeNode(IBaseTreeNode a_node);

        /// <summary>
        /// Adds to the virtual folder a value parameter that the module database does not hold; its
        /// id is the first from a_nStartID on that is free.
        /// </summary>
        ITV4TreeNode createVirtualValueParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strFormat, string a_strUnit, double a_dMin, double a_dMax, double a_dDefault, string a_strCommunicationItem, int a_nStartID);

        /// <summary>
        /// Adds to the virtual folder a string parameter that the module database does not hold.
        /// </summary>
        ITV4TreeNode createVirtualStringParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strUnit, double a_dMin, double a_dMax, string a_strDefault, string a_strCommunicationItem, int a_nStartID);

        /// <summary>
        /// Adds to the virtual folder a combo parameter that the module database does not hold,
        /// offering the entries.
        /// </summary>
        ITV4TreeNode createVirtualComboParameter(string a_strName, ITV4DirectoryTreeNode a_directory, TTreeItemFlags a_flags, string a_strComment, string a_strHelp, string a_strUnit, double a_dMin, double a_dMax, double a_dDefault, string a_strCommunicationItem, IList<CVirtualComboEntry> a_entries, int a_nStartID);

        /// <summary>
        /// Adds the nodes to the virtual folder: a parameter node as a linked node, a directory
        /// node as a new folder of the type with its parameters and subdirectories alike.
        /// </summary>
        void addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_directory, List<IBaseTreeNode> a_nodes, IDirectoryType a_directoryType);

        /// <summary>
        /// Writes the virtual folders of the type with their linked nodes into the data set.
        /// </summary>
        void saveVirtualTreeToDataset(CTurboDataSet a_dataSet, IDirectoryType a_directoryType);

        /// <summary>
        /// Makes the virtual folders of the type that the data set holds again (raises no events).
        /// </summary>
        void loadVirtualTreeFromDataset(CTurboDataSet a_dataSet, IDirectoryType a_directoryType);

        /// <summary>
        /// While online, the parameters of the added directories are read besides those of the
        /// current directory.
        /// </summary>
        void addDirectoryToOnlineMode(ITV4DirectoryTreeNode a_directory);
        void removeDirectoryFromOnlineMode(ITV4DirectoryTreeNode a_directory);

        /// <summary>
        /// Raised once the program has started (the main window is shown).
        /// </summary>
        event EventHandler appStartedEvent;

        /// <summary>
        /// Raised by flashTreeNodes with the caller's new list.
        /// </summary>
        event EventHandler<CFlashItemsEventArgs> flashItemsEvent;

        /// <summary>
        /// Raised by onContextMenuPopup before a context menu opens.
        /// </summary>
        event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;

        ITV4DirectoryTreeNode currentDirectory { get; }

        /// <summary>
        /// The tree nodes copied to the clipboard.
        /// </summary>
        List<IBaseTreeNode> clipboardData { get; }

        /// <summary>
        /// The entries made by createTreeViewContextMenuItems.
        /// </summary>
        IEnumerable<CTV4ContextMenuItem> treeViewContextMenuItems { get; }

        /// <summary>
        /// Shows the directory as the one about to open.
        /// </summary>
        void previewOpenDirectory(ITV4DirectoryTreeNode a_directory);

        void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);

        /// <summary>
        /// Makes the entries the program offers in the context menu of the directory.
        /// </summary>
        void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_node, bool a_bOnline);

        void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args);

        /// <summary>
        /// Reads the parameters of the nodes (with a_bIncludeChildren those below them too) from
        /// the device, then calls the callback.
        /// </summary>
        void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback = null, object a_tag = null);

        /// <summary>
        /// Writes the parameters of the nodes (with a_bIncludeChildren those below them too) to the
        /// device, then calls the callback.
        /// </summary>
        void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback = null, object a_tag = null);

        /// <summary>
        /// Sets the parameters below the nodes to their defaults.
        /// </summary>
        void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes);

        /// <summary>
        /// As the other form, with GUIModeHandling.Normal.
        /// </summary>
        void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, asyncCommunicationDelegate a_callback, object a_tag);

        /// <summary>
        /// Raises the collected changes.
        /// </summary>
        void fireEvents();

        /// <summary>
        /// Raised before the database is loaded in another version.
        /// </summary>
        event EventHandler versionChangingEvent;

        /// <summary>
        /// Raised instead of versionChangedEvent when the version change announced by
        /// versionChangingEvent failed.
        /// </summary>
        event EventHandler versionNotChangedEvent;

        /// <summary>
        /// The user's own folder for files of the current module; created when missing.
        /// </summary>
        string localModuleFilesPath { get; }

        /// <summary>
        /// Writes the parameters of the nodes: a_bCheckRange leaves out (with an error message)
        /// values outside their range, a_bReadBack reads the written parameters again,
        /// a_bWithDependents writes the parameters their hooks name too.
        /// </summary>
        void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, asyncCommunicationDelegate a_callback, bool a_bCheckRange, bool a_bReadBack, bool a_bWithDependents, object a_tag);

        /// <summary>
        /// Opens the device connection for a run of reads and writes (one id for the run); it stays
        /// open until the last run is closed by beginDisconnectFromDevice.
        /// </summary>
        void beginConnectToDevice(Guid a_sessionId, asyncCommunicationDelegate a_callback, bool a_bShowProgress = true, bool a_bShowErrorMessages = true, object a_tag = null);
        void beginDisconnectFromDevice(Guid a_sessionId, asyncCommunicationDelegate a_callback, bool a_bShowProgress = true, object a_tag = null);

        void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag = null, bool a_bOnlyVisible = true);
        void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag = null);

        /// <summary>
        /// The communication settings of the current protocol: a value by name (null when the
        /// protocol has none) and the names; setCommunicationParams hands changed values to the
        /// protocol's communication library.
        /// </summary>
        string getCommunicationParamameter(string a_strName);
        string[] getCommunicationParameterNames();
        void setCommunicationParams(SortedList<string, string> a_parameters);

        /// <summary>
        /// Holds the program's events back until the matching resumeEventSystem; the changes
        /// collected meanwhile are raised then.
        /// </summary>
        void suspendEventSystem();
        void resumeEventSystem();

        /// <summary>The user's answer whether to go on with unsaved changes (saving them first).</summary>
        bool checkSaveRequired();

        /// <summary>Sets all parameters to their defaults.</summary>
        void loadDefaults();

        /// <summary>
        /// Converts the values to another version of the module; true when the module is at that
        /// version afterwards.
        /// </summary>
        bool convertVersion(int a_nVersionNr, out bool a_bDataLossWarning, out bool a_bValuesChanged, out bool a_bHasVariableSettings);

        /// <summary>
        /// Raised before parameters are read from the device (online mode: readOnlineParametersEvent)
        /// or written to it; parameters a handler removes are not read or written.
        /// </summary>
        event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
        event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
        event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;

        /// <summary>
        /// Raised when a parameter file has been read, before its values are taken over.
        /// </summary>
        event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;

        /// <summary>
        /// Raised when a parameter file is saved, before it is written.
        /// </summary>
        event EventHandler<CFileOperationEventArgs> saveFileEvent;

        /// <summary>
        /// Edits the parameters of the selected tree nodes with the program's dialogs.
        /// </summary>
        void editCurrentSelectedTreeNodes();

        /// <summary>
        /// Gives a tree node the keyboard focus in the views.
        /// </summary>
        void focusTreeNode(IBaseTreeNode a_treeNode);

        void goOnline();

        /// <summary>
        /// Raised when the user resets the layout of the main window.
        /// </summary>
        event EventHandler resetLayoutEvent;

        /// <summary>
        /// Highlights the named GUI elements of the main window (an empty list ends it).
        /// </summary>
        void flashGUIElements(IList<string> a_strGUIElementNames);

        /// <summary>
        /// The screen rectangle (a Rect) of a named GUI element or of a tree node in the views;
        /// null when the GUI does not show it.
        /// </summary>
        object getGUIElementRect(string a_strGUIElementName);
        object getTreeNodeRect(IBaseTreeNode a_treeNode);
        event EventHandler isDeviceConnectionOpenChangedEvent;

        /// <summary>
        /// Raised when a cycle of online mode failed.
        /// </summary>
        event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;

        /// <summary>
        /// Raised when all parameters were set to their defaults.
        /// </summary>
        event EventHandler defaultsLoadedEvent;

        /// <summary>
        /// Raised before the program closes; a handler may cancel. appNotClosingEvent follows when
        /// one did.
        /// </summary>
        event EventHandler<CAppClosingEventArgs> appClosingEvent;
        event EventHandler appNotClosingEvent;

        /// <summary>
        /// Runs the delegate with the arguments between two device commands (so that tree changes
        /// are ordered with the device traffic), on the GUI thread.
        /// </summary>
        void beginExecuteDelegateInCommunicationThread(Delegate a_delegate, params object[] a_args);

        /// <summary>
        /// Moves nodes of a virtual folder before another node of it (to its end for null).
        /// </summary>
        void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_nodes, IBaseTreeNode a_before);

        /// <summary>
        /// Prints a GUI element (a WPF FrameworkElement) as the program prints its views.
        /// </summary>
        void printFrameworkElement(object a_element);

        bool saveFileAs(IBaseDirectoryTreeNode a_directory);
        void printDirectory(IBaseDirectoryTreeNode a_directory);
        void exportFileDialog(IBaseDirectoryTreeNode a_directory);

        /// <summary>
        /// True while the device connection is in use (online mode or a running command).
        /// </summary>
        bool isDeviceConnectionOpen { get; }

        void goOffline();

        /// <summary>
        /// Reads all readable parameters of the module from the device.
        /// </summary>
        void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag = null);

        /// <summary>
        /// Writes the parameters of the nodes; with a_bCheckRange values out of range are left out,
        /// with a_bWithBlockingError an error of one parameter makes the write fail.
        /// </summary>
        void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bShowErrorMessages, bool a_bRefreshFirmwareCache, GUIModeHandling a_guiModeHandling, asyncCommunicationDelegate a_callback, bool a_bCheckRange, bool a_withBlockingError, bool a_useCurrentPassword, object a_tag = null);

        /// <summary>
        /// The tree node under the mouse in the views; null when none.
        /// </summary>
        IBaseTreeNode currentHoverTreeNode { get; }
        event EventHandler currentHoverTreeNodeChangedEvent;

        /// <summary>
        /// Raised by fireEvents when the selected tree nodes changed since the last call.
        /// </summary>
        event EventHandler currentSelectedTreeNodesChangedEvent;

        event EventHandler fileNameChangedEvent;

        /// <summary>
        /// Raised by fireEvents when nothing has changed that the views must rebuild.
        /// </summary>
        event EventHandler rebuildNothingEvent;

        /// <summary>
        /// Raised for each parameter written to a parameter file: a handler may change the id it
        /// is stored under.
        /// </summary>
        event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;

        /// <summary>
        /// Raised for each parameter read from a parameter file: a handler may change the id of
        /// the parameter it is taken for.
        /// </summary>
        event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;

        /// <summary>
        /// Marks everything as changed; the views rebuild at the next fireEvents.
        /// </summary>
        void invalidateAll();

        /// <summary>
        /// Starts another instance of the program with a new file of the module.
        /// </summary>
        void newFile(string a_strModuleKey, int a_nVersionNr, string[] a_strAddCommandLineArgs);

        /// <summary>
        /// Writes the values below the directory tree node to the file, which becomes the current file.
        /// </summary>
        void saveFileAs(string a_strFileName, IBaseTreeNode a_directoryTreeNode);

        /// <summary>
        /// Loads a parameter file that has been read already, running as the action; false when
        /// the user kept unsaved changes by cancelling.
        /// </summary>
        bool loadFile(string a_strFileName, ITroFile a_file, TTV4Action a_action);

        /// <summary>
        /// Saves under the current file name (see saveFile of the program); false when cancelled.
        /// </summary>
        bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode);

        /// <summary>
        /// Raised when a communication command broke off with an error of the connection.
        /// </summary>
        event EventHandler fatalCommunicationErrorEvent;

        /// <summary>
        /// Holds the program's processing of database changes (the events the views follow) back
        /// until the matching resumeDatabaseProcessing, as suspendEventSystem does.
        /// </summary>
        void pauseDatabaseProcessing();
        void resumeDatabaseProcessing();
    }
}
