using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A module database: a TurboDataSet file describing one device module.
    /// <list type="bullet">
    /// <item>"_Main" (ID, Value): ModuleKey, ModuleName, ApplicationTitle, LanguageFile,
    /// OnlineModus, AlarmSystem, FileNameParameters ("id;id"), Precision (tolerance within which two
    /// converted values count as equal; none: 0), and the global hooks GlobalPreRead,
    /// GlobalPostRead, GlobalPreWrite, GlobalPostWrite, InfobarView (builds the info bar's content), and ConvertVersion (the version conversion hook: item 0
    /// is the version number converted from, item 1 the one converted to, then its arguments).</item>
    /// <item>"_Versions" (Nr, Name, Released), "_Levels" (ID, Name, Visible), "_Menu" (Name,
    /// Visible, Separator, Button), "_Protocols" (Name, Library, Address, AddressInfobar, Hidden,
    /// and the protocol's communication settings as further columns), "_Icons" (Index, File),
    /// "_Functions" (ID, Hook: numbered functions that hooks call, see CBaseFunctionTable),
    /// "_ArgumentLists" (Name, Arguments: lists of hook arguments that hooks name, see CHookCall).</item>
    /// <item>"_Parameters": ID, Type (VALUE, STRING, COMBO), Name, ShortName, Unit, Help, Comment,
    /// Default, CommunicationItem, ReadLevel, WriteLevel, Action, Execute, Info, the hooks
    /// ConvertToProcessed, ConvertToRaw, Range, PreEdit, PostEdit, PreRead, PostRead, PreWrite,
    /// PostWrite, Edit (edits the value in place of the program's dialog), DefaultHook (computes the
    /// default from other parameters when defaults are loaded; at load the value is Default),
    /// ObjectGroup (the object the parameter belongs to, see CObjectParameterLink),
    /// Dimension and DimensionIDInc (an array: its elements and the step of their ids),
    /// DefaultColor (ARGB of its graphs, decimal or "0x..."), DefaultRangeMin and DefaultRangeMax
    /// (the raw values its graphs show at first), and the columns of the parameter class.</item>
    /// <item>"_Tree": ID, Parent, Type (DIR, PAR, SEP), Parameter, Name, Help, VisibleLevel,
    /// Versions ("nr;nr", empty: all), SIFAssembly, SIFClass, SIFCreate, SIFUpdateToSIF,
    /// SIFUpdateFromSIF, SIFRead (the items of each call of the screen module, named as a hook
    /// names its arguments; none: the directory's parameters), View (the view hook of a directory,
    /// see CBaseDirectory.view), NameEditable, Individual (a directory
    /// of parameters the user chose, which may be copied into it). A parent row comes before its
    /// children; the row without parent is the root.</item>
    /// <item>Every other table is a user table that combo parameters link to.</item>
    /// </list>
    /// Names are text ids of the language file (TurboDataSet table "Strings": ID and a column per
    /// language); an id the file lacks is shown as it is. Hooks are described at
    /// <see cref="CHookCall"/>.
    /// </summary>
    public class CBaseDatabase : IBaseDatabase, IApplicationInfo
    {
        private readonly Dictionary<string, object> m_additionalValues = new Dictionary<string, object>();
        private readonly Dictionary<string, CBaseUserTable> m_userTables = new Dictionary<string, CBaseUserTable>();
        private CBaseLanguageResourceManager m_languageResourceManager;
        private string m_strLanguage = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
        private int m_nUserLevel;
        private FileSystemWatcher m_fileWatcher;
        private EventHandler m_xmlFileChangedEvent;

        public event EventHandler languageChangedEvent;

        public event EventHandler userLevelChangedEvent;

        /// <summary>
        /// Raised when the database file changes on disk.
        /// </summary>
        public event EventHandler xmlFileChangedEvent
        {
            add
            {
                m_xmlFileChangedEvent += value;
                watchDatabaseFile();
            }
            remove { m_xmlFileChangedEvent -= value; }
        }

        public string databaseFilename { get; private set; } = "";

        /// <summary>
        /// The format of the module database that this class reads (the tables above): its items
        /// are shown and hidden by the override events of the tree nodes, not by flags of the tree.
        /// </summary>
        public Version databaseVersion
        {
            get { return new Version(5, 0); }
        }

        public string moduleDirectory { get; private set; } = "";

        public string moduleKey { get; private set; } = "";

        public string moduleName
        {
            get { return translate(currentMainTable.getValue("ModuleName")); }
        }

        public string applicationTitle
        {
            get { return translate(currentMainTable.getValue("ApplicationTitle")); }
        }

        /// <summary>
        /// The object the program hands in to run calls on its GUI thread.
        /// </summary>
        public object invokeObject { get; set; }

        public bool isInlineEditRequired { get; set; }

        public CBaseTreeTable currentTreeTable { get; private set; }

        public CBaseMainTable currentMainTable { get; private set; }

        public CBaseLevelTable currentLevelTable { get; private set; }

        public CBaseVersionTable versionTable { get; private set; }

        public CBaseParameterTable currentParameterTable { get; private set; }

        public CBaseMenuTable currentMenuTable { get; private set; }

        public CBaseDirectoryTable directoryTable { get; private set; } = new CBaseDirectoryTable();

        public CBaseFunctionTable currentFunctionTable { get; private set; }

        /// <summary>
        /// The version table that the device hooks see while the module is loaded.
        /// </summary>
        public CBaseVersionTable versionTableInternal
        {
            get { return versionTable; }
        }

        /// <summary>
        /// The user tables of the module by name (the tables combo parameters link to).
        /// </summary>
        public IReadOnlyDictionary<string, CBaseUserTable> userTables
        {
            get { return m_userTables; }
        }

        IBaseDirectoryTable IBaseDatabase.directoryTable
        {
            get { return directoryTable; }
        }

        IBaseTreeTable IBaseDatabase.currentTreeTable
        {
            get { return currentTreeTable; }
        }

        IBaseMainTable IBaseDatabase.currentMainTable
        {
            get { return currentMainTable; }
        }

        IBaseLevelTable IBaseDatabase.currentLevelTable
        {
            get { return currentLevelTable; }
        }

        IBaseVersionTable IBaseDatabase.versionTable
        {
            get { return versionTable; }
        }

        IBaseParameterTable IBaseDatabase.currentParameterTable
        {
            get { return currentParameterTable; }
        }

        IBaseMenuTable IBaseDatabase.currentMenuTable
        {
            get { return currentMenuTable; }
        }

        /// <summary>
        /// The language of the texts, as three-letter ISO name ("deu", "eng").
        /// </summary>
        public string language
        {
            get { return m_strLanguage; }
            set
            {
                if (value == m_strLanguage)
                {
                    return;
                }
                m_strLanguage = value;
                m_languageResourceManager?.setLanguage(value);
                languageChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public int userLevel
        {
            get { return m_nUserLevel; }
            set
            {
                if (value == m_nUserLevel)
                {
                    return;
                }
                m_nUserLevel = value;
                userLevelChangedEvent?.Invoke(this, EventArgs.Empty);
                foreach (CBaseTreeNode node in currentTreeTable?.nodeList ?? new List<IBaseTreeNode>())
                {
                    node.fireTreeFlagsChanged();
                }
            }
        }

        /// <summary>
        /// Loads the module database in its newest version.
        /// </summary>
        public void loadDatabase(string a_strFilename)
        {
            loadDatabase(a_strFilename, -1);
        }

        /// <summary>
        /// Loads the module database in the version with that number (-1: the newest).
        /// </summary>
        public virtual void loadDatabase(string a_strFilename, int a_nVersionNr)
        {
            CTurboDataSet ds = new CTurboDataSet();
            ds.readXml(a_strFilename);
            databaseFilename = Path.GetFullPath(a_strFilename);
            moduleDirectory = Path.GetDirectoryName(databaseFilename);

            currentMainTable = new CBaseMainTable(this, ds);
            moduleKey = currentMainTable.getValue("ModuleKey");
            loadLanguageFile();
            versionTable = new CBaseVersionTable(this, ds.getTable("_Versions"));
            if (a_nVersionNr >= 0 && !versionTable.selectVersion(a_nVersionNr))
            {
                throw new ArgumentException("The module " + moduleKey + " has no version " + a_nVersionNr);
            }
            currentLevelTable = new CBaseLevelTable(this, ds.getTable("_Levels"));
            if (currentLevelTable.ids.Length > 0 && Array.IndexOf(currentLevelTable.ids, m_nUserLevel) < 0)
            {
                m_nUserLevel = currentLevelTable.ids[0];
            }
            CTurboDataTable menuTable = ds.getTable("_Menu");
            currentMenuTable = menuTable == null ? null : new CBaseMenuTable(menuTable);

            m_userTables.Clear();
            foreach (CTurboDataTable table in ds.tables.Where(t => !t.name.StartsWith("_", StringComparison.Ordinal)))
            {
                m_userTables[table.name] = new CBaseUserTable(this, table);
            }
            loadParameters(ds.getTable("_Parameters"));
            currentFunctionTable = new CBaseFunctionTable(this, ds.getTable("_Functions"));
            currentMainTable.linkParameters(ds.getTable("_Protocols"));
            loadTree(ds.getTable("_Tree"));
        }

        private void loadLanguageFile()
        {
            string strFile = currentMainTable.getValue("LanguageFile");
            strFile = strFile.Length > 0
                ? Path.Combine(moduleDirectory, strFile)
                : Path.Combine(moduleDirectory, Path.GetFileNameWithoutExtension(databaseFilename) + "_Languages.xml");
            m_languageResourceManager = null;
            if (File.Exists(strFile))
            {
                m_languageResourceManager = new CBaseLanguageResourceManager(strFile);
                m_languageResourceManager.setLanguage(m_strLanguage);
            }
        }

        private void loadParameters(CTurboDataTable a_table)
        {
            currentParameterTable = new CBaseParameterTable("_Parameters");
            for (int i = 0; a_table != null && i < a_table.rowCount; i++)
            {
                int nId = parseInt(getItem(a_table, "ID", i), -1);
                CBaseParameter parameter = createParameter(getItem(a_table, "Type", i).ToUpperInvariant(), nId);
                parameter.load(a_table, i);
                currentParameterTable.parameters.Add(nId, parameter);
            }
        }

        private void loadTree(CTurboDataTable a_table)
        {
            List<IBaseTreeNode> nodes = new List<IBaseTreeNode>();
            Dictionary<int, CDirectoryTreeNode> directories = new Dictionary<int, CDirectoryTreeNode>();
            CDirectoryTreeNode root = null;
            directoryTable = new CBaseDirectoryTable();
            string strVersion = versionTable.currentVersionNr.ToString(CultureInfo.InvariantCulture);
            for (int i = 0; a_table != null && i < a_table.rowCount; i++)
            {
                string strVersions = getItem(a_table, "Versions", i);
                if (strVersions.Length > 0 && !strVersions.Split(';').Select(s => s.Trim()).Contains(strVersion))
                {
                    continue;
                }
                int nId = parseInt(getItem(a_table, "ID", i), -1);
                string strParent = getItem(a_table, "Parent", i);
                CDirectoryTreeNode parent = null;
                if (strParent.Length > 0 && !directories.TryGetValue(parseInt(strParent, -1), out parent))
                {
                    continue;
                }
                CBaseTreeNode node;
                switch (getItem(a_table, "Type", i).ToUpperInvariant())
                {
                    case "DIR":
                        CBaseDirectory directory = createDirectory(nId);
                        directory.nameId = getItem(a_table, "Name", i);
                        directory.helpId = getItem(a_table, "Help", i);
                        directory.SIFAssemblyName = getItem(a_table, "SIFAssembly", i);
                        directory.SIFClassName = getItem(a_table, "SIFClass", i);
                        foreach (string strCall in CBaseDirectory.SIF_CALLS)
                        {
                            directory.setSIFItems(strCall, getItem(a_table, "SIF" + strCall, i));
                        }
                        directory.viewHook = getItem(a_table, "View", i).Trim().Length == 0 ? null : new CHookCall(getItem(a_table, "View", i));
                        directory.isNameEditable = parseBool(getItem(a_table, "NameEditable", i), false);
                        directory.individualFlag = parseBool(getItem(a_table, "Individual", i), false);
                        CDirectoryTreeNode directoryNode = createDirectoryTreeNode(nId, directory);
                        directories[nId] = directoryNode;
                        directoryTable.directories[nId] = directory;
                        node = directoryNode;
                        break;
                    case "PAR":
                        CBaseParameter parameter = getParameter(parseInt(getItem(a_table, "Parameter", i), -1));
                        if (parameter == null)
                        {
                            throw new InvalidDataException("Tree node " + nId + " names no parameter of the module");
                        }
                        node = createParameterTreeNode(nId, parameter);
                        break;
                    case "SEP":
                        CBaseSeparator separator = createSeparator(getItem(a_table, "Name", i));
                        separator.isNameEditable = parseBool(getItem(a_table, "NameEditable", i), false);
                        node = new CSeparatorTreeNode(this, nId, separator);
                        break;
                    default:
                        throw new InvalidDataException("Tree node " + nId + " has an unknown type");
                }
                node.helpId = getItem(a_table, "Help", i);
                node.visibleLevel = parseInt(getItem(a_table, "VisibleLevel", i), 0);
                if (parent == null)
                {
                    if (root != null || !(node is CDirectoryTreeNode))
                    {
                        throw new InvalidDataException("The tree needs exactly one root directory");
                    }
                    root = (CDirectoryTreeNode)node;
                }
                else
                {
                    node.parentNode = parent;
                    parent.childNodes.Add(node);
                }
                nodes.Add(node);
            }
            if (root == null)
            {
                throw new InvalidDataException("The module database has no tree");
            }
            currentTreeTable = new CBaseTreeTable(root, nodes);
        }

        /// <summary>
        /// Creates the parameter of a type of table "_Parameters"; the program's database creates
        /// its own parameter classes here.
        /// </summary>
        protected virtual CBaseParameter createParameter(string a_strType, int a_nId)
        {
            switch (a_strType)
            {
                case "VALUE":
                    return new CValueParameter(this, a_nId);
                case "STRING":
                    return new CStringParameter(this, a_nId);
                case "COMBO":
                    return new CComboParameter(this, a_nId);
                default:
                    throw new InvalidDataException("Parameter " + a_nId + " has an unknown type " + a_strType);
            }
        }

        protected virtual CBaseDirectory createDirectory(int a_nId)
        {
            return new CBaseDirectory(this, a_nId);
        }

        protected virtual CBaseSeparator createSeparator(string a_strNameId)
        {
            return new CBaseSeparator(this, a_strNameId);
        }

        protected virtual CDirectoryTreeNode createDirectoryTreeNode(int a_nId, CBaseDirectory a_directory)
        {
            return new CDirectoryTreeNode(this, a_nId, a_directory);
        }

        protected virtual CParameterTreeNode createParameterTreeNode(int a_nId, CBaseParameter a_parameter)
        {
            return new CParameterTreeNode(this, a_nId, a_parameter);
        }

        /// <summary>
        /// The parameter with that id, or null.
        /// </summary>
        public CBaseParameter getParameter(int a_nId)
        {
            return currentParameterTable.parameters.TryGetValue(a_nId, out IBaseParameter parameter) ? (CBaseParameter)parameter : null;
        }

        /// <summary>
        /// The user table of that name, or null.
        /// </summary>
        public CBaseUserTable getUserTable(string a_strName)
        {
            return m_userTables.TryGetValue(a_strName ?? "", out CBaseUserTable table) ? table : null;
        }

        /// <summary>
        /// Adds (or replaces) a user table, e.g. the choices of a combo parameter an add-on serves.
        /// </summary>
        public void addUserTable(CTurboDataTable a_table)
        {
            m_userTables[a_table.name] = new CBaseUserTable(this, a_table);
        }

        /// <summary>
        /// The text of a text id in the current language; the id itself if the language file
        /// lacks it.
        /// </summary>
        public string translate(string a_strTextId)
        {
            if (string.IsNullOrEmpty(a_strTextId) || m_languageResourceManager == null)
            {
                return a_strTextId ?? "";
            }
            return m_languageResourceManager.getString(a_strTextId);
        }

        /// <summary>
        /// True if the texts of the module exist in that language (three-letter ISO name). A
        /// module without language file shows its texts in every language.
        /// </summary>
        public bool isLanguageAvailable(string a_strLanguage)
        {
            return m_languageResourceManager == null
                || m_languageResourceManager.getAvailableLanguages().Any(c => c.ThreeLetterISOLanguageName == a_strLanguage);
        }

        public object getAdditionalValue(string a_strKey)
        {
            if (!m_additionalValues.TryGetValue(a_strKey, out object value))
            {
                return null;
            }
            return value is IAdditionalValueFactory factory ? factory.createValue() : value;
        }

        public void setAdditionalValue(string a_strKey, object a_value)
        {
            m_additionalValues[a_strKey] = a_value;
        }

        public IBaseDatabase getDatabase()
        {
            return this;
        }

        /// <summary>
        /// Calls a hook of a parameter: the leading items, then the arguments of the hook.
        /// </summary>
        public object callHook(CHookCall a_hook, CBaseParameter a_owner, IList<IDelayedOperation> a_delayedOperations, params ITreeItem[] a_leadingItems)
        {
            return invokeHook(a_hook, a_hook.buildArguments(this, a_owner, a_leadingItems), a_delayedOperations);
        }

        /// <summary>
        /// Calls the hook; while it leaves delayed operations that have not run yet (message boxes),
        /// runs them and calls the hook again with their results.
        /// </summary>
        private object invokeHook(CHookCall a_hook, IList<ITreeItem> a_items, IList<IDelayedOperation> a_delayedOperations)
        {
            return runWithDelayedOperations(d => a_hook.invoke(a_items, this, d, moduleDirectory), a_delayedOperations);
        }

        /// <summary>
        /// Calls a method that may leave delayed operations (see invokeHook), in the list or in its
        /// delayed result, until it leaves none that has not run.
        /// </summary>
        public T runWithDelayedOperations<T>(Func<IList<IDelayedOperation>, T> a_call, IList<IDelayedOperation> a_delayedOperations)
        {
            IList<IDelayedOperation> delayedOperations = a_delayedOperations ?? new List<IDelayedOperation>();
            while (true)
            {
                T result = a_call(delayedOperations);
                // a result may ask for operations of its own (CDelayedActionResult.delayedPropertyStore)
                CDelayedActionResult delayedResult = result as CDelayedActionResult;
                if (delayedResult != null && delayedResult.result == TResult.delayed)
                {
                    foreach (IDelayedOperation operation in delayedResult.delayedPropertyStore.Where(o => !delayedOperations.Contains(o)).ToList())
                    {
                        delayedOperations.Add(operation);
                    }
                }
                List<IDelayedOperation> pending = delayedOperations.Where(o => o.results == null).ToList();
                if (pending.Count == 0)
                {
                    return result;
                }
                foreach (IDelayedOperation operation in pending)
                {
                    operation.results = runDelayedOperation(operation);
                }
            }
        }

        /// <summary>
        /// Runs a delayed operation. "showMessageBox" (text, description, title, buttons, icon,
        /// default button) asks the MessageBoxProvider; without one the box has no answer (None).
        /// </summary>
        private object[] runDelayedOperation(IDelayedOperation a_operation)
        {
            if (a_operation.operationName != "showMessageBox")
            {
                throw new NotSupportedException("Unknown delayed operation: " + a_operation.operationName);
            }
            object[] args = a_operation.operationArguments;
            IMessageBoxProvider provider = getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
            if (provider == null)
            {
                return new object[] { ProviderMessageBoxResultEx.None };
            }
            return new object[] { provider.Show((string)args[0], (string)args[1], (string)args[2], (ProviderMessageBoxButtons)args[3], (ProviderMessageBoxIcon)args[4], (ProviderMessageBoxDefaultButton)args[5]) };
        }

        /// <summary>
        /// Calls a global hook of table "_Main" (GlobalPreRead, GlobalPostRead, GlobalPreWrite,
        /// GlobalPostWrite); a column of "_Versions" of that name gives the loaded version a hook of
        /// its own where its row names one. True if the module has none or it succeeds.
        /// </summary>
        public bool callGlobalHook(string a_strHookId, IList<IDelayedOperation> a_delayedOperations, params ITreeItem[] a_leadingItems)
        {
            int nVersion = versionTable.currentVersionIndex;
            string strHook = nVersion < 0 ? "" : versionTable.getCurrentUserValue(nVersion, a_strHookId);
            if (strHook.Trim().Length == 0)
            {
                strHook = currentMainTable.getValue(a_strHookId);
            }
            if (strHook.Trim().Length == 0)
            {
                return true;
            }
            CHookCall hook = new CHookCall(strHook);
            return CBaseParameter.isSuccess(invokeHook(hook, hook.buildArguments(this, null, a_leadingItems), a_delayedOperations));
        }

        /// <summary>
        /// Sets every parameter to its default value; then the parameters with a default hook take
        /// its answer, computed from the other parameters' new defaults.
        /// </summary>
        public void loadDefaults()
        {
            foreach (CBaseParameter parameter in currentParameterTable.parameters.Values)
            {
                parameter.Value = parameter.defaultValue;
            }
            foreach (CBaseParameter parameter in currentParameterTable.parameters.Values.OfType<CBaseParameter>().Where(p => p.defaultHook != null))
            {
                parameter.loadDefault();
            }
        }

        private void watchDatabaseFile()
        {
            if (m_fileWatcher != null || databaseFilename.Length == 0)
            {
                return;
            }
            m_fileWatcher = new FileSystemWatcher(moduleDirectory, Path.GetFileName(databaseFilename));
            m_fileWatcher.Changed += (sender, e) => m_xmlFileChangedEvent?.Invoke(this, EventArgs.Empty);
            m_fileWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// An item of a table, "" if the table lacks the column.
        /// </summary>
        public static string getItem(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            return a_table.containsColumn(a_strColumn) ? a_table.getItem(a_strColumn, a_nRow) : "";
        }

        public static int parseInt(string a_strValue, int a_nDefault)
        {
            return int.TryParse(a_strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int nValue) ? nValue : a_nDefault;
        }

        public static double parseDouble(string a_strValue, double a_dDefault)
        {
            return double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double dValue) ? dValue : a_dDefault;
        }

        /// <summary>
        /// "1" or "true" is true, "0" or "false" is false; anything else gives the default.
        /// </summary>
        public static bool parseBool(string a_strValue, bool a_bDefault)
        {
            switch (a_strValue.Trim().ToLowerInvariant())
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
                default:
                    return a_bDefault;
            }
        }
    }
}
