/*
 * Runs a window where the user picks a module family, module and version from a tree, or picks a
 * device found by automatic detection. The tree is built from the installed families and module
 * keys and from each module's version data in the current language. Choosing a language rebuilds
 * the tree and restarts detection, and the language list is filled only after the window has
 * loaded. Selections in the tree and in the detected-device list are kept in step through two
 * flags so that neither handler undoes the other. Confirming stores the choice in the public
 * properties and writes it back as the last used module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CommonWPFControls;

using IXRIRIO.BaseResourceManager;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Resources;
using System.Windows.Markup;
using IXRIRIO.DeviceDetection;
using System.Reflection;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.View4ModuleChooser
{
    public partial class CChooseModuleDlg : System.Windows.Window, INotifyPropertyChanged
    {
        # region fields and attributes
        private bool m_bShowLanguageSelection;
        private bool m_bShowLanguageInfoFooter;
        /// <summary>
        /// Set at the end of Window_Loaded; until then startAutoDetection returns at once, so
        /// selection changes raised while the language list is filled do not start detection early.
        /// </summary>
        private bool m_bLoadCompleted;
        private CDeviceDetection m_deviceDetection;
        /// <summary>
        /// True once the tree selection changes; initModuleList resets it after restoring the last
        /// used item, so the first detected device is auto-selected only if the user has not picked
        /// anything since.
        /// </summary>
        private bool m_bUserSelectionChanged;
        /// <summary>
        /// Set while the detected-device list handler is selecting a tree item, so the tree handler
        /// does not clear the device selection it is reacting to.
        /// </summary>
        private bool m_bInAutoDetectListViewSelectionChanged;

        /// <summary>
        /// Static and used by the constructor, so it has to be assigned before any instance of the
        /// dialog is created.
        /// </summary>
        public static CWPFLanguageResourceManager resourceManager
        {
            get;
            set;
        }
        public ObservableCollection<CDetectedDeviceInfo> detectedDevicesList { get; private set; } = new ObservableCollection<CDetectedDeviceInfo>();
        
        # endregion

        # region public methods

        /// <summary>
        /// Applies translations and shows both language controls by default. Non-nightly builds get
        /// black text on white, while nightly builds are made 1.3 times wider instead (e.g. 600
        /// becomes 780).
        /// </summary>
        public CChooseModuleDlg()
        {
            InitializeComponent();
            resourceManager.translateControl(this);
            showLanguageSelection = true;
            showLanguageInfoFooter = true;
            if (!IXRIRIO.PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
            {
                m_ctrlTreeView.Foreground = Brushes.Black;
                m_ctrlTreeView.Background = Brushes.White;
                m_ctrlBackgroundGrid.Background = Brushes.White;
            }
            else
            {
                Width = Width * 1.3;
            }
        }

        public bool showLanguageSelection
        {
            get
            {
                return m_bShowLanguageSelection;
            }
            set
            {
                // Raises PropertyChanged with the property name so bindings refresh; they bind to
                // this window once Window_Loaded sets DataContext.
                m_bShowLanguageSelection = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("showLanguageSelection"));
            }
        }

        public bool showLanguageInfoFooter
        {
            get
            {
                return m_bShowLanguageInfoFooter;
            }
            set
            {
                m_bShowLanguageInfoFooter = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("showLanguageInfoFooter"));
            }
        }

        /// <summary>
        /// When not null, versions missing from this list are still shown but disabled, so they
        /// cannot be chosen or restored as the last used item; when null, every listed version is
        /// enabled.
        /// </summary>
        public IList<int> versionNrsShow
        {
            get;
            set;
        }

        /// <summary>
        /// Runs once the window is loaded: it sets the title and button texts, hides the link
        /// buttons if not wanted, and fills the language list. Setting m_bLoadCompleted only after
        /// that means detection starts here, not from the selection events raised while filling.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (showTV4Title)
            {
                this.Title = "IXRIRIO TROVIS-VIEW 4";
            }

            m_ctrlOKButton.translate();
            m_ctrlCancelButton.translate();

            if (!showLinkButton)
            {
                m_ctrLinkDesktopButton.Visibility = Visibility.Collapsed;
                m_ctrlLinkStartButton.Visibility = Visibility.Collapsed;
            }

            initLanguagesList();

            m_bLoadCompleted = true;

            if (!deviceAutoDetection)
            {
                m_ctrlAutoDetectGroupBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                startAutoDetection();
            }

            DataContext = this;
        }



        /// <summary>
        /// Replaces any running detection with a new one in the current language. It clears the
        /// device list and shows the wait animation, which the completion event hides again.
        /// </summary>
        private void startAutoDetection()
        {
            if (!m_bLoadCompleted)
            {
                return;
            }

            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
                m_deviceDetection = null;
            }

            m_ctrlAutoDetectWaitAnimation.Visibility = Visibility.Visible;

            detectedDevicesList.Clear();

            m_deviceDetection = new CDeviceDetection(resourceManager.currentLanguage);
            m_deviceDetection.deviceDetectedEvent += DeviceDetection_deviceDetectedEvent;
            m_deviceDetection.detectionCompletedEvent += DeviceDetection_detectionCompletedEvent;
            m_deviceDetection.unknownVersionText = resourceManager.getString("strUnknownVersion");
            m_deviceDetection.startDetection();
        }

        /// <summary>
        /// Hides the wait animation through the window's invoke wrapper and shows any exception the
        /// detection reported.
        /// </summary>
        private void DeviceDetection_detectionCompletedEvent(object sender, CDetectionCompletedEventArgs e)
        {

            ((CWPFInvokeWrapper)this).invoke(new Action(() => {
                    m_ctrlAutoDetectWaitAnimation.Visibility = Visibility.Collapsed;

                    if (e.exception != null)
                    {
                        CHandledExceptionDlg.show(e.exception);
                    }
                }));
        }
        
        /// <summary>
        /// Adds each detected device to the bound list. Only the first device is auto-selected, and
        /// only if the user has not changed the tree selection, so later devices never override a
        /// choice.
        /// </summary>
        private void DeviceDetection_deviceDetectedEvent(object sender, CDetectedDeviceInfoEventArgs e)
        {
            ((CWPFInvokeWrapper)this).invoke(new Action(() => { 
                detectedDevicesList.Add(e.detectedDevice);

                if ((detectedDevicesList.Count == 1) && !m_bUserSelectionChanged)
                {
                    //select first after autodetection finished
                    m_ctrlAutoDetectListView.SelectedIndex = 0;
                }
            }));
        }

        /// <summary>
        /// Rebuilds the tree as family, then module, then version nodes. The family and moduleKey
        /// properties act as filters when set. Versions appear only if released or if the entry
        /// assembly is beta, and modules or families left without children are dropped. The node
        /// matching the last used module is then selected.
        /// </summary>
        private void initModuleList()
        {
            bool bNightlyBuild = IXRIRIO.PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain();
            string moduleKeyLastUsed = "";
            int versionLastUsed = 0;
            // The stored value has the form family\moduleKey:version, e.g. "F\M:3" gives
            // moduleKeyLastUsed "F\M" and versionLastUsed 3; without a colon the version stays 0.
            string lastUsedModule = CWindowsSettingsManagerProvider.lastUsedModule;
            if (!string.IsNullOrEmpty(lastUsedModule))
            {
                moduleKeyLastUsed = lastUsedModule.Split(':')[0];
                if (lastUsedModule.Split(':').Length > 1)
                {
                    versionLastUsed = int.Parse(lastUsedModule.Split(':')[1]);
                }
            }

            String[] families = CWindowsSettingsManagerProvider.installedFamilies;
            String[] modules = CSettingsManager.installedModulesKeys;


            m_ctrlTreeView.Items.Clear();

            TreeViewItem ctrlSelectedItem = null;

            if (families == null)
            {
                return;
            }

            foreach (string family in families)
            {
                if ((this.family != null) && (family != this.family))
                {
                    continue;
                }

                TreeViewItem ctrlFamilyItem = new TreeViewItem();
                ctrlFamilyItem.Header = new CFamilyItem(resourceManager.currentLanguage) { familyName = family };

                foreach (string fileName in modules)
                {
                    // Installed module keys have the form family\moduleKey, so tmp[0] is the
                    // family and tmp[1] is the module key used for filtering and tagging.
                    string[] tmp = fileName.Split('\\');
                    if ((this.moduleKey != null) && (this.moduleKey != tmp[1]))
                    {
                        continue;
                    }

                    if (tmp[0] != family)
                        continue;

                    try
                    {
                        CVersionXMLParser moduleInfo = new CVersionXMLParser(fileName, resourceManager.currentLanguage);

                        TreeViewItem ctrlModuleItem = new TreeViewItem();
                        CModuleItem item = new CModuleItem { moduleName = moduleInfo.translatedModuleName, moduleKey = tmp[1] };
                        // An asterisk marks modules whose version data does not support the
                        // current language.
                        if (!moduleInfo.languageSupported)
                        {
                            item.moduleName += "*";
                        }
                        ctrlModuleItem.Header = item;

                        // The module node is remembered first so it is still selected when the
                        // stored version is not found or is disabled; a matching enabled version
                        // node below replaces it.
                        if (moduleKeyLastUsed == fileName)
                        {
                            ctrlSelectedItem = ctrlModuleItem;
                        }

                        bool bBetaAssembly = BetaVersionAttribute.isAssemblyBeta(Assembly.GetEntryAssembly());

                        foreach (CVersionInfo info in moduleInfo.versionInfos)
                        {
                            if (info.isReleased || bBetaAssembly)
                            {
                                TreeViewItem ctrlVersionItem = new TreeViewItem();
                                if (versionNrsShow != null)
                                {
                                    if (!versionNrsShow.Contains(info.version))
                                    {
                                        ctrlVersionItem.IsEnabled = false;
                                    }
                                }

                                ctrlVersionItem.Tag = tmp[1];
                                ctrlVersionItem.Header = info;
                                ctrlModuleItem.Items.Add(ctrlVersionItem);

                                if ((moduleKeyLastUsed == fileName) && (info.version == versionLastUsed) && (ctrlVersionItem.IsEnabled))
                                {
                                    ctrlSelectedItem = ctrlVersionItem;
                                }
                            }
                        }
                        if (ctrlModuleItem.Items.Count > 0)
                        {
                            ctrlFamilyItem.Items.Add(ctrlModuleItem);
                            ctrlModuleItem.IsExpanded = true;
                        }
                    }
                    catch (Exception)
                    {

                    }

                }


                // Families are expanded only outside nightly builds; module nodes are always
                // expanded.
                if (ctrlFamilyItem.Items.Count > 0)
                {
                    if (!bNightlyBuild)
                    {
                        ctrlFamilyItem.IsExpanded = true;
                    }
                    m_ctrlTreeView.Items.Add(ctrlFamilyItem); 
                }
            }

            // Selecting the node raises SelectedItemChanged, which sets m_bUserSelectionChanged,
            // so it is reset here to keep auto-selection of a detected device possible.
            if (ctrlSelectedItem != null)
            {
                ctrlSelectedItem.IsSelected = true;
                ctrlSelectedItem.BringIntoView();
                m_bUserSelectionChanged = false;
            }
        }

        /// <summary>
        /// Capitalises the first letter of the native name using the culture's own casing rules,
        /// e.g. "deutsch" becomes "Deutsch"; names shorter than two characters are returned
        /// unchanged.
        /// </summary>
        static string getLanguageNativeName(System.Globalization.CultureInfo a_cultureInfo)
        {
            string s = a_cultureInfo.NativeName;
            if (s.Length >= 2)
            {
                s = char.ToUpper(s[0],a_cultureInfo) + s.Substring(1);
            }
            return s;
        }

        /// <summary>
        /// Lists only the languages that have a XAML resource file named by their three-letter code
        /// in the install path. Each file is merged into the window resources first, so
        /// TryFindResource can find the image stored under that same code.
        /// </summary>
        private void initLanguagesList()
        {
            // we need our own translated culturInfos !!!
            foreach (var cultureInfo in resourceManager.getAvailableLanguages())
            {
                string sXamlFileName = Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, cultureInfo.ThreeLetterISOLanguageName + ".xaml");
                if (File.Exists(sXamlFileName))
                {
                    using (FileStream fs = File.OpenRead(sXamlFileName))
                    {
                        ResourceDictionary dic = XamlReader.Load(fs) as ResourceDictionary;
                        Resources.MergedDictionaries.Add(dic);
                    }
             
                    var myCultureInfo = new CMyCultureInfo() { 
                            image = this.TryFindResource(cultureInfo.ThreeLetterISOLanguageName) as ImageSource, 
                            displayName = getLanguageNativeName(cultureInfo)
                    };

                    ListBoxItem item = new ListBoxItem();
                    item.Content = myCultureInfo;
                    item.Tag = cultureInfo;
                    if (cultureInfo.ThreeLetterISOLanguageName == resourceManager.currentLanguage)
                    {
                        item.IsSelected = true;
                    }
                    m_ctrlLanguageListBox.Items.Add(item);
                }
            }
            // If the current language was not among the listed ones, "eng" is selected as the
            // fallback, if present.
            if (m_ctrlLanguageListBox.SelectedIndex < 0)
            {
                foreach (ListBoxItem item in m_ctrlLanguageListBox.Items)
                {
                    if (((System.Globalization.CultureInfo)item.Tag).ThreeLetterISOLanguageName == "eng")
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }

        }
        
        public string family { get; set; }

        public string moduleKey { get; set; }

        /// <summary>
        /// Set only by the OK handler; 0 means a module was chosen without a version.
        /// </summary>
        public int version { get; private set; }

        public bool showTV4Title { get; set; }

        /// <summary>
        /// When true, a module node without a version also enables OK.
        /// </summary>
        public bool allowMouleSelectionWithoutVersion { get; set; }

        public bool deviceAutoDetection { get; set; }

        public bool showLinkButton { get; set; }

        public CDetectedDeviceInfo detectedAndSelectedDevice { get; private set; }

        /// <summary>
        /// With language selection hidden, this only rebuilds the tree. Otherwise it switches the
        /// language for this dialog and the shared controls, stores it as the default, translates
        /// the texts, then rebuilds the tree and restarts detection so both use the new language.
        /// </summary>
        private void m_ctrlLanguageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!showLanguageSelection)
            {
                initModuleList();
                return;
            }

            if (m_ctrlLanguageListBox.SelectedItem == null)
            {
                return;
            }

            ListBoxItem item = m_ctrlLanguageListBox.SelectedItem as ListBoxItem;
            if (item == null)
            {
                return;
            }

            resourceManager.setLanguage(((System.Globalization.CultureInfo)item.Tag).ThreeLetterISOLanguageName);
            resourceManager.translateControl(this);
            if (showTV4Title)
            {
                this.Title = "IXRIRIO TROVIS-VIEW 4";
            }
            
            CWPFCommonLanguages.rm.setLanguage(resourceManager.currentLanguage);
            CWindowsSettingsManagerProvider.languageDefault = resourceManager.currentLanguage;

            m_ctrlOKButton.translate();
            m_ctrlCancelButton.translate();

            m_ctrlRestartDetectionHyperlick.Inlines.Clear();
            m_ctrlRestartDetectionHyperlick.Inlines.Add(resourceManager.getString("strRestartAutoDetect"));

            // reinit module list
            initModuleList();
            if (deviceAutoDetection)
            {
                startAutoDetection();
            }
        }

        #endregion


        /// <summary>
        /// Opens the zoom dialog preset with the global zoom factor and text option.
        /// </summary>
        private void m_ctrlAppZoomButton_Click(object sender, RoutedEventArgs e)
        {
            CZoomDlgEx dlg = new CZoomDlgEx();
            dlg.zoomFactor = CZoomFactor.globalZoomFactor;
            dlg.textOption = CTextOption.globalTextOption;

            dlg.ShowDialog();
        }

        /// <summary>
        /// Enables OK for a version node, or for a module node if allowMouleSelectionWithoutVersion
        /// is set. Unless the change comes from the device list handler, a selected device that no
        /// longer matches the tree's module and version is deselected, and so is any device when OK
        /// is disabled.
        /// </summary>
        private void m_ctrlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            bool bEnableOK = false;

            m_bUserSelectionChanged = true;
            if (m_ctrlTreeView.SelectedItem != null) 
            {
                TreeViewItem item = m_ctrlTreeView.SelectedItem as TreeViewItem;
                if (item != null)
                {
                    if (item.Header is CVersionInfo)
                    {
                        bEnableOK = true;
                    }
                    if (allowMouleSelectionWithoutVersion)
                    {
                        if (item.Header is CModuleItem)
                        {
                            bEnableOK = true;
                        }
                    }
                }
            }
            m_ctrlOKButton.IsEnabled = bEnableOK;

            if (!m_bInAutoDetectListViewSelectionChanged)
            {
                if (m_ctrlAutoDetectListView.SelectedItem != null)
                {
                    if (bEnableOK)
                    {
                        var dev = (CDetectedDeviceInfo)m_ctrlAutoDetectListView.SelectedItem;
                        if ((dev.moduleKey != getSelectedModule().moduleKey) || (dev.version != getSelectedVersion().version))
                        {
                            m_ctrlAutoDetectListView.SelectedItems.Clear();
                        }
                    }
                    else
                    {
                        m_ctrlAutoDetectListView.SelectedItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the tree selection into the public properties and stores it as the last used
        /// module, e.g. family F, module M, version 3 becomes "F\M:3"; a module-only choice
        /// (version 0) stores just "F\M".
        /// </summary>
        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            family = getSelectedFamily().familyName;
            moduleKey = getSelectedModule().moduleKey;
            version = getSelectedVersion().version;
            detectedAndSelectedDevice = m_ctrlAutoDetectListView.SelectedItem as CDetectedDeviceInfo;

            var lastUsed = family + "\\" + moduleKey;

            if (version != 0)
            {
                lastUsed = lastUsed + ":" + version.ToString();
            }
            CWindowsSettingsManagerProvider.lastUsedModule = lastUsed;
        }

        private void m_ctrlLinkStartButton_Click(object sender, RoutedEventArgs e)
        {
            createLink(Environment.SpecialFolder.StartMenu);
        }

        private void m_ctrlLinkDesktopButton_Click(object sender, RoutedEventArgs e)
        {
            createLink(Environment.SpecialFolder.Desktop);
        }

        /// <summary>
        /// Builds a shortcut named after the selected module and version and saves it in the given
        /// special folder. It starts the family's application with "/db moduleKey", plus ":version"
        /// when a version is selected.
        /// </summary>
        private void createLink(Environment.SpecialFolder a_location)
        {
            string displayName;
            if (getSelectedVersion().version == 0)
            {
                displayName = getSelectedModule().moduleNameTranslated;
            }
            else
            {
                displayName = getSelectedModule().moduleNameTranslated + " " + getSelectedVersion().translatedVersionName;
            }

            // Shortens the name, e.g. "Module Version 2.lnk" becomes "Module V 2.lnk". "Type" is
            // removed before "Typ" so no stray "e" remains, and invalid file name characters then
            // become underscores.
            var linkFilename = (displayName + ".lnk").Replace("Version", "V").Replace("Revision", "Rev").Replace("Type", "").Replace("Typ", "").Trim();

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                linkFilename = linkFilename.Replace(c, '_');
            }

            var shortcut = new MSjogren.Samples.ShellLink.ShellShortcut(Path.Combine(Environment.GetFolderPath(a_location), linkFilename));

            // set display name in StartMenu
            shortcut.Description = displayName;
            // set cmdline parameter
            shortcut.Arguments = "/db " + getSelectedModule().moduleKey;
            if (getSelectedVersion().version != 0)
            {
                shortcut.Arguments += ":" + getSelectedVersion().version;
            }
            // use the application path from registry
            shortcut.Path = CView4ApplicationFinder.getView4ApplicationPath(getSelectedFamily().familyName);
            shortcut.WorkingDirectory = Path.GetDirectoryName(shortcut.Path);
            shortcut.Save();
        }

        /// <summary>
        /// Walks up the tree from the selection: two levels from a version node, one level from a
        /// module node.
        /// </summary>
        private CFamilyItem getSelectedFamily()
        {
            TreeViewItem selectedItem = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (selectedItem.Header is CVersionInfo)
            {
                return ((TreeViewItem)((TreeViewItem)selectedItem.Parent).Parent).Header as CFamilyItem;                
            }
            else
            {
                return ((TreeViewItem)selectedItem.Parent).Header as CFamilyItem;
            }
        }

        private CModuleItem getSelectedModule()
        {
            TreeViewItem selectedItem = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (selectedItem.Header is CVersionInfo)
            {
                return ((TreeViewItem)selectedItem.Parent).Header as CModuleItem;
            }
            else
            {
                return (CModuleItem)selectedItem.Header;
            }
        }

        /// <summary>
        /// Returns a placeholder with version 0 and an empty name when a module node is selected;
        /// callers treat 0 as no version.
        /// </summary>
        private CVersionInfo getSelectedVersion()
        {
            TreeViewItem selectedItem = m_ctrlTreeView.SelectedItem as TreeViewItem;
            if (selectedItem.Header is CVersionInfo)
            {
                return selectedItem.Header as CVersionInfo;
            }
            return new CVersionInfo { version = 0, translatedVersionName = "" };
        }

        /// <summary>
        /// Acts only when the double-click lands inside a tree item. It confirms through the OK
        /// handler, and setting DialogResult closes the dialog.
        /// </summary>
        private void m_ctrlTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((FrameworkElement)e.OriginalSource).getVisualParentByType(typeof(System.Windows.Controls.TreeViewItem)) == null)
            {
                return;
            }

            if (m_ctrlOKButton.IsEnabled)
            {
                m_ctrlOKButton_Click(this, e);
                DialogResult = true;
            }
        }

        /// <summary>
        /// Selects the tree node for the chosen device: the version node if the module has a
        /// matching version, else the module node. If no module matches, the tree selection is
        /// cleared. The flag set around this keeps the tree handler from clearing this list's
        /// selection again.
        /// </summary>
        private void m_ctrlAutoDetectListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ctrlAutoDetectListView.SelectedItems.Count == 0)
            {
                return;
            }
            //tell the others that we are in autodetect listview selectionchanged
            m_bInAutoDetectListViewSelectionChanged = true;
            var dev = (CDetectedDeviceInfo)m_ctrlAutoDetectListView.SelectedItem;

            TreeViewItem ctrlItemToSelect = null;
            foreach (TreeViewItem familyItem in m_ctrlTreeView.Items)
            {
                foreach(TreeViewItem moduleItem in familyItem.Items)
                {
                    if (((CModuleItem)moduleItem.Header).moduleKey == dev.moduleKey)
                    {
                        ctrlItemToSelect = moduleItem;

                        foreach (TreeViewItem versionItem in moduleItem.Items)
                        {
                            if (((CVersionInfo)versionItem.Header).version == dev.version)
                            {
                                ctrlItemToSelect = versionItem;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            if (ctrlItemToSelect == null)
            {
                if (m_ctrlTreeView.SelectedItem != null)
                {
                    ((TreeViewItem)m_ctrlTreeView.SelectedItem).IsSelected = false;
                }
            }
            else
            {
                ctrlItemToSelect.IsSelected = true;
                ctrlItemToSelect.BringIntoView();
            }

            //we leave out autodetect listview selectionchanged
            m_bInAutoDetectListViewSelectionChanged = false;
        }

       

        # region "INotifyPropertyChanged"
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Disposes the running detection when the dialog closes.
        /// </summary>
        private void mySelf_Closing(object sender, CancelEventArgs e)
        {
            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
            }
        }

        /// <summary>
        /// Discards the current detection and starts a new one.
        /// </summary>
        private void m_ctrlRestartDetectionHyperlick_Click(object sender, RoutedEventArgs e)
        {
            if (m_deviceDetection != null)
            {
                m_deviceDetection.Dispose();
                m_deviceDetection = null;
            }
            startAutoDetection();
        }

        /// <summary>
        /// Like the tree double-click, but only for clicks inside a list item; it confirms
        /// whichever tree node the device selection led to.
        /// </summary>
        private void m_ctrlAutoDetectListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((FrameworkElement)e.OriginalSource).getVisualParentByType(typeof(System.Windows.Controls.ListViewItem)) == null)
            {
                return;
            }

            if (m_ctrlOKButton.IsEnabled)
            {
                m_ctrlOKButton_Click(this, e);
                DialogResult = true;
            }
        }
    }
    /// <summary>
    /// Content object for each language list entry, holding the flag image found in the merged
    /// resources and the capitalised native name.
    /// </summary>
    public class CMyCultureInfo
    {
        public ImageSource image { get; set; }
        public string displayName { get; set; }
    }
}
