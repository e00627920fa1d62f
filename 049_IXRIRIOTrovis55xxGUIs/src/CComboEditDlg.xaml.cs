namespace IXRIRIO.Trovis55xxGUIs
{
    using IXRIRIO.Trovis55xx;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CComboEditDlg.xaml
    /// </summary>
    public partial class CComboEditDlg : Window
    {
        public string m_strChoice;
        public string m_strText;
        public int m_index;

        public Dictionary<string, string> m_dataMap;
        /// <summary>
        /// Shown texts of entries that are in use elsewhere (drawn red by ComboBoxItemStyleSelector).
        /// </summary>
        public Dictionary<string, bool> m_InUseMap = new Dictionary<string, bool>();
        /// <summary>
        /// Callers fill m_dataMap (shown text to returned value), m_strText and m_strChoice before
        /// showing.
        /// </summary>
        public CComboEditDlg()
        {
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            Owner = System.Windows.Application.Current.MainWindow;
            SizeToContent = SizeToContent.WidthAndHeight;

            m_dataMap = new Dictionary<string, string>();
            m_index = -1;


            InitializeComponent();
        }


        /// <summary>
        /// SelectedValue is null when nothing is selected, and ToString then throws.
        /// </summary>
        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {

            // key is the object shown in the combo box, value the corresponding text to be returned
            string key = this.cEnumComboBox1.SelectedValue.ToString();

            // try to get an answer to the enum item edited
            if (m_dataMap.TryGetValue(key, out string value))
            {   // value from enum found, combo text includes already the value (do not add to dictionary)
                m_strChoice = string.Format("{0}", value);
            }
            else
            { // value of enum not available, key is a user entry
                m_strChoice = string.Format("{0}", key);
            }

            this.DialogResult = true;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string strMsg = string.Empty; ;
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TITLE", ref strMsg))
            { this.Title = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TXT_1", ref strMsg))
            { this.label_name.Content = strMsg; }
            if (Globals.g_DBase.XMLGetTranslatedString("DLG_LOGPARAM_TXT_2", ref strMsg))
            { label_value.Content = strMsg; }

            cCancelButton1.translate();
            cOKButton1.translate();

            this.textBox_name.Text = m_strText;

            int nIndex = -1;
            bool found = false;

            // Keys are shown sorted by ordinal string order, independent of the order they were
            // added in.
            string[] values = m_dataMap.Keys.ToArray<string>();
            System.Array.Sort(values);
            foreach (string enumValue in values)
            {
                this.cEnumComboBox1.Items.Add(enumValue);
            }

            // Finds the shown key whose value equals the current choice; if several match, the
            // last one wins.
            foreach (KeyValuePair<string, string> item in m_dataMap)
            { if (string.Compare(item.Value, this.m_strChoice) == 0)
                { nIndex = this.cEnumComboBox1.Items.IndexOf(item.Key); found = true; } }
            
            // An unknown current choice is added as its own key and value and appended after the
            // sorted entries, so it can be selected and returned unchanged.
            if (found == false)
            {   m_dataMap.Add(m_strChoice, m_strChoice);
                nIndex = this.cEnumComboBox1.Items.Add(m_strChoice);
            }

            this.cEnumComboBox1.SelectedIndex = nIndex;
        }
    }
}
