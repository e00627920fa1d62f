using IXRIRIO.CoreObjects;
using System;
using System.Linq;
using System.Windows.Threading;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Services
{
    /// <summary>
    /// Represents a service that provides access to the TrovisView parts that are used by the Trovis ERP Exporter.
    /// </summary>
    public interface ITrovisViewModuleService
    {
        /// <summary>
        /// Activates automated message box provider.
        /// </summary>
        void ActivateAutomatedMessageBoxProvider();

        /// <summary>
        /// Sets the user level of TrovisView to the specified user level number.
        /// </summary>
        /// <param name="a_userLevelNumber">The user level number to which to change the user level.</param>
        /// <remarks>Only call this method from the UI thread if you are using the Trovis View 4.16 version.</remarks>
        void ChangeUserLevel(int a_userLevelNumber);

        /// <summary>
        /// Gets the key of the currently active module.
        /// </summary>
        string CurrentModuleKey { get; }

        /// <summary>
        /// Gets the database.
        /// </summary>
        IBaseDatabase Database { get; }

        /// <summary>
        /// Deactivates automated message box provider.
        /// </summary>
        void DeactivateAutomatedMessageBoxProvider();

        /// <summary>
        /// Gets the dispatcher of the UI thread.
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Forces the update of the whole user interface of TrovisView.
        /// </summary>
        void ForceUserInterfaceUpdate();

        /// <summary>
        /// Method that gets Trovis View version as a string.
        /// </summary>
        /// <returns>Returns a <see cref="string"/> with the Trovis View version, e.g. "4.17".</returns>
        string GetTV4Version();

        /// <summary>
        /// Goes to the specified parameter tree node.
        /// </summary>
        /// <param name="a_treeNode">The tree node within the parameter tree.</param>
        void GoToTreeNode(IBaseTreeNode a_treeNode);

        /// <summary>
        /// Invokes an action in the dispatcher thread thus executing the action from within the UI thread.
        /// </summary>
        /// <param name="a_invokeAction">The action to be invoked.</param>
        void InvokeInDispatcherThread(Action a_invokeAction);

        /// <summary>
        /// Gets a value indicating whether a module change is still ongoing.
        /// </summary>
        bool IsModuleChangeActive { get; }
        /// <summary>
        /// Gets a value indicating whether the module with the specified unique key is the currently active module or not.
        /// </summary>
        /// <param name="a_trovisViewModuleKey">The key to check.</param>
        /// <param name="a_trovisViewModuleVersion">The version to check.</param>
        bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion);

        /// <summary>
        /// Method that checks if the version of the module is supported or not.
        /// </summary>
        /// <param name="a_version">The version that is to be checked.</param>
        /// <returns>Returns a <see cref="bool"/> indicating whether the version of the module is supported or not.</returns>
        bool IsVersionSupported(int a_version);

        /// <summary>
        /// Method that loads the default data set.
        /// </summary>
        void LoadDefaultDataSet();

        /// <summary>
        /// Method that loads a module of the trovis family.
        /// </summary>
        /// <param name="a_trovisViewModuleKey">The key of the module.</param>
        /// <param name="a_trovisViewModuleVersion">The version of the module.</param>
        /// <param name="a_commandLineArgumentsString">Command line parameters to be parsed by the module that is to be loaded.</param>
        void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null);

        /// <summary>
        /// Gets the path of the default file directory.
        /// </summary>
        /// <returns>Returns a <see cref="string"/> with the path of the default file directory.</returns>
        string LocalFilesPath { get; }

        /// <summary>
        /// Restores the user level of TrovisView.
        /// </summary>
        /// <remarks>Only call this method from the UI thread if you are using the Trovis View 4.16 version.</remarks>
        void RestoreUserLevel();

        /// <summary>
        /// Saves the data set to the specified directory.
        /// </summary>
        /// <param name="a_directoryPath">The path of the directory where the data set is to be saved.</param>
        void SaveDataSet(string a_directoryPath);

        /// <summary>
        /// Gets the default Trovis file extension.
        /// </summary>
        string TrovisFamilyFileExtension { get; }

        /// <summary>
        /// An Event (version converted) that is fired when the data set was converted to a newer version.
        /// </summary>
        event EventHandler VersionConverted;

        /// <summary>
        /// An Event (version converting) that is fired when the data set is being converted to a newer version.
        /// </summary>
        event EventHandler VersionConverting;
    }
}
