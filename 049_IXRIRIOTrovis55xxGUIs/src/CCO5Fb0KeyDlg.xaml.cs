/*
 * Asks the user for a key code in a modal dialog owned by the main window. When the dialog loads,
 * it translates its title, label and buttons and clears the entry. OK copies the entry into
 * m_strKeyCode and closes with true. Cancel closes with false. The caller reads m_strKeyCode after
 * ShowDialog returns true.
 */
namespace IXRIRIO.Trovis55xxGUIs
{
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.Trovis55xx;
    using System.Windows;

    /// <summary>
    /// Interaction logic for CCO5Fb0KeyDlg.xaml
    /// </summary>
    public partial class CCo5Fb0KeyDlg : Window
    {
        /// <summary>
        /// Window_Loaded resets this to empty, so any value set before the dialog is shown is
        /// discarded.
        /// </summary>
        public string m_strKeyCode;

        public CCo5Fb0KeyDlg()
        {
            // Reads Application.Current.MainWindow, so a main window must exist before the dialog
            // is constructed.
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            m_strKeyCode = textBox1.Text;
            // An empty entry is returned as "0". Any other text is passed on unchecked.
            if (m_strKeyCode == string.Empty)
            { m_strKeyCode = "0"; }
            
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strMsg = string.Empty;

            if (Globals.g_DBase.XMLGetTranslatedString("DLG_CO5_KEY_CODE_TITLE", ref strMsg))
            { this.Title = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_CO5_KEY_CODE_TEXT1", ref strMsg))
            { label1.Content = strMsg; }
            cCancelButton1.translate();
            cOKButton1.translate();

            m_strKeyCode = string.Empty;
            textBox1.Text = m_strKeyCode;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
