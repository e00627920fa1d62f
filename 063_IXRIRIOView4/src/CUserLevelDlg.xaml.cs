using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXRIRIO.View4
{
    public partial class CUserLevelDlg : Window
    {
        private const int IXRIRIO_USER_CODE = 3796939;
        private int m_nUsedSalt = 0;
        private DispatcherTimer m_DongleUpdateTimer;

        public static string encryptPassword(string a_strModuleKey, string a_strPassword, int a_nLevel, int a_nDongleSalt)
        {
            if (a_strPassword == null) a_strPassword = "";
            System.Security.Cryptography.SHA1 SHA1 = System.Security.Cryptography.SHA1.Create();
            int nVSalt = a_nDongleSalt >> 16;
            int nSSalt = a_nDongleSalt & 0xffff;
            char chV = (char)nVSalt, chS = (char)nSSalt;
            string strSalt = chV + chS.ToString();
            if (a_nDongleSalt == 0) strSalt = "";
            else strSalt = string.Format("{0}{1}", chV, chS);

            byte[] abResult = SHA1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(a_strModuleKey + a_nLevel.ToString() + a_strPassword + strSalt));

            string strEncryptedPassword = "";
            for (int lp = 0; lp < 8; lp++)
            {
                strEncryptedPassword += abResult[lp].ToString("X2");
            }
            return (strEncryptedPassword);
        }
        public CUserLevelDlg()
        {
            InitializeComponent();
            m_DongleUpdateTimer = new DispatcherTimer(new System.TimeSpan(0, 0, 2), DispatcherPriority.Normal, updateSalts, this.Dispatcher);
            CGUIResourceManager.resourceManager.translateControl(this);
            initCombobox();

            string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            updateEnablePasswordControl(strSelectedUserLevel);
            updateEnableOKButton(strSelectedUserLevel);
            this.IsVisibleChanged += CUserLevelDlg_IsVisibleChanged;
        }

        private void CUserLevelDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                m_DongleUpdateTimer.Start();             
            }
            else
            {
                m_DongleUpdateTimer.Stop();
            }
        }

        private void updateSalts(object sender, EventArgs args)
        {
            string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            updateEnableOKButton(strSelectedUserLevel);
        }

        public void setUserLevelName(string a_strUserLevelName)
        {
            m_ctrlUserLevelComboBox.Text = a_strUserLevelName;
        }

        static internal int[] getDongleSalts()
        {
            CMatrixPInvoke.Init_MatrixAPI();
            try
            {
                short nDeviceCount = CMatrixPInvoke.Dongle_Count(85);
                System.Collections.Generic.List<int> salts = new System.Collections.Generic.List<int>();
                salts.Add(0);
                for (short nIndex = 0; nIndex < nDeviceCount; nIndex++)
                {
                    int[] anData = new int[16];
                    short nRetVal = CMatrixPInvoke.Dongle_ReadData(IXRIRIO_USER_CODE, anData,
                        (short)(anData.Length), nIndex, 85);
                    if (nRetVal == anData.Length - 1)
                    {
                        if (anData[0] == 666140)
                        {
                            for (int i = 1; i < 16; i++)
                                if (!salts.Contains(anData[i]))
                                    salts.Add(anData[i]);
                        }
                    }
                }
                return salts.ToArray();
            }
            finally
            {
                CMatrixPInvoke.Release_MatrixAPI();
            }
        }

        private void updateEnableOKButton(string a_strLevelName)
        {
            bool bEnableOK = false;
            int lp = getUserLevelID(a_strLevelName);
            if (lp >= 0)
            {
                if (lp == 0) bEnableOK = true;
                else
                {
                    string strRealPasswd = CWindowsSettingsManagerProvider.getUserLevelPassword(CProgramm.database.moduleFullKey, lp);
                    int[] anSalts = getDongleSalts();
                    foreach (int nSalt in anSalts)
                    {
                        if (encryptPassword(CProgramm.database.moduleKey, m_ctrlPasswordBox.Password, lp, nSalt) == strRealPasswd)
                        {
                            m_nUsedSalt = nSalt;
                            bEnableOK = true;
                            break;
                        }
                    }
                    string[] astrStaticKeys = { "<MASTER_KEY_HASH_1>", "<MASTER_KEY_HASH_2>", "<MASTER_KEY_HASH_3>", "<MASTER_KEY_HASH_4>", "<MASTER_KEY_HASH_5>", "<MASTER_KEY_HASH_6>", "<MASTER_KEY_HASH_7>", "<MASTER_KEY_HASH_8>" };
                    string strEncryptedStaticKey = encryptPassword("", m_ctrlPasswordBox.Password, 0, 0);
                    if (astrStaticKeys.Contains(strEncryptedStaticKey))
                    {
                        if (anSalts.Length >= 2) m_nUsedSalt = anSalts[1];
                        bEnableOK = true;
                    }
                }
            }

            m_ctrlOKButton.IsEnabled = bEnableOK;
            m_ctrlChangePasswordExpander.IsEnabled = bEnableOK;
            if (bEnableOK)
            {
                m_DongleUpdateTimer.Stop();
            }
            else
            {
                m_DongleUpdateTimer.Start();
                m_ctrlChangePasswordExpander.IsExpanded = false;
            }
        }

        private int getUserLevelID(string a_strLevelName)
        {
            if (!string.IsNullOrEmpty(a_strLevelName))
            {
                string[] astrLevels = CProgramm.database.currentLevelTable.names;
                int[] anLevels = CProgramm.database.currentLevelTable.ids;
                for (int lp = 0; lp < astrLevels.Length; lp++)
                {
                    if (astrLevels[lp] == a_strLevelName)
                    {
                        return anLevels[lp];
                    }
                }
            }
            return -1;
        }

        private bool updateEnablePasswordControl(string a_strLevelName)
        {
            bool bEnablePasswordControl = false;
            int lp = getUserLevelID(a_strLevelName);
            if (lp >= 0)
            {
                if (lp == 0) bEnablePasswordControl = false; // no status with password
                else bEnablePasswordControl = true;
            }

            if (!m_ctrlPasswordGroupBox.IsEnabled & bEnablePasswordControl) //only do something if there is a change
            {
                m_ctrlPasswordGroupBox.IsEnabled = true;
                m_ctrlPasswordBox.Focus();
            }
            else
            {
                m_ctrlPasswordGroupBox.IsEnabled = bEnablePasswordControl;
                m_ctrlPasswordBox.Password = "";
            }

            return bEnablePasswordControl;
        }

        private void initCombobox()
        {
            m_ctrlUserLevelComboBox.Items.Clear();
            int lp = 0;
            int nSelectedIndex = -1;
            foreach (int nLevelID in CProgramm.database.currentLevelTable.ids)
            {
                if (CProgramm.database.currentLevelTable.isVisible(nLevelID))
                {
                    string strLevelName = CProgramm.database.currentLevelTable.names[lp];
                    if (nLevelID == CProgramm.database.userLevel)
                    {
                        nSelectedIndex = m_ctrlUserLevelComboBox.Items.Count;
                    }
                    m_ctrlUserLevelComboBox.Items.Add(strLevelName);
                }
                lp++;
            }
            if (nSelectedIndex < 0)
            {
                m_ctrlUserLevelComboBox.SelectedItem = CProgramm.database.currentLevelTable.names[CProgramm.database.userLevel]; //show the current user level even if it is invisible
            }
            else m_ctrlUserLevelComboBox.SelectedIndex = nSelectedIndex;
        }

        private void m_ctrlUserLevelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string strSelectedUserLevel;
            if (m_ctrlUserLevelComboBox.SelectedValue != null)
            {
                strSelectedUserLevel = m_ctrlUserLevelComboBox.SelectedValue.ToString();
            }
            else
            {
                strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            }
            updateEnablePasswordControl(strSelectedUserLevel);
            updateEnableOKButton(strSelectedUserLevel);
        }

        private void m_ctrlUserLevelComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // -> Change-Event ist nicht ausgereichen, deshalb auch hier prüfen
            string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            updateEnablePasswordControl(strSelectedUserLevel);
            updateEnableOKButton(strSelectedUserLevel);
        }

        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            CProgramm.database.userLevel = getUserLevelID(strSelectedUserLevel);
        }

        private void m_ctrlPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
            updateEnableOKButton(strSelectedUserLevel);
        }

        private void m_ctrlChangePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_ctrlNewPasswordBox.Password != m_ctrlNewPasswordBox2.Password)
            {
                CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strNewPasswordsNotEqual")
                    , CGUIResourceManager.resourceManager.getString("strNewPasswordsNotEqualDesc")
                    , CProgramm.database.applicationTitle
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error
                    );
            }
            else //change password
            {
                string strSelectedUserLevel = m_ctrlUserLevelComboBox.Text;
                //m_nUsedSalt may not be set, check it again
                if (m_nUsedSalt != 0 && !getDongleSalts().Contains(m_nUsedSalt))
                    m_nUsedSalt = 0;

                string strEncryptedPassword = encryptPassword(CProgramm.database.moduleKey, m_ctrlNewPasswordBox.Password, getUserLevelID(strSelectedUserLevel), m_nUsedSalt);
                CWindowsSettingsManagerProvider.setUserLevelPassword(CProgramm.database.moduleFullKey, getUserLevelID(strSelectedUserLevel), strEncryptedPassword);
                updateEnableOKButton(strSelectedUserLevel);
                m_ctrlNewPasswordBox.Password = "";
                m_ctrlNewPasswordBox2.Password = "";
            }
        }

        internal void setPassword(string a_strPassword)
        {
            m_ctrlPasswordBox.Password = a_strPassword;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_ctrlPasswordBox.IsEnabled)
            {
                m_ctrlUserLevelComboBox.Focus();
            }
        }
    }
    /// <summary>
    /// Interaktionslogik für CViewContentPresenter.xaml
    /// </summary>
    public partial class CViewContentPresenter : CBaseViewContentPresenter
    {
        const int DEFAULT_VIEW_HEIGHT = 300;
        const int DEFAULT_VIEW_WIDTH = 600;
        private CWPF_SIFWrapper m_currentSif;

        public static readonly DependencyProperty hostScrollVisibilityProperty =
           DependencyProperty.Register("hostScrollVisibility",
                                       typeof(ScrollBarVisibility),
                                       typeof(CViewContentPresenter),
                                       new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));

        public ScrollBarVisibility hostScrollVisibility
        {
            get { return (ScrollBarVisibility)GetValue(hostScrollVisibilityProperty); }
            set { SetValue(hostScrollVisibilityProperty, value); }
        }

        public CViewContentPresenter()
            : base()
        {
            setDatabase(CProgramm.database);
            InitializeComponent();
            CProgramm.applicationControlManager.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
            CProgramm.database.languageChangedEvent += database_languageChangedEvent;
            CProgramm.applicationControlManager.parametersRebuildAndTreeVisualsEvent += viewChangeManager_listViewRebuildAndTreeVisuals;
            CProgramm.applicationControlManager.allChangedEvent += viewChangeManager_allChanged;
        }

        private void viewChangeManager_allChanged(object sender, EventArgs e)
        {
            updateControl();
        }

        private void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            updateControl();
        }

        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateControl();
        }

        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            updateControl();
        }

        private void updateControl()
        {
            var directory = CProgramm.applicationControlManager.currentDirectory;
            if (directory == null) return;

            if (directory.treeItemDirectory.hasSIF)
            {
                updateSif();
                this.hostScrollVisibility = ScrollBarVisibility.Disabled;
            }
            else
            {
                updateViewFunction();
                this.hostScrollVisibility = ScrollBarVisibility.Auto;
            }
        }

        private void updateViewFunction()
        {
            System.Windows.Data.BindingOperations.ClearBinding(this, UserControl.VisibilityProperty);

            if (m_currentSif != null)
            {
                m_currentSif.hide();
                m_currentSif = null;
            }
            var directory = CProgramm.applicationControlManager.currentDirectory;
            this.executeViewFunction(directory.treeItemDirectory.GetType().GetMethod("view"), directory.treeItemDirectory);

            this.Content = getContent();
            if (Content == null)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else this.bindVisiblityToContent();
        }

        private void updateSif()
        {
            System.Windows.Data.BindingOperations.ClearBinding(this, UserControl.VisibilityProperty);

            var newSif = (((CTV4Directory)CProgramm.applicationControlManager.currentDirectory.treeItemDirectory)
                .sifGUI as CWPF_SIFWrapper);
            if (newSif != m_currentSif && m_currentSif != null)
            {
                if (m_currentSif != null) m_currentSif.hide();
                m_currentSif = null;
            }
            m_currentSif = newSif;
            m_currentSif.updateToSIF();
            m_currentSif.show(this);
            this.bindVisiblityToContent();
        }

        private void bindVisiblityToContent()
        {
            System.Windows.Data.Binding bind = new System.Windows.Data.Binding();
            bind.Source = this.Content;
            bind.Path = new PropertyPath("Visibility");

            this.SetBinding(UserControl.VisibilityProperty, bind);
        }

        internal double getDesiredGridHeight()
        {
            var directory = CProgramm.applicationControlManager.currentDirectory;
            if (directory == null) return 0;

            if (directory.treeItemDirectory.hasSIF)
            {
                var sif = (FrameworkElement)this.Content;
                sif.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var desiredSize = sif.DesiredSize;
                return desiredSize.Height;
            }
            else
            {
                updateControl();
                var hostAsElement = this.Content as FrameworkElement;
                if (hostAsElement == null) return 0;
                hostAsElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var desiredSize = hostAsElement.DesiredSize;
                return desiredSize.Height;
            }
        }
    }
}
