/*
 * Guides the user to open one target directory in the host's tree and lets the wizard advance once
 * that directory is current. init resolves the target node from a link entry. onEnterPage
 * subscribes to the host's directory-change event and flashes the node, and the handler calls
 * update and moves next while allowMoveNext stays true. onLeavePage and Dispose remove the
 * subscription, and m_bWatchingDirChangedEvent records whether it is live.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Windows.Media;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    public class CDirPage : CTWizardPage
    {
        #region public
        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // AutoChangeDir is optional; without it m_bAutoChangeDir stays false and the null
            // condition is never touched, because autoSkipPage checks the flag first.
            if (a_PageTable.containsLayoutEntry(CTWizardLayoutEntryType.AutoChangeDir))
            {
                CLayoutTableEntry l_layoutEntry = a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoChangeDir);
                m_autoChangeDirCondition = new CConditionEvaluator(l_layoutEntry.condition, m_wizardWindow.valueResolver);
                m_bAutoChangeDir = (bool)l_layoutEntry.Value.entryValue;
            }

            string l_treeLink =(string)a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.DirTreeID).Value.entryValue;
            // The DirTreeID value must be a link marked by a leading '&', which is cut off before
            // lookup, e.g. "&Target" looks up the node named "Target".
            if (!l_treeLink.StartsWith("&", StringComparison.Ordinal))
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a link!");

            m_targetTreeNode = m_wizardWindow.linkResolver.getTreeNodeByName(l_treeLink.Substring(1));
            // An unknown name throws here, so later methods use m_targetTreeNode without null
            // checks.
            if (m_targetTreeNode == null)
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a valid!");

            this.Content = new TextBlock();
            this.Resources = new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/TWizard;Component/images/Folder.xaml") };
        }

        internal override ImageSource logoImageSource { get { return this.FindResource("openFolderImage") as ImageSource; } }
        internal override void onEnterPage()
        {
            base.onEnterPage();
            m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            m_bWatchingDirChangedEvent = true;

            m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(m_targetTreeNode) }, m_wizardWindow.flashGUID);
            // Moving the wizard out of the node's rectangle keeps it from covering the flashed
            // node.
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getTreeNodeRect(m_targetTreeNode), false);
            
            rebuildContent();
        }
        internal override void onLeavePage()
        {
            base.onLeavePage();

            m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
            m_bWatchingDirChangedEvent = false;

            // An empty array replaces the flashed set, ending the highlight of the target node.
            m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { }, m_wizardWindow.flashGUID);
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            // The work is handed to m_invoker.beginInvoke and checks m_bActivePage when it runs,
            // so an event that arrives after the page was left does nothing.
            MethodInvoker invokerDelegate = () =>
            {
                if (m_bActivePage)
                {
                    update();
                    if (m_wizardWindow.getWizardPageByName(this.Name).allowMoveNext)
                        m_wizardWindow.moveNext();
                }
            };
            m_invoker.beginInvoke(invokerDelegate);
        }

        internal override void update()
        {
            base.update();

            CWizardPage page = m_wizardWindow.getWizardPageByName(this.Name);
            if (page.allowMoveNext)
            {
                // Only a true allowMoveNext is re-evaluated, so this method can clear it but never
                // set it back; the page may advance only while the host's current directory equals
                // the target node.
                page.allowMoveNext = (m_applicationRemoteControl.currentDirectory == m_targetTreeNode);

            }
        }

        internal override bool autoSkipPage()
        {
            if (m_bAutoChangeDir)
            {
                // When AutoChangeDir is set, the condition is re-evaluated on the application's
                // dispatcher and, if true, the target directory is opened before update compares
                // it with the current directory.
                CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(System.Windows.Application.Current);
                MethodInvoker invokeDelegate = () =>
                {
                    m_autoChangeDirCondition.updateResult();
                    if (m_autoChangeDirCondition.currentValue)
                        m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)m_targetTreeNode);
                };
                invoker.invoke(invokeDelegate);
            }

           
            update();
            return m_wizardWindow.getWizardPageByName(this.Name).allowMoveNext;
        }

        internal override string titleText { get => "$$$strDirPageTitle"; }
        internal override string bottomText { get => "$$$strDirPageBottom"; }

        /// <summary>
        /// The $targetDir$ placeholder is replaced with the target directory's name, e.g. a
        /// directory named Data turns "Open $targetDir$" into "Open Data".
        /// </summary>
        internal override void rebuildContent()
        {
            ((TextBlock)this.Content).Text = m_wizardWindow.valueResolver.parseText("$$$strDirPageContent").Replace("$targetDir$", m_targetTreeNode.treeItemDirectory.name);
        }
        #endregion //public

        #region private
        public override void Dispose()
        {
            base.Dispose();
            // Only a page disposed while still subscribed (entered but not left) detaches here, so
            // the handler is not removed twice.
            if (m_bWatchingDirChangedEvent)
            {
                m_applicationRemoteControl.currentDirectoryChangedEvent -= m_applicationRemoteControl_currentDirectoryChangedEvent;
                m_bWatchingDirChangedEvent = false;
            }
        }
        #endregion //private

        #region fields
        private IBaseTreeNode m_targetTreeNode;
        private IApplicationRemoteControl m_applicationRemoteControl;
        private bool m_bWatchingDirChangedEvent;
        private bool m_bAutoChangeDir;
        private CConditionEvaluator m_autoChangeDirCondition;
        #endregion //fields
    }
}
