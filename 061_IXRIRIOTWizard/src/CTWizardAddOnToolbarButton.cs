/*
 * Provides the left-toolbar toggle button for one wizard and keeps its checked state in step with
 * the wizard window that a CTWizardManager opens and closes. init must run before anything else:
 * it builds the button, binds its tooltip to the manager and subscribes to the manager's show,
 * close and language events. Checking the button asks the manager to show the wizard and
 * unchecking asks it to close. In the other direction, showEvent checks the button and closeEvent
 * unchecks it. Name, title and order are read through from the manager.
 */
using System;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using System.Windows;
using IXRIRIO.CommonAddOn.LinksTable;
using System.IO;
using IXRIRIO.PureBaseTools;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TWizard.DataModel;
using System.ComponentModel;
using IXRIRIO.Common;
using IXRIRIO.TWizard.Editor;

namespace IXRIRIO.TWizard
{
    public class CTWizardAddOnToolbarButton : IAddOnToolBarItem, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private CTWizardManager m_manager;
        private ToggleButton m_ctrlToggleButton;
        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;
            //button for left toolbar
            m_ctrlToggleButton = new ToggleButton();
            System.Windows.Controls.Image ctrlImage = new System.Windows.Controls.Image() { Height = 24, Source = m_manager.toolBarImageSource };
            m_ctrlToggleButton.Content = ctrlImage;
            // The "N" format gives 32 hex digits with no dashes, so each button gets a distinct
            // name that is still a valid element name after the "m_ctrl" prefix.
            m_ctrlToggleButton.Name = "m_ctrl" + Guid.NewGuid().ToString("N");
            m_ctrlToggleButton.Checked += new RoutedEventHandler(m_ctrlToggleButton_Checked);
            m_ctrlToggleButton.Unchecked += new RoutedEventHandler(m_ctrlToggleButton_Unchecked);
            Binding bindToolTip = new Binding()
            {
                Source = m_manager,
                Path = new PropertyPath("toolBarToolTip")
            };
            // The binding's source is the manager, so the tooltip text refreshes whenever the
            // manager raises PropertyChanged for toolBarToolTip, for example after a language
            // switch.
            m_ctrlToggleButton.SetBinding(Button.ToolTipProperty, bindToolTip);

            //synchronize communication
            m_manager.closeEvent += new EventHandler(m_manager_closeEvent);
            // Setting IsChecked to true on a button that is already checked raises no second
            // Checked event, so a show started by the button does not call showWizard again.
            m_manager.showEvent += new EventHandler(m_manager_showEvent);

            m_manager.languageChangedEvent += new EventHandler(m_manager_languageChangedEvent);
        }

        private void m_manager_languageChangedEvent(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Only toolBarTitle is re-announced here; the tooltip follows on its own through
                // its binding to the manager.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("toolBarTitle"));
            }
        }

        private void m_manager_showEvent(object sender, EventArgs e)
        {
            m_ctrlToggleButton.IsChecked = true;
        }

        private void m_manager_closeEvent(object sender, EventArgs e)
        {
            // The uncheck is handed to beginInvoke of a wrapper around the button rather than set
            // inline inside the manager's close notification.
            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(m_ctrlToggleButton);
            MethodInvoker invokerDelegate = delegate()
            {
                m_ctrlToggleButton.IsChecked = false;
            };
            invoker.beginInvoke(invokerDelegate);
        }

        public string toolBarName
        {
            get { return m_manager.toolBarName; }
        }

        public string toolBarTitle
        {
            get { return m_manager.toolBarTitle; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            // Offsets the manager's order into a higher range, for example an order of 3 gives
            // 1004.
            get { return m_manager.order + 1001; }
        }

        public object toolBarItem
        {
            get { return m_ctrlToggleButton; }
        }

        private void m_ctrlToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            m_manager.closeWizard();
        }

        private void m_ctrlToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            m_manager.showWizard();
        }
    }
}
