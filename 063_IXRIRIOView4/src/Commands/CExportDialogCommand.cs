using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Input;
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Exports the visible parameters of the whole tree (or of the directory the navigation tree
    /// names) as a tab separated text file: directory path, name, value, unit, comment, and the
    /// add-on columns marked for export.
    /// </summary>
    public class CExportDialogCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            exportDialog(CProgramm.database.currentTreeTable.rootNode);
        }

        internal static void exportDialog(IBaseTreeNode a_directory)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The filter is "description|pattern"; only .txt files are offered.
            saveFileDialog.Filter = CGUIResourceManager.resourceManager.getString("strExportFilesFilter") + @"|*.txt";
            if (!string.IsNullOrEmpty(CProgramm.applicationControlManager.fileName))
            {
                // The open file's name is suggested without its extension; the dialog adds the
                // extension from the filter.
                saveFileDialog.FileName = Path.GetFileNameWithoutExtension(CProgramm.applicationControlManager.fileName);
            }
            if (!(saveFileDialog.ShowDialog() ?? false))
            {
                return;
            }
            try
            {
                export(saveFileDialog.FileName, a_directory);
            }
            catch (Exception x)
            {
                // Errors while writing, such as a locked or read-only file, become a warning box
                // and are not passed on.
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion

        /// <summary>
        /// Also used for the /export switch of the command line.
        /// </summary>
        internal static void export(string a_strFileName)
        {
            // Always exports the whole tree from the root, whatever directory is open.
            export(a_strFileName, CProgramm.database.currentTreeTable.rootNode);
        }

        private static void export(string a_strFileName, IBaseTreeNode a_root)
        {
            // Columns are collected once, so the header and every row have the same columns in the
            // same order.
            List<IAddOnListViewColumn> exportColumns = new List<IAddOnListViewColumn>();
            foreach (ITV4AddOn addOn in CProgramm.applicationControlManager.addOns)
            {
                // An add-on with no columns gives null here, not an empty list.
                if (addOn.addOnListViewColumns != null)
                {
                    foreach (IAddOnListViewColumn column in addOn.addOnListViewColumns)
                    {
                        if (column.includeInExport)
                        {
                            exportColumns.Add(column);
                        }
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(CGUIResourceManager.resourceManager.getString("strColumnDirectory")).Append('\t')
                .Append(CGUIResourceManager.resourceManager.getString("strColumnName")).Append('\t')
                .Append(CGUIResourceManager.resourceManager.getString("strColumnValue")).Append('\t')
                .Append(CGUIResourceManager.resourceManager.getString("strColumnUnit")).Append('\t')
                .Append(CGUIResourceManager.resourceManager.getString("strColumnComment"));
            foreach (IAddOnListViewColumn column in exportColumns)
            {
                sb.Append('\t').Append(column.columnExportName);
            }
            sb.AppendLine();

            // The path starts with the root directory's name; each level below adds " / " and its
            // name, e.g. "Root / Heating / Pumps".
            exportNode(a_root, ((ITreeItem)a_root.treeItemDirectory).name, exportColumns, sb);

            // Encoding.UTF8 writes a byte order mark at the start of the file.
            File.WriteAllText(a_strFileName, sb.ToString(), Encoding.UTF8);
        }

        private static void exportNode(IBaseTreeNode a_node, string a_strPath, List<IAddOnListViewColumn> a_exportColumns, StringBuilder a_sb)
        {
            foreach (IBaseTreeNode child in a_node.childNodes)
            {
                // A hidden directory is skipped together with everything below it.
                if (!child.isItemVisible)
                {
                    continue;
                }
                // Directories add no row of their own; only parameters become rows.
                if (child is IBaseDirectoryTreeNode)
                {
                    exportNode(child, a_strPath + " / " + ((ITreeItem)child.treeItemDirectory).name, a_exportColumns, a_sb);
                }
                else if (child.treeItemParameter != null)
                {
                    IBaseParameter parameter = child.treeItemParameter;
                    a_sb.Append(a_strPath).Append('\t')
                        .Append(parameter.name).Append('\t')
                        .Append(parameter.getProcessed()).Append('\t')
                        .Append(parameter.unit).Append('\t')
                        .Append(parameter.comment);
                    // Same order as the header columns.
                    foreach (IAddOnListViewColumn column in a_exportColumns)
                    {
                        a_sb.Append('\t').Append(column.getColumnExportValue((ITV4TreeNode)child));
                    }
                    a_sb.AppendLine();
                }
            }
        }
    }
}
