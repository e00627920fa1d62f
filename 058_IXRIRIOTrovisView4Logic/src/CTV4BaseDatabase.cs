using System;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Module database of the program. Its items are the program's own classes (directories
     * with screen modules, parameters edited by the GUI's dialogs, tree nodes with full names).
     **/
    public class CTV4BaseDatabase : CBaseDatabase, IOperatingMode
    {
        /// <param name="a_strModuleFullKey">Family and module key, "Family\ModuleKey".</param>
        private volatile TTV4Action m_tv4Action = TTV4Action.None;

        public CTV4BaseDatabase(string a_strModuleFullKey)
        {
            moduleFullKey = a_strModuleFullKey;
            delayMethodInvoker = new CDelayMethodInvoker(this);
        }

        /// <summary>
        /// Raised when the module was loaded and has no texts in the language of the program, so
        /// that they are shown in the module's default language.
        /// </summary>
        public event EventHandler moduleLoadedInDefaultLanguageEvent;

        public event EventHandler tv4ActionChangedEvent;

        /// <summary>
        /// The action the program runs (see COperatingMode).
        /// </summary>
        public TTV4Action tv4Action
        {
            get { return m_tv4Action; }
            set
            {
                if (value == m_tv4Action) {
                    return;
                }
                m_tv4Action = value;
                tv4ActionChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public TTV4Action getAction()
        {
            return tv4Action;
        }

        public int getUserLevel()
        {
            return userLevel;
        }

        /// <summary>
        /// Runs the hook methods of parameters and directories with their delayed operations.
        /// </summary>
        public CDelayMethodInvoker delayMethodInvoker { get; }

        public override void loadDatabase(string a_strFilename, int a_nVersionNr)
        {
            base.loadDatabase(a_strFilename, a_nVersionNr);
            if (!isLanguageAvailable(language)) {
                moduleLoadedInDefaultLanguageEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Family and module key of the loaded module, "Family\ModuleKey".
        /// </summary>
        public string moduleFullKey { get; private set; }

        /// <summary>
        /// Content built by the view function of a directory (see CBaseViewContentPresenter): the
        /// additional value "guiElement" that the view hooks set.
        /// </summary>
        public object guiElement
        {
            get { return getAdditionalValue("guiElement"); }
            set { setAdditionalValue("guiElement", value); }
        }

        /// <summary>
        /// Loads the module database from the module directory the settings name (a directory set
        /// for the current user comes first).
        /// </summary>
        /// <param name="a_nVersionNr">Version to select; a negative number selects the database's current version.</param>
        public void loadModule(int a_nVersionNr)
        {
            string strDirectory = CSettingsManager.getModuleDirectory(moduleFullKey, true);
            string strDatabaseName = CSettingsManager.getModuleDatabaseName(moduleFullKey);
            loadDatabase(Path.Combine(strDirectory, strDatabaseName), a_nVersionNr);
        }

        /// <summary>
        /// True when the database was loaded from the installed module directory, false when from
        /// another one (a directory set for the current user, or a file given directly).
        /// </summary>
        public bool loadedFromMainPath
        {
            get
            {
                string strMainDirectory = CSettingsManager.getModuleDirectory(moduleFullKey, false);
                return !String.IsNullOrEmpty(strMainDirectory)
                    && String.Equals(Path.GetFullPath(strMainDirectory).TrimEnd(Path.DirectorySeparatorChar), moduleDirectory.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
            }
        }

        protected override CBaseParameter createParameter(string a_strType, int a_nId)
        {
            switch (a_strType) {
                case "VALUE":
                    return new CTV4ValueParameter(this, a_nId);
                case "STRING":
                    return new CTV4StringParameter(this, a_nId);
                case "COMBO":
                    return new CTV4ComboParameter(this, a_nId);
                default:
                    return base.createParameter(a_strType, a_nId);
            }
        }

        protected override CBaseDirectory createDirectory(int a_nId)
        {
            return new CTV4Directory(this, a_nId);
        }

        protected override CBaseSeparator createSeparator(string a_strNameId)
        {
            return new CTV4Separator(this, a_strNameId);
        }

        protected override CDirectoryTreeNode createDirectoryTreeNode(int a_nId, CBaseDirectory a_directory)
        {
            return new CTV4DirectoryTreeNode(this, a_nId, a_directory);
        }

        protected override CParameterTreeNode createParameterTreeNode(int a_nId, CBaseParameter a_parameter)
        {
            return new CTV4ParameterTreeNode(this, a_nId, a_parameter);
        }
    }
}
