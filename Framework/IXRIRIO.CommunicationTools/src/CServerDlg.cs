using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.CommunicationTools
{
    /// <summary>
    /// Chooses the communication server: the embedded one on this computer, or a remote one at an
    /// address and port. The choice stays in the object; the window exists while it is shown, so
    /// the choice can be taken without WPF.
    /// </summary>
    public class CServerDlg
    {
        /// <summary>
        /// Stored by its number, so the order must stay.
        /// </summary>
        public enum TConnectionMethod
        {
            EMBEDDED,
            REMOTE
        }

        private readonly CWPFLanguageResourceManager m_rm;

        public CServerDlg(CWPFLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
        }

        public string serverAddress { get; set; }

        public int serverPort { get; set; }

        public TConnectionMethod connectionMethod { get; set; }

        public Window Owner { get; set; }

        /// <summary>
        /// True on OK, which takes over the choice; a port that is no number gives 0.
        /// </summary>
        public bool? ShowDialog()
        {
            RadioButton embedded = new RadioButton() { Name = "m_ctrlEmbeddedRadioButton", Content = m_rm.getString("strEmbeddedServer"), Margin = new Thickness(0, 0, 0, 4), IsChecked = connectionMethod != TConnectionMethod.REMOTE };
            RadioButton remote = new RadioButton() { Name = "m_ctrlRemoteRadioButton", Content = m_rm.getString("strRemoteServer"), Margin = new Thickness(0, 0, 0, 4), IsChecked = connectionMethod == TConnectionMethod.REMOTE };
            TextBox address = new TextBox() { Name = "m_ctrlAddressTextBox", MinWidth = 160, Text = serverAddress };
            TextBox port = new TextBox() { Name = "m_ctrlPortTextBox", MinWidth = 60, Margin = new Thickness(8, 0, 0, 0), Text = serverPort.ToString(CultureInfo.InvariantCulture) };
            StackPanel server = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(20, 0, 0, 8), Children = { address, port } };
            server.SetBinding(UIElement.IsEnabledProperty, new Binding("IsChecked") { Source = remote });
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(new COKButton() { Margin = new Thickness(0, 0, 8, 0) });
            buttons.Children.Add(new CCancelButton());
            Window window = new Window()
            {
                Title = m_rm.getString("CServerForm"),
                Owner = Owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new StackPanel() { Margin = new Thickness(8), Children = { embedded, remote, server, buttons } }
            };
            bool? result = window.ShowDialog();
            if (result == true)
            {
                serverAddress = address.Text;
                serverPort = int.TryParse(port.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int nPort) ? nPort : 0;
                connectionMethod = remote.IsChecked == true ? TConnectionMethod.REMOTE : TConnectionMethod.EMBEDDED;
            }
            return result;
        }
    }
}
