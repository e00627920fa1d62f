using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A separator line with a title in a directory of the module tree (Type SEP).
    /// </summary>
    public class CSeparatorTreeNode : CBaseTreeNode
    {
        private readonly CBaseSeparator m_separator;

        public CSeparatorTreeNode(CBaseDatabase a_database, int a_nId, CBaseSeparator a_separator)
            : base(a_database, a_nId)
        {
            m_separator = a_separator;
        }

        public override TTreeItemTypes treeItemType
        {
            get { return TTreeItemTypes.Separator; }
        }

        public override IBaseSeparator treeItemSeparator
        {
            get { return m_separator; }
        }

        public override bool isItemReadable
        {
            get { return false; }
        }

        public override bool isItemWriteable
        {
            get { return false; }
        }
    }
}
