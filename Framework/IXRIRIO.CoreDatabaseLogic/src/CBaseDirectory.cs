using System.Linq;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The directory of a directory node: its name and the screen module (SIF) it may show.
    /// </summary>
    public class CBaseDirectory : IBaseDirectory, ITreeItem
    {
        private string m_strNameId = "";
        private string m_strHelpId = "";
        private readonly Dictionary<string, string> m_userNames = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_sifItems = new Dictionary<string, string>();

        /// <summary>
        /// The calls of a screen module that read items of their own; the tree names them in the
        /// columns "SIF" + call.
        /// </summary>
        public static readonly string[] SIF_CALLS = { "Create", "UpdateToSIF", "UpdateFromSIF", "Read" };

        public CBaseDirectory(CBaseDatabase a_database, int a_nId)
        {
            database = a_database;
            id = a_nId;
        }

        public event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;

        public CBaseDatabase database { get; }

        IBaseDatabase IBaseDirectory.database
        {
            get { return database; }
        }

        IBaseDatabase ITreeItem.database
        {
            get { return database; }
        }

        public int id { get; }

        public string nameId
        {
            set { m_strNameId = value ?? ""; }
        }

        public string helpId
        {
            set { m_strHelpId = value ?? ""; }
        }

        public string name
        {
            get { return m_userNames.TryGetValue(database.language, out string strName) ? strName : database.translate(m_strNameId); }
        }

        /// <summary>
        /// The name in the current language; a directory whose name is editable takes a name that
        /// the user gives it for that language.
        /// </summary>
        public string currentLanguageName
        {
            get { return name; }
            set
            {
                if (isNameEditable)
                {
                    m_userNames[database.language] = value;
                }
            }
        }

        public bool isNameEditable { get; set; }

        public bool individualFlag { get; set; }

        public IBaseTreeNode currentTreeNode
        {
            get { return database.currentTreeTable?.nodeList.FirstOrDefault(n => n.treeItemDirectory == this); }
        }

        public string shortName
        {
            get { return name; }
        }

        public string unit
        {
            get { return ""; }
        }

        public string comment
        {
            get { return ""; }
        }

        public string help
        {
            get { return database.translate(m_strHelpId); }
        }

        public string errorMessage { get; set; } = "";

        public string communicationItem
        {
            get { return ""; }
        }

        public string defaultValue
        {
            get { return ""; }
        }

        public int iconIndex
        {
            get { return -1; }
        }

        public string Value
        {
            get { return name; }
            set { }
        }

        public double doubleValue
        {
            get { return 0; }
            set { }
        }

        public int intValue
        {
            get { return 0; }
            set { }
        }

        public TParameterFlags parameterFlags { get; set; }

        public TTreeItemFlags treeItemFlags { get; set; } = TTreeItemFlags.item_visible | TTreeItemFlags.item_writeable;

        public TDirectoryFlags directoryFlags { get; set; } = TDirectoryFlags.FlagVisible;

        public double minValue
        {
            get { return 0; }
        }

        public double maxValue
        {
            get { return 0; }
        }

        public string SIFAssemblyName { get; set; } = "";

        public string SIFClassName { get; set; } = "";

        public bool hasSIF
        {
            get { return SIFClassName.Length > 0; }
        }

        /// <summary>
        /// Names the items of a call of the screen module as a hook names its arguments ("#id;...").
        /// </summary>
        public void setSIFItems(string a_strCall, string a_strItems)
        {
            m_sifItems[a_strCall] = a_strItems ?? "";
        }

        /// <summary>
        /// The items the screen module gets for a call (see SIF_CALLS): those named for it, else
        /// the parameters directly in this directory.
        /// </summary>
        public IList<ITreeItem> getSIFItems(string a_strCall)
        {
            if (m_sifItems.TryGetValue(a_strCall, out string strItems) && strItems.Trim().Length > 0)
            {
                return CHookCall.parseArguments(database, strItems, this);
            }
            IBaseTreeNode node = currentTreeNode;
            return node == null ? new List<ITreeItem>() : node.childNodes.Select(n => n.treeItemParameter).OfType<ITreeItem>().ToList();
        }

        /// <summary>
        /// The view hook of a directory without screen module (column View of "_Tree"): it builds
        /// the content the program shows for the directory and hands it over as the additional
        /// value "guiElement"; null for none.
        /// </summary>
        public CHookCall viewHook { get; set; }

        /// <summary>
        /// The view function of the directory: calls its view hook.
        /// </summary>
        public void view()
        {
            if (viewHook != null)
            {
                database.callHook(viewHook, null, null);
            }
        }

        public IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, TDependencyResolveFlags a_flags)
        {
            IBaseTreeNode node = database.currentTreeTable.nodeList.FirstOrDefault(n => n.treeItemDirectory == this);
            return node == null ? Enumerable.Empty<IBaseParameter>() : database.currentTreeTable.getDependentParameters(a_strAction, node.id, a_flags);
        }

        // The hooks of a directory: a directory of the module database has none, so they succeed;
        // the directory classes of a module override them.
        public virtual CSimpleActionResult preRead(IList<IDelayedOperation> a_delayedOperations) => true;

        public virtual CSimpleActionResult postRead(IList<IDelayedOperation> a_delayedOperations) => true;

        public virtual CSimpleActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) => true;

        public virtual CSimpleActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) => true;

        public virtual CSimpleActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) => true;

        public virtual CSimpleActionResult postEdit(IList<IDelayedOperation> a_delayedOperations) => true;
    }
}
