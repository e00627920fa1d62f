using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A hook argument that names a directory of the directory table (@N, N its id in "_Tree"):
    /// the hooks of the 55xx controllers find the levels of the controller image among their
    /// items by a type name holding "DirectoryTable", and show or hide a level through its flags.
    /// Everything else is the directory's.
    /// </summary>
    public class CDirectoryTableItem : ITreeItem
    {
        private readonly CBaseDirectory m_directory;

        public CDirectoryTableItem(CBaseDirectory a_directory)
        {
            m_directory = a_directory;
        }

        public string name => m_directory.name;

        public string shortName => m_directory.shortName;

        public string unit => m_directory.unit;

        public string comment => m_directory.comment;

        public string help => m_directory.help;

        public string errorMessage
        {
            get { return m_directory.errorMessage; }
            set { m_directory.errorMessage = value; }
        }

        public int iconIndex => m_directory.iconIndex;

        public string Value
        {
            get { return m_directory.Value; }
            set { m_directory.Value = value; }
        }

        public double doubleValue
        {
            get { return m_directory.doubleValue; }
            set { m_directory.doubleValue = value; }
        }

        public int intValue
        {
            get { return m_directory.intValue; }
            set { m_directory.intValue = value; }
        }

        public string communicationItem => m_directory.communicationItem;

        public string defaultValue => m_directory.defaultValue;

        public TParameterFlags parameterFlags
        {
            get { return m_directory.parameterFlags; }
            set { m_directory.parameterFlags = value; }
        }

        public TTreeItemFlags treeItemFlags
        {
            get { return m_directory.treeItemFlags; }
            set { m_directory.treeItemFlags = value; }
        }

        public TDirectoryFlags directoryFlags
        {
            get { return m_directory.directoryFlags; }
            set { m_directory.directoryFlags = value; }
        }

        public IBaseDatabase database => m_directory.database;
    }
}
