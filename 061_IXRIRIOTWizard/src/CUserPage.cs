using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TWizard.DataModel;
using System.Windows.Media;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// Wizard page laid out by its entries (texts, images, panels, choices, films, wait
    /// animations); its title, description, bottom text and logo come from its entries Title,
    /// TitleDesc, BottomText and Logo. A changed choice updates the page; with AutoNext Yes the
    /// wizard goes on by itself as soon as the page allows it.
    /// </summary>
    public class CUserPage : CTWizardPage
    {
        private CTWizardUserPageControl m_ctrlLayout;
        private CPageTable m_pageTable;
        private NextMode m_autoNext;

        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);
            m_pageTable = a_PageTable;
            if (a_PageTable.containsLayoutEntry(CTWizardLayoutEntryType.AutoNext))
            {
                m_autoNext = (NextMode)a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext).Value.entryValue;
            }
            m_ctrlLayout = new CTWizardUserPageControl();
            m_ctrlLayout.choiceChangedEvent += (s, e) => update();
            m_ctrlLayout.loadFromDataModel(a_PageTable, m_wizardWindow.valueResolver, m_wizardWindow.linkResolver, a_strDirectory);
            Content = m_ctrlLayout;
        }

        private string entryText(CLayoutEntryType a_type)
        {
            CLayoutTableEntry entry = m_pageTable.getLayoutEntryByType(a_type);
            return entry == null ? "" : ((CLString)entry.Value.entryValue).rawValue;
        }

        internal override string titleText { get { return entryText(CTWizardLayoutEntryType.Title); } }
        internal override string titleDesc { get { return entryText(CTWizardLayoutEntryType.TitleDesc); } }
        internal override string bottomText { get { return entryText(CTWizardLayoutEntryType.BottomText); } }

        internal override ImageSource logoImageSource
        {
            get { return CIconManager.getImage(m_wizardWindow.valueResolver.parseText(entryText(CTWizardLayoutEntryType.Logo)), m_strDirectory); }
        }

        internal override void rebuildContent()
        {
            m_ctrlLayout.rebuildContent();
        }

        internal override void update()
        {
            base.update();
            m_ctrlLayout.updateContent();
            CWizardPage thisPage = m_wizardWindow.getWizardPageByName(Name);
            if (m_bActivePage && m_autoNext == NextMode.Yes && thisPage != null && thisPage.allowMoveNext)
            {
                m_invoker.beginInvoke(new MethodInvoker(m_wizardWindow.moveNext));
            }
        }
    }
}
