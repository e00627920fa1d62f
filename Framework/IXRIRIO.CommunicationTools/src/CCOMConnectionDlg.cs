using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.CommunicationTools
{
    /// <summary>
    /// Chooses the serial connection of the device and its baud rate; OK sets the connection.
    /// </summary>
    public class CCOMConnectionDlg : Window
    {
        private readonly ComboBox m_ctrlConnectionComboBox = new ComboBox() { Name = "m_ctrlConnectionComboBox", MinWidth = 200, Margin = new Thickness(0, 0, 0, 8) };
        private readonly ComboBox m_ctrlBaudRateComboBox = new ComboBox() { Name = "m_ctrlBaudRateComboBox", MinWidth = 200, Margin = new Thickness(0, 0, 0, 8) };

        /// <param name="a_nShowCount">How many of the connections are offered.</param>
        /// <param name="a_bDetectAvailable">Only the connections the server offers are listed.</param>
        /// <param name="a_strConnection">The connection chosen at first; null: the connection's current one.</param>
        public CCOMConnectionDlg(IRemoteClientConnection a_connection, CWPFLanguageResourceManager a_rm, string[] a_strConnections, string[] a_strConnectionsDisplayName,
            int a_nShowCount, bool a_bDetectAvailable, string[] a_strBaudRates, int a_nBaudRateIndex, string a_strConnection)
        {
            Title = a_rm.getString("CCOMConnectionForm");
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Without detection, every given connection counts as available.
            string[] available = a_bDetectAvailable ? a_connection.getPossibleConnections().Select(c => c.connectionString).ToArray() : a_strConnections;
            // At most a_nShowCount entries are looked at. The display names are indexed in
            // parallel, so that array needs at least as many entries.
            for (int i = 0; i < Math.Min(a_nShowCount, a_strConnections.Length); i++)
            {
                if (available.Contains(a_strConnections[i]))
                {
                    m_ctrlConnectionComboBox.Items.Add(new ComboBoxItem() { Content = a_strConnectionsDisplayName[i], Tag = a_strConnections[i] });
                }
            }
            string strSelected = a_strConnection ?? a_connection.connection;
            // If the chosen connection is not listed, nothing is selected, and OK then leaves the
            // connection as it is.
            m_ctrlConnectionComboBox.SelectedItem = m_ctrlConnectionComboBox.Items.Cast<ComboBoxItem>().FirstOrDefault(item => (string)item.Tag == strSelected);
            foreach (string strBaudRate in a_strBaudRates)
            {
                m_ctrlBaudRateComboBox.Items.Add(strBaudRate);
            }
            m_ctrlBaudRateComboBox.SelectedIndex = a_nBaudRateIndex;
            COKButton ok = new COKButton() { Margin = new Thickness(0, 0, 8, 0) };
            // OK sets only the connection. The caller reads the chosen baud rate through baudRate.
            ok.Clicking += (s, e) =>
            {
                if (m_ctrlConnectionComboBox.SelectedItem is ComboBoxItem item)
                {
                    a_connection.connection = (string)item.Tag;
                }
            };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, new CCancelButton() } };
            Content = new StackPanel() { Margin = new Thickness(8), Children = { m_ctrlConnectionComboBox, m_ctrlBaudRateComboBox, buttons } };
        }

        public string baudRate
        {
            // Null when no baud rate is selected.
            get { return m_ctrlBaudRateComboBox.SelectedItem as string; }
        }
    }
}
