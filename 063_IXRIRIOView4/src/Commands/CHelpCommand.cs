using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Opens one of the program's own manuals. The language file names the manual for each index
    /// ("strMainHelpFile1" to "strMainHelpFile3"), so every language can have its own; the file
    /// lies in the installation directory. Disabled when that file is missing.
    /// </summary>
    public class CHelpCommand : ICommand
    {
        private int m_nIndex;

        public CHelpCommand(int a_nIndex)
        {
            m_nIndex = a_nIndex;
        }

        private string helpFileName
        {
            get
            {
                return Path.Combine(CWindowsSettingsManagerProvider.trovisViewInstallPath, CGUIResourceManager.resourceManager.getString("strMainHelpFile" + (m_nIndex + 1).ToString()));
            }
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return CProgramm.logicProvider.isHelpFileAvailable(helpFileName);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            try
            {
                Process.Start(new ProcessStartInfo(helpFileName) { UseShellExecute = true });
            }
            catch (Exception x)
            {
                CMessageBox.Show(x.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
