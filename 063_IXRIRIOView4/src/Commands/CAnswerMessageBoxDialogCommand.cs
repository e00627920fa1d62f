using System;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    /// <summary>
    /// Forgets the answers the user gave with "do not show again", after asking, so those
    /// messages are asked again.
    /// </summary>
    public class CAnswerMessageBoxDialogCommand : ICommand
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
            if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strResetMessageBoxAnswers"), CGUIResourceManager.resourceManager.getString("strResetMessageBoxAnswersDesc"), CProgramm.database.applicationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == MessageBoxResultEx.Yes)
            {
                CMessageBox.resetSavedAnswers();
            }
        }

        #endregion
    }
}
