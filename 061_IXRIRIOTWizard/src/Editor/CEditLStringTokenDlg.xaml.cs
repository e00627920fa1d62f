namespace IXRIRIO.TWizard.Editor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.CommonWPFControls;

    /// <summary>
    /// One row of the token picker: a text key together with the resource manager that resolves it.
    /// </summary>
    public class CLangTableEntry
    {
        /// <summary>
        /// property token
        /// </summary>
        /// <value> The token. </value>
        public string token { get; set; }

        /// <summary>
        /// property rm
        /// </summary>
        /// <value> The rm. </value>
        public CBaseLanguageResourceManager rm { get; set; }

        /// <summary>
        /// Resolved on each read, so the shown text always matches the current state of the
        /// resource manager.
        /// </summary>
        public string displayText { get { return this.rm.getString(this.token); } }
    }

    /// <summary>
    /// Logik für CEditLStringTokenDlg.xaml
    /// </summary>
    public partial class CEditLStringTokenDlg : Window
    {
        #region c'tors

        /// <summary> Initializes a new instance of the <see cref="CEditLStringTokenDlg"/> class. </summary>
        /// <param name="a_rm"> The rm. </param>
        public CEditLStringTokenDlg(CBaseLanguageResourceManager a_rm)
        {
            this.m_entries = new List<CLangTableEntry>();
            // Keys beginning with "$$" are left out of the list and cannot be picked here.
            foreach (string t_token in a_rm.getAllDescs())
            {
                if (!t_token.StartsWith("$$", StringComparison.Ordinal))
                {
                    this.m_entries.Add(new CLangTableEntry() {rm = a_rm, token = t_token});
                }
            }
            // The entries are filled before InitializeComponent so that bindings to them find the
            // full list.
            this.InitializeComponent();
        }
        #endregion

        #region properties

        /// <summary> Gets the entries. </summary>
        /// <value> The entries. </value>
        public IList<CLangTableEntry> entries { get { return this.m_entries; } }

        /// <summary> Gets the token. </summary>
        /// <value> The token. </value>
        public string token { get { return this.m_ctrlTokenTextBox.Text; } }
        #endregion

        /// <summary> List view selection changed. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection keeps whatever is already in the text box.
            if (this.m_ctrlListView.SelectedItem == null) { return; }
            this.m_ctrlTokenTextBox.Text = ((CLangTableEntry)this.m_ctrlListView.SelectedItem).token;
        }

        #region fields

        /// <summary>
        /// private field holding the available language string entries.
        /// </summary>
        private List<CLangTableEntry> m_entries;
        #endregion
    }
}
