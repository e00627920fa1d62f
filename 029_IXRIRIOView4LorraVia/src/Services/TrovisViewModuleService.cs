using System;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// The parts of the program that the export uses: the module database and the application
    /// control manager (the database's additional value "ApplicationRemoteControl").
    /// </summary>
    public class TrovisViewModuleService : ITrovisViewModuleService
    {
        private const string MESSAGE_BOX_PROVIDER = "MessageBoxProvider";

        private readonly IApplicationRemoteControl m_applicationRemoteControl;
        private object m_userMessageBoxProvider;
        private int? m_userLevelBeforeChange;

        public TrovisViewModuleService(IBaseDatabase a_database, bool a_isModuleChangeActive)
        {
            Database = a_database ?? throw new ArgumentNullException(nameof(a_database), "The database may not be null!");
            IsModuleChangeActive = a_isModuleChangeActive;
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.versionChangingEvent += (sender, e) => VersionConverting?.Invoke(this, e);
            m_applicationRemoteControl.versionChangedEvent += (sender, e) => VersionConverted?.Invoke(this, e);
        }

        public IBaseDatabase Database { get; }

        public IApplicationRemoteControl ApplicationRemoteControl
        {
            get { return m_applicationRemoteControl; }
        }

        public string CurrentModuleKey
        {
            get { return ((CBaseDatabase)Database).moduleKey; }
        }

        /// <summary>
        /// Set while the program was started by a module change of an export, until that export ends.
        /// </summary>
        public bool IsModuleChangeActive { get; set; }

        public string LocalFilesPath
        {
            get { return m_applicationRemoteControl.localModuleFilesPath; }
        }

        /// <summary>
        /// "tro", with the family of the program appended ("tro_ABC") where one is configured.
        /// </summary>
        public string TrovisFamilyFileExtension
        {
            get { return string.IsNullOrEmpty(CApplicationConfig.family) ? "tro" : "tro_" + CApplicationConfig.family; }
        }

        public event EventHandler VersionConverted;

        public event EventHandler VersionConverting;

        public void ActivateAutomatedMessageBoxProvider()
        {
            object provider = Database.getAdditionalValue(MESSAGE_BOX_PROVIDER);
            if (provider is AutomatedMessageBoxProvider)
            {
                return;
            }
            m_userMessageBoxProvider = provider;
            Database.setAdditionalValue(MESSAGE_BOX_PROVIDER, new AutomatedMessageBoxProvider());
        }

        public void DeactivateAutomatedMessageBoxProvider()
        {
            if (Database.getAdditionalValue(MESSAGE_BOX_PROVIDER) is AutomatedMessageBoxProvider)
            {
                Database.setAdditionalValue(MESSAGE_BOX_PROVIDER, m_userMessageBoxProvider);
            }
        }

        /// <summary>
        /// The level before the first change is kept for RestoreUserLevel.
        /// </summary>
        public void ChangeUserLevel(int a_userLevelNumber)
        {
            m_userLevelBeforeChange ??= Database.userLevel;
            Database.userLevel = a_userLevelNumber;
        }

        public void RestoreUserLevel()
        {
            if (m_userLevelBeforeChange.HasValue)
            {
                Database.userLevel = m_userLevelBeforeChange.Value;
                m_userLevelBeforeChange = null;
            }
        }

        public void ForceUserInterfaceUpdate()
        {
            m_applicationRemoteControl.fireEvents(true);
        }

        public void GoToTreeNode(IBaseTreeNode a_treeNode)
        {
            m_applicationRemoteControl.ensureVisibilityOfTreeNode(a_treeNode);
        }

        /// <summary>
        /// Runs the action on the thread of the program's window (the database's invoke object);
        /// without one, on the calling thread.
        /// </summary>
        public void InvokeInDispatcherThread(Action a_invokeAction)
        {
            IInvokeObject invokeObject = ((CBaseDatabase)Database).invokeObject as IInvokeObject;
            if (invokeObject != null && invokeObject.isInvokeRequired)
            {
                invokeObject.invoke(a_invokeAction);
            }
            else
            {
                a_invokeAction();
            }
        }

        public bool IsCorrectModuleActive(string a_trovisViewModuleKey, int a_trovisViewModuleVersion)
        {
            return string.Equals(CurrentModuleKey, a_trovisViewModuleKey, StringComparison.InvariantCultureIgnoreCase)
                && Database.versionTable.currentVersionNr == a_trovisViewModuleVersion;
        }

        public bool IsVersionSupported(int a_version)
        {
            return ((CBaseVersionTable)Database.versionTable).containsVersion(a_version);
        }

        public void LoadDefaultDataSet()
        {
            m_applicationRemoteControl.setTreeNodesToDefault(new[] { Database.currentTreeTable.rootNode });
        }

        /// <summary>
        /// Starts the program anew with the module in that version and the arguments.
        /// </summary>
        public void LoadModule(string a_trovisViewModuleKey, int a_trovisViewModuleVersion, string a_commandLineArgumentsString = null)
        {
            m_applicationRemoteControl.newFile(a_trovisViewModuleKey, a_trovisViewModuleVersion,
                a_commandLineArgumentsString == null ? new string[0] : new[] { a_commandLineArgumentsString });
        }

        /// <summary>
        /// Saves all values of the module to the file (its folder is created).
        /// </summary>
        public void SaveDataSet(string a_filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(a_filePath)));
            m_applicationRemoteControl.saveFileAs(a_filePath, Database.currentTreeTable.rootNode);
        }
    }
}
