using System;
using System.Collections.Generic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// Add-on entry point: builds one wizard manager and exposes its toolbar button and menu items
    /// to the host.
    /// </summary>
    public class CTWizardAddOn : ITV4AddOn
    {
        #region ITV4AddOn

        public IList<IAddOnWindow> addOnWindows => null;
            

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // The separator is added only with the new toolbar; otherwise the menu entry
                // stands alone.
                if (m_manager.newToolBar)
                    return new IAddOnMenuItem[] { m_separator, m_menuEntry };
                else
                    return new IAddOnMenuItem[] {m_menuEntry };
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems => new IAddOnToolBarItem[] { m_toolbarButton };
        
        public IList<IAddOnListViewColumn> addOnListViewColumns => null;
        
        /// <summary>
        /// Requires setOtherSettings first, with "WizardDir" and "WizardFile" present; a missing
        /// key throws KeyNotFoundException.
        /// </summary>
        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_manager.setDatabase(a_database);
            string l_strWizardDir = m_otherSettings["WizardDir"];
            string l_strWizardFile = m_otherSettings["WizardFile"];
            // "Editor" is optional and parsed as an integer, any non-zero value enabling the
            // editor; non-numeric text throws FormatException.
            string strEditor = "0";
            if (m_otherSettings.ContainsKey("Editor"))
                strEditor = m_otherSettings["Editor"];
            m_manager.enableEditor(int.Parse(strEditor) != 0);

            // The wizard directory is relative to the module directory, and the file relative to
            // the wizard directory.
            l_strWizardDir = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string , l_strWizardDir);
            l_strWizardFile = Path.Combine(l_strWizardDir, l_strWizardFile);

            // The module name is the key up to the first backslash, e.g. "Mod\\Sub" gives "Mod"; a
            // key without a backslash makes Substring throw.
            string moduleKey = (string)m_database.getAdditionalValue("ModuleFullKey");
            string moduleName = moduleKey.Substring(0, moduleKey.IndexOf('\\'));

            m_manager.setFile(l_strWizardFile, moduleName);
            // The UI items are created only here, so they stay null until the database is set.
            m_toolbarButton.init(m_manager);
            m_menuEntry.init(m_manager);
            m_separator.init(m_manager);
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_otherSettings = a_otherSettings;
        }

        public void startAddOn()
        {
            
        }
        public void startAddOnsCompleted()
        {
        }

        #endregion //ITV4AddOn


        #region private

        private IBaseDatabase m_database;
        #endregion //private

        #region fields
        private Dictionary<string, string> m_otherSettings;
        private CTWizardAddOnToolbarButton m_toolbarButton = new CTWizardAddOnToolbarButton();
        private CTWizardAddOnMenuEntry m_menuEntry = new CTWizardAddOnMenuEntry();
        private CTWizardAddOnMenuSeparator m_separator = new CTWizardAddOnMenuSeparator();
        private CTWizardManager m_manager = new CTWizardManager();
        #endregion //fields
    }

#if OLD_TOOLBAR_BUTTON // an older copy of CTWizardAddOnToolbarButton (CTWizardAddOnToolbarButton.cs is built)
    /// <summary>
    /// Toolbar button that opens the wizard; its order is twice the manager's order, e.g. 3 gives
    /// 6.
    /// </summary>
    public class CTWizardAddOnToolbarButton : IAddOnToolBarItem
    {
        public event AddOnToolBarItemClickedDelegate clickedEvent;

        public int order
        {
            get
            {
                return m_manager.order * 2;
            }
        }

        public Button toolbarButton
        {
            get { return m_toolbarButton; }
        }
        public string AddOnUniqueID
        {
            get { return m_manager.fullKey; }
        }

        #region public

        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;
            m_toolbarButton = new Button();
            System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Height = 16, Source = m_manager.toolBarImageSource }; 
            m_toolbarButton.Content = image;
            // A GUID-based name keeps each instance's control name unique and a valid WPF name.
            m_toolbarButton.Name = "m_ctrl" + Guid.NewGuid().ToString("N");
            m_toolbarButton.Click += new RoutedEventHandler(m_ctrlToolbarButton_Click);

            Binding buttonToolTipBinding = new Binding() { Source = m_manager, Path = new PropertyPath("toolBarToolTip") };
            m_toolbarButton.SetBinding(Button.ToolTipProperty, buttonToolTipBinding);
            // Keeps the button image in step with the manager's image.
            m_manager.toolBarImageChangedEvent += new EventHandler(a_manager_toolBarImageChangedEvent);
        }

        private void a_manager_toolBarImageChangedEvent(object sender, EventArgs e)
        {
            ((Image)m_toolbarButton.Content).Source = m_manager.toolBarImageSource;
        }

        #endregion //public

        #region private
        private void m_ctrlToolbarButton_Click(object sender, RoutedEventArgs e)
        {
            if (clickedEvent != null)
                clickedEvent(this);
        }
        #endregion //private

        #region fields
        private Button m_toolbarButton;
        private CTWizardManager m_manager;
        #endregion //fields
    }

#endif

    /// <summary>
    /// Checkable Device menu entry whose checked state mirrors whether the wizard is shown.
    /// </summary>
    public class CTWizardAddOnMenuEntry : IAddOnMenuItem
    {
        #region public
        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;
            m_menuItem = new System.Windows.Controls.MenuItem();

            System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Height = 16, Source = m_manager.toolBarImageSource }; 
            m_menuItem.Icon = image;
            m_menuItem.Name = "m_ctrl" + Guid.NewGuid().ToString("N"); ;
            m_menuItem.IsCheckable = true;	
            m_menuItem.Checked +=new RoutedEventHandler(m_ctrlMenuItem_Checked);
            m_menuItem.Unchecked +=new RoutedEventHandler(m_ctrlMenuItem_Unchecked);

            Binding buttonToolTipBinding = new Binding() { Source = m_manager, Path = new PropertyPath("toolBarToolTip") };
            m_menuItem.SetBinding(System.Windows.Controls.MenuItem.ToolTipProperty, buttonToolTipBinding);

            Binding buttonHeaderBinding = new Binding() { Source = m_manager, Path = new PropertyPath("title") };
            m_menuItem.SetBinding(System.Windows.Controls.MenuItem.HeaderProperty, buttonHeaderBinding);

            // The manager's show and close events keep the check mark in sync when the wizard is
            // opened or closed elsewhere.
            m_manager.closeEvent += new EventHandler(m_manager_closeEvent);
            m_manager.showEvent += new EventHandler(m_manager_showEvent);
            // Menu order is offset by 1001, one above its separator, e.g. manager order 3 gives
            // 1007 and separator 1006.
            order = m_manager.order * 2 + 1001;
        }

        public string parentMenuItemName { get { return "m_ctrlDeviceMenuItem"; } }
        public string nextName { get { return null; } }
        public int nextOffset { get { return 0; } }
        public int order { get; internal set; }

        public object menuItem { get { return m_menuItem; } }
        #endregion //public

        #region private

        private void m_ctrlMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            m_manager.closeWizard();
        }
        private void m_ctrlMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked from showEvent raises Checked only when it changes, so the wizard
            // is not opened twice.
            m_manager.showWizard();
        }
        void m_manager_showEvent(object sender, EventArgs e)
        {
            m_menuItem.IsChecked = true;
        }
        private void m_manager_closeEvent(object sender, EventArgs e)
        {
            // The close event can arrive from another thread, so unchecking is queued to the menu
            // item's dispatcher.
            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(m_menuItem);
            MethodInvoker invokeDelegate = () =>
            {
                m_menuItem.IsChecked = false;
            };
            invoker.beginInvoke(invokeDelegate);
        }

        #endregion //private

        #region fields
        private System.Windows.Controls.MenuItem m_menuItem;
        private CTWizardManager m_manager;
        #endregion //fields
    }

    /// <summary>
    /// Separator placed directly before the menu entry, at order manager order * 2 + 1000.
    /// </summary>
    public class CTWizardAddOnMenuSeparator : IAddOnMenuItem
    {
        #region public

        internal void init(CTWizardManager a_manager)
        {
            order = a_manager.order * 2 + 1000;
        }

        public string parentMenuItemName { get { return "m_ctrlDeviceMenuItem"; } }
        public string nextName { get { return null; } }
        public int nextOffset { get { return 0; } }
        public int order { get; internal set; }

        public object menuItem { get { return m_ctrlSeparator; } }
        #endregion //public

        #region fields
        System.Windows.Controls.Separator m_ctrlSeparator = new System.Windows.Controls.Separator() { Name = "m_ctrl" + Guid.NewGuid().ToString("N") };
        #endregion //fields
    }
}
