using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.UserTreeAddOn
{
    public partial class CUserTreeControl
    {
        public CUserTreeControl()
        {
            InitializeComponent();

            m_ctrlTree = m_ctrlUserTree;
            m_rm = new CWPFLanguageResourceManager("UserTreeAddOnLanguages.xml");
            // The root is not part of the user tree, so there is no root item to expand.
            m_bExpandTreeAtStart = false;

            init();

            // Drops on the empty tree area and cut/paste of user folders.
            m_ctrlTree.DragEnter += m_ctrlTree_Dragging;
            m_ctrlTree.DragOver += m_ctrlTree_Dragging;
            m_ctrlTree.Drop += m_ctrlTree_Drop;
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, CutCommandBinding_Executed, CutCommandBinding_CanExecute));
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, PasteCommandBinding_Executed, PasteCommandBinding_CanExecute));
        }
    }
}
