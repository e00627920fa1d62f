/*
 * Lets the user pick a parameter value from a fixed list. The caller fills m_strName, m_strList
 * and m_strValue before showing the dialog. Window_Loaded translates the labels, copies the list
 * into the combo box and preselects the entry equal to m_strValue. OK writes the selection back
 * into m_strValue and closes with true. Cancel and the Clicking handler both stay open while
 * IsValid reports a validation error.
 */
namespace IXRIRIO.Trovis55xxGUIs
{
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.Trovis55xx;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CChangeParamDlg2.xaml
    /// </summary>
    public partial class CChangeParamDlg2 : Window
    {
        public string m_strValue = string.Empty;
        public string m_strName = string.Empty;
        /// <summary>
        /// Created empty in the constructor. It must be filled before the dialog loads, because its
        /// items are copied only once, in Window_Loaded.
        /// </summary>
        public List<string> m_strList;
        public string M_StrValue
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }

        public CChangeParamDlg2()
        {
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();
            this.m_strList = new System.Collections.Generic.List<string>();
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
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_PARAM_TXT_3", ref strMsg))
            { label_value.Content = strMsg; }

            cCancelButton1.translate();
            cOKButton1.translate();

            this.textBox_name.Text = m_strName;

            int index = -1;
            // Items are added in list order, duplicates included. IndexOf then selects the first
            // match.
            foreach (string str in m_strList)
            { comboBox1.Items.Add(str); }
            // IndexOf uses exact, case-sensitive string equality. If m_strValue is not in the
            // list, the index stays -1 and nothing is selected.
            index = comboBox1.Items.IndexOf(m_strValue);
            if (index != -1)
            { comboBox1.SelectedIndex = index; }

            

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
            // SelectedValue is null when nothing is selected; the current value is then kept.
            if (comboBox1.SelectedValue != null)
            { m_strValue = comboBox1.SelectedValue.ToString(); }
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel is also refused while a validation error remains.
        /// </summary>
        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            if (IsValid(this) == false)
            { return; }

            this.DialogResult = false;
        }

        /// <summary>
        /// Cancels the click and keeps DialogResult null while any validation error exists, so the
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
