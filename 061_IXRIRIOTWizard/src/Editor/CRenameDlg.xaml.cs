/*
 * Dialog for renaming a CLayoutTable. The caller must set layoutTable and getTableByNameCallback
 * before showing it. On load the current name is copied into the text box. Each text change
 * enables OK only when the name is non-empty and the callback finds no table with it. Clicking OK
 * writes the text back into layoutTable.name.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using System.Windows;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// CRenameDlg.xaml 的交互逻辑
    /// </summary>
    public partial class CRenameDlg : Window
    {
        public CRenameDlg()
        {
            InitializeComponent();
            // The name is read on Loaded rather than in the constructor, so layoutTable can be
            // assigned after construction but before the window is shown.
            this.Loaded += CRenameDlg_Loaded;
        }

        private void CRenameDlg_Loaded(object sender, RoutedEventArgs e)
        {
            m_ctrlNameTextBox.Text = layoutTable.name;
        }

        /// <summary>
        /// The lookup should return an existing table with the given name, or null when the name is
        /// free.
        /// </summary>
        public delegate CLayoutTable getTableByNameDelegate(string a_strName);

        public getTableByNameDelegate getTableByNameCallback { get; set; }

        public CLayoutTable layoutTable { get; set; }

        private void m_ctrlNameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if(string.IsNullOrEmpty(m_ctrlNameTextBox.Text))
            {
                m_ctrlOKButton.IsEnabled = false;
                return;
            }

            // The callback is not null-checked and runs on every keystroke. Setting Text on load
            // also raises TextChanged, so if the lookup finds the table under its own current
            // name, OK starts disabled until the name changes.
            if (getTableByNameCallback(m_ctrlNameTextBox.Text) != null)
                m_ctrlOKButton.IsEnabled = false;
            else
                m_ctrlOKButton.IsEnabled = true;
        }

        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            layoutTable.name = m_ctrlNameTextBox.Text;
        }
    }
}
