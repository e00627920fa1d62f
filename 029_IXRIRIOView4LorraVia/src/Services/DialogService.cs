using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace IXRIRIO.View4.LorraVia.Services
{
    /// <summary>
    /// This class implements IDialogService.
    /// </summary>
    public class DialogService : IDialogService
    {
        #region Fields

        private const string TROVIS_VIEW_FILE_EXTENSION_FILTER = "TROVIS-VIEW (.tro)|*.tro";

        #endregion Fields

        #region Methods

        /// <summary>
        /// Shows a save dialog and returns the file name selected.
        /// </summary>
        /// <returns>The file name selected or empty if the dialog was cancelled.</returns>
        public string GetFilePathViaSaveFileDialog(string a_lastFullFileNamePath)
        {

            // For "C:\\files\\dev.tro" the dialog proposes "dev.tro" in "C:\\files", and the
            // filter's ".tro" is replaced by that path's extension.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                AddExtension = true,
                FileName = Path.HasExtension(a_lastFullFileNamePath) ? Path.GetFileName(a_lastFullFileNamePath) : string.Empty,
                Filter = Path.HasExtension(a_lastFullFileNamePath) ? TROVIS_VIEW_FILE_EXTENSION_FILTER.Replace(".tro", Path.GetExtension(a_lastFullFileNamePath)) : TROVIS_VIEW_FILE_EXTENSION_FILTER,
                InitialDirectory = Path.GetDirectoryName(a_lastFullFileNamePath),
                RestoreDirectory = true
            };
            // Cancelling returns an empty string rather than null; a null Owner shows the dialog
            // without an owner window.
            return (saveFileDialog.ShowDialog(this.Owner) == true ? saveFileDialog.FileName : String.Empty);
        }

        /// <summary>
        /// Gets the owner window of the dialogs.
        /// </summary>
        public Window Owner { get; internal set; }

        #endregion Methods
    }
}
