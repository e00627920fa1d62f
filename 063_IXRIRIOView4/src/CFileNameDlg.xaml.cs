/*
 * Lets the user edit the filename format string. The constructor fills the list box with one entry
 * per placeholder: module type, date parts, and one numbered entry per filename parameter of the
 * current main table. Checking or unchecking an entry inserts or removes its short code in the
 * format text box. Each text change refreshes the preview from the filename manager and resets the
 * check marks from the text. A flag makes the check box handlers do nothing while those marks are
 * being reset. On OK the format string is stored, the enable check box state is written back and
 * the filename is rebuilt.
 */
using System;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CFileNameDlg.xaml
    /// </summary>
    public partial class CFileNameDlg : Window
    {
        private CTV4ApplicationControlManager m_applicationControlManager = null;
        /// <summary>
        /// True only while updateListViewChecks is setting isChecked, so the Checked/Unchecked
        /// handlers return early instead of editing the text again.
        /// </summary>
        private bool m_bInUpdateListViewCheckes = false;

        /// <summary>
        /// Creates a new <see cref="CFileNameDlg"/>.
        /// </summary>
        /// <param name="a_applicationControlManager">The current <see cref="CTV4ApplicationControlManager"/>.</param>
        public CFileNameDlg(CTV4ApplicationControlManager a_applicationControlManager)
        {
            InitializeComponent();
            m_applicationControlManager = a_applicationControlManager;
            DataContext = m_applicationControlManager;
            CGUIResourceManager.resourceManager.translateControl(this);
            //fill list box with options
            m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%T = " + CGUIResourceManager.resourceManager.getString("strFilenameType").Replace("$TYPE$", CProgramm.database.moduleKey.Replace("_", "__")), isChecked = false, shortName = "%T" });
            m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%D = " + CGUIResourceManager.resourceManager.getString("strFilenameDate").Replace("$DATE$", DateTime.Now.ToString("yyyy-MMM-dd", System.Globalization.CultureInfo.InvariantCulture)), isChecked = false, shortName = "%D" });
            m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%y = " + CGUIResourceManager.resourceManager.getString("strFilenameDate").Replace("$DATE$", DateTime.Now.ToString("yyyy", System.Globalization.CultureInfo.InvariantCulture)), isChecked = false, shortName = "%y" });
            m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%m = " + CGUIResourceManager.resourceManager.getString("strFilenameDate").Replace("$DATE$", DateTime.Now.ToString("MM", System.Globalization.CultureInfo.InvariantCulture)), isChecked = false, shortName = "%m" });
            m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%d = " + CGUIResourceManager.resourceManager.getString("strFilenameDate").Replace("$DATE$", DateTime.Now.ToString("dd", System.Globalization.CultureInfo.InvariantCulture)), isChecked = false, shortName = "%d" });
            // Parameter codes are numbered from 1 in list order, so the first filename parameter
            // becomes %1P and the third %3P.
            int iCounter = 1;
            foreach (IBaseParameter parameter in CProgramm.database.currentMainTable.fileNameParameters)
            {
                m_ctrlParameterListBox.Items.Add(new CFilenameParameterListBoxEntry() { name = "%" + iCounter.ToString() + "P = " + parameter.name, isChecked = false, shortName = "%" + iCounter.ToString() + "P" });
                ++iCounter;
            }
            m_ctrlFormattingTextBox.Text = m_applicationControlManager.filenameManager.getFormatString();
            updatePreview();
        }

        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            m_applicationControlManager.filenameManager.setFormatString(m_ctrlFormattingTextBox.Text);
            // Writes the enable check box's current state to its bound source here, before the
            // filename is rebuilt.
            m_ctrlFilenameEnableCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();
            m_applicationControlManager.filenameManager.updateFilename();
        }

        private void m_ctrlFormattingTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            updatePreview();
            updateListViewChecks();
        }

        private void updateListViewChecks()
        {
            m_bInUpdateListViewCheckes = true;
            foreach (CFilenameParameterListBoxEntry entry in m_ctrlParameterListBox.Items)
            {
                // This is a plain substring test, so a format such as "%11P" also marks the %1P
                // entry as checked.
                entry.isChecked = m_ctrlFormattingTextBox.Text.Contains(entry.shortName);
            }
            m_bInUpdateListViewCheckes = false;
        }


        private void updatePreview()
        {
            m_ctrlPreviewTextBox.Text = m_applicationControlManager.filenameManager.getFilename(m_ctrlFormattingTextBox.Text);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateListViewCheckes) return;
            CFilenameParameterListBoxEntry entry = ((CheckBox)sender).DataContext as CFilenameParameterListBoxEntry;
            // A caret at position 0 is treated like no caret: the code is appended at the end
            // rather than put at the start. For example, "%D" with the caret at 0 becomes "%D%T"
            // when %T is checked.
            if (m_ctrlFormattingTextBox.SelectionStart > 0)
            {
                int iSelectionStart = m_ctrlFormattingTextBox.SelectionStart;
                m_ctrlFormattingTextBox.Text = m_ctrlFormattingTextBox.Text.Insert(iSelectionStart, entry.shortName);
                // Moves the caret just past the inserted code, so checking several entries in a
                // row puts them one after another.
                m_ctrlFormattingTextBox.SelectionStart = iSelectionStart + entry.shortName.Length;
            }
            else
            {
                m_ctrlFormattingTextBox.Text += entry.shortName;
                m_ctrlFormattingTextBox.SelectionStart = m_ctrlFormattingTextBox.Text.Length;
            }
            m_ctrlFormattingTextBox.Focus();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateListViewCheckes) return;
            CFilenameParameterListBoxEntry entry = ((CheckBox)sender).DataContext as CFilenameParameterListBoxEntry;
            // Ordinal search, so the match is exact and does not depend on culture.
            int iPos = m_ctrlFormattingTextBox.Text.IndexOf(entry.shortName, StringComparison.Ordinal);
            if (iPos >= 0)
            {
                // Removes every occurrence, not just the first, and the caret goes to where the
                // first one was. For example, "%T_%D_%T" becomes "_%D_" with the caret at 0.
                m_ctrlFormattingTextBox.Text = m_ctrlFormattingTextBox.Text.Replace(entry.shortName, "");
                m_ctrlFormattingTextBox.SelectionStart = iPos;
                m_ctrlFormattingTextBox.Focus();
            }
        }
    }
}
