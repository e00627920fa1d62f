using System.Windows;
using System.Windows.Input;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisCommonTools3
{
    public partial class CView
    {
        /// <summary>
        /// A click on a parameter tile with a command: a directory tree node is opened, any other
        /// command is run by name by the program.
        /// </summary>
        private static void viewParameter_MouseDown(object a_sender, MouseButtonEventArgs a_eventArgs)
        {
            object command = ((FrameworkElement)a_sender).Tag;
            if (command is ITV4DirectoryTreeNode directoryTreeNode)
            {
                m_applicationRemoteControl.openDirectory(directoryTreeNode);
            }
            else
            {
                m_applicationRemoteControl.executeCommand((string)command);
            }
            a_eventArgs.Handled = true;
        }
    }
}
