using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TermResolver;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// The window of a wizard file: one page per page table (of the class the table names), shown
    /// in the wizard frame from the start page on. The pages' texts and conditions are resolved
    /// over the module database: links through the file's links table, other names as the current
    /// values of its choices. processDataset builds the pages anew from dataset (the editor hands
    /// in its changes so).
    /// </summary>
    public class CTWizardWindow : CWizardWindow
    {
        private readonly List<CWizardPage> m_pages = new List<CWizardPage>();
        private CTWizardDataModel m_dataModel;

        public CTWizardWindow()
        {
            Topmost = true;
            ShowInTaskbar = false;
            flashGUID = Guid.NewGuid();
            Closed += (s, e) =>
            {
                disposePages();
                database.languageChangedEvent -= database_languageChangedEvent;
            };
        }

        public IBaseDatabase database { get; private set; }

        public string xmlFileName { get; private set; }

        public CTurboDataSet dataset { get; set; }

        public CTWizardLinkResolver linkResolver { get; private set; }

        public IValueResolver valueResolver { get; private set; }

        /// <summary>
        /// The id under which the pages flash tree nodes.
        /// </summary>
        public Guid flashGUID { get; private set; }

        public void setDatabase(IBaseDatabase a_database, string a_strXMLFile)
        {
            database = a_database;
            xmlFileName = a_strXMLFile;
            dataset = new CTurboDataSet();
            dataset.readXml(a_strXMLFile);
            database.languageChangedEvent += database_languageChangedEvent;
            processDataset();
        }

        /// <summary>
        /// Builds the pages from dataset and shows the start page.
        /// </summary>
        public void processDataset()
        {
            disposePages();
            string strModuleFullKey = (string)database.getAdditionalValue("ModuleFullKey");
            m_dataModel = new CTWizardDataModel();
            m_dataModel.loadFromDataset(dataset, strModuleFullKey.Substring(0, strModuleFullKey.IndexOf('\\')));
            m_dataModel.rm.setLanguage(database.language);
            linkResolver = new CTWizardLinkResolver(database, m_dataModel.linksTable);
            foreach (CChoiceTable choiceTable in m_dataModel.layoutTables.OfType<CChoiceTable>())
            {
                choiceTable.setPersistenceKey(Path.GetFileNameWithoutExtension(xmlFileName) + "." + choiceTable.name);
                linkResolver.choiseTableDict[choiceTable.name] = choiceTable;
            }
            linkResolver.applyDataEvent += (s, e) => this.beginInvoke(new MethodInvoker(updateCurrentPage));
            valueResolver = new CBaseValueResolver(m_dataModel.rm, linkResolver);
            if (int.Parse(m_dataModel.mainTable.width) > 0 && int.Parse(m_dataModel.mainTable.height) > 0)
            {
                Width = int.Parse(m_dataModel.mainTable.width);
                Height = int.Parse(m_dataModel.mainTable.height);
            }

            string strDirectory = Path.GetDirectoryName(xmlFileName);
            foreach (CPageTable pageTable in m_dataModel.layoutTables.OfType<CPageTable>())
            {
                CTWizardPage page = (CTWizardPage)Activator.CreateInstance(typeof(CTWizardPage).Assembly.GetType(typeof(CTWizardPage).Namespace + "." + pageTable.getClass()));
                CWizardPage wizardPage = new CWizardPage() { innerContent = page };
                m_pages.Add(wizardPage);
                page.init(pageTable, strDirectory, this);
                wizardPage.enterPageEvent += (s, e) => page.onEnterPage();
                wizardPage.previewLeavePageEvent += (s, e) => page.onPreviewLeavePage();
                wizardPage.leavePageEvent += (s, e) => page.onLeavePage();
                updateTexts(wizardPage);
            }
            CPageTable startPage = m_dataModel.mainTable.startPage.link;
            startWith(startPage == null ? null : getWizardPageByName(startPage.name));
        }

        public CWizardPage getWizardPageByName(string a_strName)
        {
            return m_pages.FirstOrDefault(p => ((FrameworkElement)p.innerContent).Name == a_strName);
        }

        /// <summary>
        /// The page shown before the current one.
        /// </summary>
        public CWizardPage getLastWindow()
        {
            return (CWizardPage)lastPage;
        }

        /// <summary>
        /// Moves the window aside, so that it does not cover the rectangle (a Rect on the screen,
        /// null for none): to its right, or else to its left, below or above it.
        /// </summary>
        public void moveOutOfRect(object a_rect, bool a_bAnimate)
        {
            if (!(a_rect is Rect))
            {
                return;
            }
            Rect rect = (Rect)a_rect;
            Rect window = new Rect(Left, Top, ActualWidth, ActualHeight);
            if (!window.IntersectsWith(rect))
            {
                return;
            }
            Rect screen = SystemParameters.WorkArea;
            double dLeft = Left, dTop = Top;
            if (rect.Right + window.Width <= screen.Right)
            {
                dLeft = rect.Right;
            }
            else if (rect.Left - window.Width >= screen.Left)
            {
                dLeft = rect.Left - window.Width;
            }
            else if (rect.Bottom + window.Height <= screen.Bottom)
            {
                dTop = rect.Bottom;
            }
            else
            {
                dTop = Math.Max(screen.Top, rect.Top - window.Height);
            }
            TimeSpan duration = TimeSpan.FromMilliseconds(a_bAnimate ? 300 : 0);
            BeginAnimation(LeftProperty, new DoubleAnimation(dLeft, duration) { FillBehavior = FillBehavior.Stop });
            BeginAnimation(TopProperty, new DoubleAnimation(dTop, duration) { FillBehavior = FillBehavior.Stop });
            Left = dLeft;
            Top = dTop;
        }

        /// <summary>
        /// Shows an error (texts resolved) and, with a_bClose, ends the wizard.
        /// </summary>
        public void reportError(string a_strText, string a_strDescription, bool a_bClose)
        {
            CMessageBox.Show(valueResolver.parseText(a_strText), valueResolver.parseText(a_strDescription), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            if (a_bClose)
            {
                Close();
            }
        }

        private void updateTexts(CWizardPage a_wizardPage)
        {
            CTWizardPage page = (CTWizardPage)a_wizardPage.innerContent;
            a_wizardPage.titleText = valueResolver.parseText(page.titleText);
            a_wizardPage.titleDesc = valueResolver.parseText(page.titleDesc);
            a_wizardPage.bottomText = valueResolver.parseText(page.bottomText);
            a_wizardPage.logoImageSource = page.logoImageSource;
        }

        private void updateCurrentPage()
        {
            if (currentPage != null && m_pages.Contains(currentPage))
            {
                ((CTWizardPage)((CWizardPage)currentPage).innerContent).update();
            }
        }

        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            m_dataModel.rm.setLanguage(database.language);
            foreach (CWizardPage wizardPage in m_pages)
            {
                ((CTWizardPage)wizardPage.innerContent).rebuildContent();
                updateTexts(wizardPage);
            }
        }

        private void disposePages()
        {
            foreach (CWizardPage wizardPage in m_pages)
            {
                ((CTWizardPage)wizardPage.innerContent).Dispose();
            }
            m_pages.Clear();
            if (database != null)
            {
                ((IXRIRIO.TV4Interfaces.IApplicationRemoteControl)database.getAdditionalValue("ApplicationRemoteControl")).flashTreeNodes(new IXRIRIO.TV4Interfaces.CFlashInfo[0], flashGUID);
            }
        }
    }
}
