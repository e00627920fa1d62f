/*
 * Asks the user to switch the host into the online or offline mode named by the Online entry, and
 * lets the wizard advance once the mode matches. The page subscribes to the host's mode-change
 * event in init rather than on entry, so the handler also runs while the page is inactive. It
 * reports an error if the mode leaves the target after m_bWasInTarget was set. update decides
 * allowMoveNext and can switch the mode itself when the AutoOnlineModeChange condition holds;
 * autoSkipPage and onLeavePage record that the target was reached.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Windows.Media;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    public class COnlinePage : CTWizardPage
    {
        #region public
        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);
            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            // The Online entry is required and gives the target mode: true for online, false for
            // offline.
            m_bTargetOnlineMode = (bool)a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.Online).Value.entryValue;

            // Without AutoOnlineModeChange the flag stays false and the null condition is never
            // used, because update tests the flag first.
            if (a_PageTable.containsLayoutEntry(CTWizardLayoutEntryType.AutoOnlineModeChange))
            {
                var layoutEntry = a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoOnlineModeChange);
                m_AutoOnlineModeCondition = new CConditionEvaluator(layoutEntry.condition, m_wizardWindow.valueResolver);
                m_bAutoOnlineModeChange = (bool) layoutEntry.Value.entryValue;
            }

            m_applicationRemoteControl.isOnlineModeChangedEvent += m_applicationRemoteControl_isOnlineModeChangedEvent;
            this.Content = new TextBlock();
            this.Resources = new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/TWizard;Component/images/Online.xaml") };
        }

        private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            MethodInvoker invokerDelegate = () =>
                {
                    // Once the target was reached, any later change away from it is reported as an
                    // error, whether or not this page is active.
                    if (m_bWasInTarget && m_applicationRemoteControl.isOnlineMode != m_bTargetOnlineMode)
                        m_wizardWindow.reportError("$$$strOnlineOfflineWizardError", "$$$strOnlineOfflineWizardErrorDesc", true);
                    
                    if (m_bActivePage)
                    {
                        update();
                        if (m_wizardWindow.getWizardPageByName(this.Name).allowMoveNext)
                            m_wizardWindow.moveNext();
                    }
                };
            m_invoker.beginInvoke(invokerDelegate);
        }

        internal override void rebuildContent()
        {
            ((TextBlock)this.Content).Text = m_wizardWindow.valueResolver.parseText("$$$strOnlinePageContent");
        }

        internal override ImageSource logoImageSource { get { return this.FindResource("OnlineImage") as ImageSource; } }
        internal override string titleText { get => "$$$strOnlinePageTitle"; }
        internal override string bottomText { get => "$$$strOnlinePageBottom"; }

        internal override void update()
        {
            base.update();
            CWizardPage page = m_wizardWindow.getWizardPageByName(this.Name);
            // A page that cannot be found is skipped instead of updated.
            if (page == null)
                return;

            if (page.allowMoveNext)
            {
                if (m_bAutoOnlineModeChange)
                {
                    // The condition is re-evaluated on each update before its currentValue is
                    // read.
                    m_AutoOnlineModeCondition.updateResult();
                }

                // When auto-change applies, the page calls goOnline or goOffline only if the mode
                // differs, and it allows moving on at once without waiting for the mode-change
                // event; otherwise it may advance only while the mode equals the target.
                if ((m_bAutoOnlineModeChange) && m_AutoOnlineModeCondition.currentValue)
                {
                    if (m_bTargetOnlineMode != m_applicationRemoteControl.isOnlineMode)
                    {
                        if (m_bTargetOnlineMode)
                            m_applicationRemoteControl.goOnline();
                        else
                            m_applicationRemoteControl.goOffline();
                    }
                    page.allowMoveNext = true;
                }
                else
                {
                    page.allowMoveNext = (m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode);
                }
            }

        }

        internal override bool autoSkipPage()
        {
            update();
            if (m_wizardWindow.getWizardPageByName(this.Name).allowMoveNext)
            {
                // Skipping counts as having reached the target, so later changes away from it are
                // reported.
                m_bWasInTarget = true;
                return true;
            }
            return false;
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();
            // Flashing the online-mode toolbar button and moving the wizard out of its rectangle
            // point the user at the control to use.
            m_applicationRemoteControl.flashGUIElements(new string[] { "IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton" });
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton"), false);
            rebuildContent();

        }
        internal override void onLeavePage()
        {
            base.onLeavePage();
            // Leaving with the mode on target also arms the error report in the change handler.
            if (m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode)
                m_bWasInTarget = true;
            m_applicationRemoteControl.flashGUIElements(new string[] { });
        }
        #endregion //public

        #region private
        public override void Dispose()
        {
            base.Dispose();
            m_applicationRemoteControl.isOnlineModeChangedEvent -= m_applicationRemoteControl_isOnlineModeChangedEvent;
        }
        #endregion //private

        #region fields
        private IApplicationRemoteControl m_applicationRemoteControl;
        private bool m_bTargetOnlineMode;
        private bool m_bWasInTarget = false;
        private bool m_bAutoOnlineModeChange;
        private CConditionEvaluator m_AutoOnlineModeCondition;
        #endregion //fields
    }
}
