/*
 * Waits for the user to reset the host's window layout and then advances the wizard. init
 * subscribes to the host's resetLayoutEvent for the page's whole lifetime, and Dispose removes
 * that subscription. Each event is handed to m_invoker.beginInvoke; if the page is active when the
 * work runs, update is called and the wizard moves next while allowMoveNext is true. On entry the
 * view menu item is flashed and the wizard moves out of its rectangle.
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

namespace IXRIRIO.TWizard
{
    public class CResetLayoutPage : CTWizardPage
    {
        #region public

        public override void init(DataModel.CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl.resetLayoutEvent += m_applicationRemoteControl_resetLayoutEvent;
            this.Content = new TextBlock();
            this.Resources = new System.Windows.ResourceDictionary() { Source = new Uri("pack://application:,,,/TWizard;Component/images/Startup.xaml") };
        }

        private void m_applicationRemoteControl_resetLayoutEvent(object sender, EventArgs e)
        {
            MethodInvoker invokerDelegate = () =>
            {
                // Events that arrive while another page is shown are ignored, since the
                // subscription lasts from init to Dispose.
                if (m_bActivePage)
                {
                    update();
                    if (m_wizardWindow.getWizardPageByName(this.Name).allowMoveNext)
                        m_wizardWindow.moveNext();
                }
            };
            m_invoker.beginInvoke(invokerDelegate); 
        }

        internal override ImageSource logoImageSource { get { return this.FindResource("startupImage") as ImageSource; } }

        internal override void onEnterPage()
        {
            base.onEnterPage();
            rebuildContent();
            m_applicationRemoteControl.flashGUIElements(new string[] { "IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem" });
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem"), false);
        }
        internal override void onLeavePage()
        {
            base.onLeavePage();
            // An empty array replaces the flashed element, ending the highlight when the page is
            // left.
            m_applicationRemoteControl.flashGUIElements(new string[] { });
        }

        internal override void rebuildContent()
        {
            ((TextBlock)this.Content).Text = m_wizardWindow.valueResolver.parseText("$$$strResetLayoutPageContent");
        }
        internal override string titleText { get { return "$$$strResetLayoutPageTitle"; } }
        internal override string bottomText { get => "$$$strResetLayoutPageBottom"; }
 
        #endregion //public

        #region private
        public override void Dispose()
        {
            base.Dispose();
            // The handler is attached in init, not on entry, so it is detached only here.
            m_applicationRemoteControl.resetLayoutEvent -= m_applicationRemoteControl_resetLayoutEvent;
        }
        #endregion //private

        #region fields
        private IApplicationRemoteControl m_applicationRemoteControl;
        #endregion //fields
    }
}
