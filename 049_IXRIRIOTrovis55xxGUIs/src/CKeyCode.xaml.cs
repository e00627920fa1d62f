/*
 * Shows a small modal dialog, owned by the main window, that asks for one key string; OK stores
 * the typed text in m_strKey and closes with true, and Cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaktionslogik für CKeyCode.xaml
    /// </summary>
    public partial class CKeyCode : Window
    {
        /// <summary>
        /// The caller reads this after ShowDialog; it stays "0" on Cancel and becomes "0" when OK
        /// is pressed with an empty box.
        /// </summary>
        public string m_strKey;

        public CKeyCode()
        {
            // Needs Application.Current.MainWindow to be set, because the icon and owner come from
            // it.
            Icon = Application.Current.MainWindow.Icon;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            m_strKey = "0";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strText = string.Empty;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_KEY_CODE_TITLE", ref strText))
            {
                Title = strText;
            }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_KEY_CODE_TEXT1", ref strText))
            {
                this.label1.Content = strText;
            }
            cCancelButton1.translate();
            cOKButton1.translate();
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            m_strKey = this.textBox1.Text == string.Empty ? "0" : this.textBox1.Text;
            DialogResult = true;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
