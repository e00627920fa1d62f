/*
 * Base class for a wizard page. It turns a page table's layout entries into navigation rules and,
 * on each update, decides where Next and Back lead on the hosting CWizardPage, which is found by
 * this control's Name. init must run before update, since parsing builds conditions from the
 * window's value resolver. Next targets are kept as condition and link pairs that are tried in
 * order; Back is allowed when any Back condition holds and then leads to the window's last page.
 * Before the page is left, the Next target is moved past pages whose autoSkipPage returns true.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TWizard.DataModel;
using System.Windows.Media;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TWizard
{
    public abstract class CTWizardPage : UserControl, IDisposable
    {
        /// <summary>
        /// Parallel to m_nextPages: the condition at index i guards the link at index i.
        /// </summary>
        private List<CConditionEvaluator> m_nextPageConditions = new List<CConditionEvaluator>();
        private List<CPageTable> m_nextPages = new List<CPageTable>();

        private List<CConditionEvaluator> m_prevPageConditions = new List<CConditionEvaluator>();
       
        protected CTWizardWindow m_wizardWindow;
        protected CWPFInvokeWrapper m_invoker;
        protected string m_strDirectory;
        protected bool m_bActivePage;

        public int pageID { get; private set; }
        public virtual void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            Name = a_PageTable.name;

            m_strDirectory = a_strDirectory;
            m_wizardWindow = a_wizardWindow;

            m_invoker = new CWPFInvokeWrapper(this);
            foreach (var linkTableEntry in a_PageTable.layoutEntries)
            {
                parseEntry(linkTableEntry);    
            }
        }
        private void parseEntry(CLayoutTableEntry a_entry)
        {
            CConditionEvaluator condition = new CConditionEvaluator(a_entry.condition, m_wizardWindow.valueResolver);

            if (a_entry.layoutEntryType == CTWizardLayoutEntryType.NextPage)
            {
                m_nextPageConditions.Add(condition);
                m_nextPages.Add(((CPageTableLink)a_entry.Value.entryValue).link);                
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.PrevPage)
            {
                // A PrevPage entry whose value is false is dropped, so it can never enable Back.
                bool bIsAllowed = (bool)a_entry.Value.entryValue;
                if (bIsAllowed)
                {
                    m_prevPageConditions.Add(condition);
                }
            }
            else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.PageID)
            {
                pageID = (int)a_entry.Value.entryValue;
            }
        }

        internal abstract string titleText { get; }
        internal virtual string titleDesc { get { return String.Empty; } }
        internal virtual string bottomText { get { return String.Empty; } }
        internal virtual ImageSource logoImageSource { get { return null; } }

        internal abstract void rebuildContent();
        internal virtual void update()
        {
            CWizardPage thisPage = m_wizardWindow.getWizardPageByName(Name);

            // Nothing is changed while the window has no page registered under this Name.
            if (thisPage == null)
            {
                return;
            }

            // The defaults are no move and self as target; they stay that way unless a condition
            // succeeds below.
            thisPage.allowMoveNext = false;
            thisPage.nextPage = thisPage;

            int i = 0;
            // The first condition that is true and has a resolvable link wins. For example, with
            // results [false, true, true], the second link is used. A true condition whose link is
            // null or names no known page is passed over.
            foreach (var condition in m_nextPageConditions)
            {
                condition.updateResult();
                if (condition.currentValue)
                {
                    if (m_nextPages[i] != null)
                    {
                        string strPageName = m_nextPages[i].name;
                        var page = m_wizardWindow.getWizardPageByName(strPageName);
                        if (page != null)
                        {
                            thisPage.nextPage = page;
                            thisPage.allowMoveNext = true;
                            break;
                        }
                    }
                }
                // Advanced only when no target was taken, which keeps i aligned with the condition
                // list.
                i++;
            }

            thisPage.allowMovePrev = false;
            thisPage.prevPage = thisPage;
            foreach (var condition in m_prevPageConditions)
            {
                condition.updateResult();
                if (condition.currentValue)
                {
                    thisPage.allowMovePrev = true;
                    // Back does not go to a page named in the table but to whatever page the
                    // window reports as last.
                    thisPage.prevPage = m_wizardWindow.getLastWindow();
                    break;
                }
            }
        }

        private CWizardBasePage autoSkipNextPages(CWizardPage a_page)
        {
            CTWizardPage wizPage = (CTWizardPage)a_page.innerContent;
            // Follows nextPage while the current page asks to be skipped. For A to B(skip) to C,
            // the result is C. The chain must end at a page whose autoSkipPage returns false.
            while(wizPage.autoSkipPage())
            {
                a_page = (CWizardPage)a_page.nextPage;
                wizPage = (CTWizardPage)a_page.innerContent;
            }
            return a_page;
        }

        internal virtual void onEnterPage()
        {
            m_bActivePage = true;
            update();
        }
        internal virtual void onLeavePage()
        {
            m_bActivePage = false;            
        }

        internal virtual void onPreviewLeavePage()
        {          
            processNextPageToAutoSkipPages();
        }

        private void processNextPageToAutoSkipPages()
        {
            CWizardPage thisPage = m_wizardWindow.getWizardPageByName(Name);
            // Nothing is rewritten when there is no Next target or Next is not allowed.
            if (thisPage.nextPage == null)
            {
                return;
            }

            if (!thisPage.allowMoveNext)
            {
                return;
            }
            // Replaces the stored Next target with the first page that is not skipped, just before
            // the page is left.
            thisPage.nextPage = autoSkipNextPages((CWizardPage)thisPage.nextPage);
        }

        internal virtual bool autoSkipPage()
        {
            return false;
        }

        public virtual void Dispose()
        {
        }
    }
}
