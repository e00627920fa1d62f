/*
 * Edits a free-text parameter. The caller sets m_strName, m_strRange and m_strValue, and
 * Window_Loaded shows them after translating the labels and buttons. OK copies the text box into
 * m_strValue and closes with true. Cancel closes with false, but only when IsValid finds no
 * validation error. A '-' typed as the last character is removed and, if no validation error
 * remains, closes the dialog with true.
 */
namespace IXRIRIO.Trovis55xxGUIs
{
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.Trovis55xx;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CChangeTextParamDlg.xaml
    /// </summary>
    public partial class CChangeTextParamDlg : Window
    {
        public string m_strValue = string.Empty;
        public string m_strName = string.Empty;
        /// <summary>
        /// Shown as given in textBox_range. It is not used to check the value.
        /// </summary>
        public string m_strRange = string.Empty;

        public string M_StrValue
        {
            get { return m_strValue; }
            set { m_strValue = value;   }
        }
        public CChangeTextParamDlg()
        {
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();

            // give the dialog access to its own properties
            DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strMsg = string.Empty; ;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TITLE", ref strMsg))
            { this.Title = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_1", ref strMsg))
            { this.label_name.Content = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_2", ref strMsg))
            { this.label_range.Content = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_3", ref strMsg))
            { label_value.Content = strMsg; }

            cCancelButton1.translate();
            cOKButton1.translate();

            this.textBox_name.Text = m_strName;
            this.textBox_range.Text = m_strRange;
            this.textBox_value.Text = m_strValue;
        }

        /// <summary>
        /// Walks the logical tree depth first and returns false at the first element with a
        /// validation error, focusing it if it accepts input.
        /// </summary>
        private bool IsValid(DependencyObject node)
        {
            if (node != null && Validation.GetHasError(node))
            {
                if (node is IInputElement)
                    Keyboard.Focus(node as IInputElement);
                return false;
            }
            foreach (object subnode in LogicalTreeHelper.GetChildren(node))
            {
                if (subnode is DependencyObject)
                {
                    if (IsValid((DependencyObject)subnode) == false)
                        return false;
                }
            }
            return true;
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {

            // Copies the text without checking it here. Invalid input is held back by
            // cOKButton1_Clicking cancelling the click.
            m_strValue = textBox_value.Text;
            this.DialogResult = true;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is also refused while a validation error remains.
            if (IsValid(this) == false)
            { return; }

            this.DialogResult = false;
        }

        private void textBox_value_TextChanged(object sender, TextChangedEventArgs e)
        {
            string str1 = this.textBox_value.Text;
            int lastIndex = str1.Length - 1;
            // lastIndex is -1 only for an empty text box, which is left alone.
            if(lastIndex != -1)
            {
                // A trailing '-' is handled as an accept key. For example, "abc-" becomes "abc".
                if (str1[lastIndex] == '-')
                {
                    // Applies only when the text, including the '-', is at most 22 characters.
                    // Longer text keeps its '-'.
                    if (str1.Length <= 22)
                    {
                        // Setting Text raises this handler again for the shortened text before the
                        // validity check below.
                        textBox_value.Text = str1.Substring(0, lastIndex);
                        if (IsValid(this) == false)
                        {
                            // lastIndex equals the new length, so the caret moves to the end of
                            // the shortened text while the dialog stays open.
                            textBox_value.SelectionStart = lastIndex;
                            return;
                        }
                        else
                        { this.DialogResult = true; }
                    }
                }
            }
        }

        /// <summary>
        /// On a validation error, the click is cancelled and DialogResult is set to null, so the
        /// dialog stays open.
        /// </summary>
        private void cOKButton1_Clicking(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsValid(this) == false)
            {
                e.Cancel = true;
                DialogResult = null;
                return;
            }
        }
    }
}
