using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// Represents a service that gives access to the parts of the program that the export uses.
    /// </summary>
    public interface ITrovisViewModuleService
    {
        IBaseDatabase Database { get; }

        string CurrentModuleKey { get; }

        bool IsModuleChangeActive { get; }

        string LocalFilesPath { get; }

        string TrovisFamilyFileExtension { get; }

        event EventHandler VersionConverted;

        void ActivateAutomatedMessageBoxProvider();

        void DeactivateAutomatedMessageBoxProvider();

        void ChangeUserLevel(int a_userLevelNumber);

        void RestoreUserLevel();

        void ForceUserInterfaceUpdate();

        void GoToTreeNode(IBaseTreeNode a_treeNode);

        /// <summary>
        /// The export's activities run on a worker thread; view models route changes to bound
        /// collections through this.
        /// </summary>
        void InvokeInDispatcherThread(Action a_invokeAction);

        /// <summary>
        /// False ends the export after the module check.
        /// </summary>
        bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion);

        bool IsVersionSupported(int a_version);

        void LoadDefaultDataSet();

        void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null);

        void SaveDataSet(string a_filePath);
    }
}
