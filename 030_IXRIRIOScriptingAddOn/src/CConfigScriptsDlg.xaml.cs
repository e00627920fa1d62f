/*
 * Lets the user edit a shared list of script file descriptors in place: add blank entries, remove
 * the selected one, pick a .py file through an open-file dialog, and open a script in its
 * associated program. Bindings resolve against the dialog itself. Each row's buttons and text box
 * carry their descriptor in Tag, so handlers act on that row. Edits go straight into the caller's
 * collection, so nothing needs to be returned after ShowDialog.
 */
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.ScriptingAddOn
{
    /// <summary>
    /// Dialog to configure the script files of the ScriptingAddOn.
    /// </summary>
    public partial class CConfigScriptsDlg : Window
    {
        /// <summary>
        /// Creates the Window.
        /// </summary>
        /// <param name="a_menuScriptNames">The list of configured script files.</param>
        public CConfigScriptsDlg(IList<CScriptFileDesc> a_menuScriptNames)
        {
            // The list is kept by reference, not copied, so every add, remove or rename here
            // changes the caller's collection.
            this.menuScriptNames = a_menuScriptNames;
            this.DataContext = this;
            this.InitializeComponent();
        }

        public IList<CScriptFileDesc> menuScriptNames { get; private set; }

        private void m_ctrlAddFile_Click(object sender, RoutedEventArgs e)
        {
            this.menuScriptNames.Add(new CScriptFileDesc());
        }

        private void m_ctrlRemoveFile_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and RemoveAt(-1) would throw; the list
            // box index is used as the list index.
            if(this.m_ctrlListBox.SelectedIndex >=0)
                this.menuScriptNames.RemoveAt(this.m_ctrlListBox.SelectedIndex);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var desc = (CScriptFileDesc)((Button)sender).Tag;
            // Setting filename raises change notifications for the path and name, so the row
            // refreshes without further code.
            desc.filename = this.browseDlg(desc.filename);
        }

        string browseDlg(string a_strPath)
        {
            var openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "Python-Script(*.py)|*.py";
            openFileDialog.CheckFileExists = true;
            // Preselects the current path; CheckFileExists rejects names of files that do not
            // exist.
            openFileDialog.FileName = a_strPath;

            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }

            // On cancel the old path is returned, so the descriptor keeps its value.
            return a_strPath;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var desc = ((TextBox)sender).Tag as CScriptFileDesc;
            // Focusing a row's text box selects that row, so Remove acts on the row being edited.
            this.m_ctrlListBox.SelectedItem = desc;
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var desc = ((Button)sender).Tag as CScriptFileDesc;
                if(string.IsNullOrEmpty(desc.filename))
                {
                    return;
                }

                if(!System.IO.File.Exists(desc.filename))
                {
                    // An empty file is created so the shell has something to open; Close releases
                    // the handle at once.
                    System.IO.File.CreateText(desc.filename).Close();
                }
                // UseShellExecute opens the file with the program the system associates with its
                // extension.
                Process.Start(new ProcessStartInfo(desc.filename) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Any failure, such as an invalid path or no associated program, is shown in a
                // dialog instead of propagating.
                CHandledExceptionDlg.show(ex);
            }
        }
    }
}
