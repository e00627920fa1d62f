/*
 * Shows a modal dialog that collects a name and a target folder and closes with true for Create or
 * false for Abort. Both constructors do the same setup; they differ only in whether translation
 * and title text come from a language resource manager or from the main view model. Whenever the
 * name or the path changes, the Create button is re-evaluated. A name edit that adds a character
 * invalid in file names is undone by restoring the last accepted text held in m_strFileName.
 * Callers read Name and SelectedPath after ShowDialog returns.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeView_MVVM_DragDrop.Models;
using System.Text.Json;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// Interaction logic for CCreateNew.xaml
    /// </summary>
    public partial class CCreateNew : Window {
        /// <summary>
        /// Filled in the constructor from GetInvalidFileNameChars and checked against the whole
        /// name on every edit.
        /// </summary>
        protected char[] m_invalidChar;
        /// <summary>
        /// Create is allowed only when both fields are non-blank and the path names an existing
        /// directory, so a folder that has been deleted leaves Create disabled.
        /// </summary>
        protected bool CheckConditions4EnableCreate() {
            return !string.IsNullOrWhiteSpace(tbDlgCreateNew_Name.Text) && !string.IsNullOrWhiteSpace(tbDlgCreateNew_Path.Text) && System.IO.Directory.Exists(tbDlgCreateNew_Path.Text);
        }

        /// <summary>
        /// Last name text that passed the invalid-character check; a rejected edit is rolled back
        /// to this text.
        /// </summary>
        protected string m_strFileName = "";
        public CCreateNew(string a_strTitle, CWPFLanguageResourceManager a_rm, string a_strInitPath = null, string strInitFileName = "", bool a_bChgPath = true) {
            m_invalidChar = System.IO.Path.GetInvalidFileNameChars();
            InitializeComponent();
            a_rm.translateControl(this);
            this.Title = a_rm.getString(a_strTitle);
            // m_strFileName is assigned in the same statement, so the initial name becomes the
            // first rollback target.
            tbDlgCreateNew_Name.Text = m_strFileName = strInitFileName;
            tbDlgCreateNew_Path.Text = a_strInitPath;
            btnDlgCreateNew_SelectPath.IsEnabled = a_bChgPath;
            // Runs after both text boxes are filled, so a valid initial name and an existing
            // initial path enable Create at once.
            btnDlgCreateNew_Create.IsEnabled = CheckConditions4EnableCreate();
        }
        public CCreateNew(string a_strTitle, IMainViewModel a_ifMainViewModel, string a_strInitPath = null, string strInitFileName = "", bool a_bChgPath = true) {
            m_invalidChar = System.IO.Path.GetInvalidFileNameChars();
            InitializeComponent();
            a_ifMainViewModel.TranslateControl(this);
            this.Title = a_ifMainViewModel.GetString(a_strTitle);
            tbDlgCreateNew_Name.Text = m_strFileName = strInitFileName;
            tbDlgCreateNew_Path.Text = a_strInitPath;
            btnDlgCreateNew_SelectPath.IsEnabled = a_bChgPath;
            btnDlgCreateNew_Create.IsEnabled = CheckConditions4EnableCreate();
        }
        public string Name {
            get { return tbDlgCreateNew_Name.Text; }
        }
        public string SelectedPath {
            get { return tbDlgCreateNew_Path.Text; }
        }
        /// <summary>
        /// Opens the folder browser at the current path. On OK the path is replaced and Create is
        /// re-checked; on cancel nothing changes.
        /// </summary>
        private void btnSelectPathClick(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.RootFolder = System.Environment.SpecialFolder.DesktopDirectory;
            dlg.SelectedPath = tbDlgCreateNew_Path.Text;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                tbDlgCreateNew_Path.Text = dlg.SelectedPath;
                btnDlgCreateNew_Create.IsEnabled = CheckConditions4EnableCreate();
            }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        /// <summary>
        /// For example, typing ':' at index 4 moves the caret to 5. The text is then restored and
        /// the caret is set back to 4, where the character was typed. Restoring Text raises
        /// TextChanged again.
        /// </summary>
        private void tbName_TextChanged(object sender, TextChangedEventArgs e) {
            int caretPosition = tbDlgCreateNew_Name.CaretIndex;
            if(tbDlgCreateNew_Name.Text.IndexOfAny(m_invalidChar) < 0) {
                m_strFileName = tbDlgCreateNew_Name.Text;
                btnDlgCreateNew_Create.IsEnabled = CheckConditions4EnableCreate();
            }
            else {
                tbDlgCreateNew_Name.Text = m_strFileName;
                tbDlgCreateNew_Name.CaretIndex = caretPosition - 1;
            }
        }

    }

}
