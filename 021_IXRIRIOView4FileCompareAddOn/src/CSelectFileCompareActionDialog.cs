using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.FileCompareAddOn
{
    /// <summary>
    /// Dialog of the file comparison: loads parameter files into the comparer (optionally hiding
    /// the nodes whose values equal them) or ends the comparison.
    /// </summary>
    internal class CSelectFileCompareActionDialog : Window
    {
        /// <summary>
        /// Must be set through comparer before the dialog is shown. The setter and the buttons use
        /// it without a null check.
        /// </summary>
        private CTroFileComparer m_comparer;

        private CheckBox m_ctrlHideEqualNodesCheckBox = new CheckBox();
        private Button m_ctrlLoadFilesButton = new Button();
        private Button m_ctrlEndCompareButton = new Button();
        private Button m_ctrlCloseButton = new Button();

        internal CSelectFileCompareActionDialog()
        {
            Title = "Dateivergleich";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current?.MainWindow;
            ShowInTaskbar = false;

            m_ctrlHideEqualNodesCheckBox.Content = "Gleiche Parameter ausblenden";
            m_ctrlHideEqualNodesCheckBox.Margin = new Thickness(0, 0, 0, 10);
            m_ctrlLoadFilesButton.Content = "Dateien laden...";
            m_ctrlLoadFilesButton.Click += m_ctrlLoadFilesButton_Click;
            m_ctrlEndCompareButton.Content = "Vergleich beenden";
            m_ctrlEndCompareButton.Click += m_ctrlEndCompareButton_Click;
            m_ctrlCloseButton.Content = "Schließen";
            // With IsCancel, Esc or this button closes the dialog with DialogResult false.
            m_ctrlCloseButton.IsCancel = true;

            StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock()
            {
                Text = "Die aktuellen Werte mit Parameterdateien vergleichen.",
                Margin = new Thickness(0, 0, 0, 10),
            });
            panel.Children.Add(m_ctrlHideEqualNodesCheckBox);
            foreach (Button button in new[] { m_ctrlLoadFilesButton, m_ctrlEndCompareButton, m_ctrlCloseButton })
            {
                button.MinWidth = 160;
                button.Margin = new Thickness(0, 0, 0, 5);
                button.Padding = new Thickness(8, 2, 8, 2);
                panel.Children.Add(button);
            }
            Content = panel;
        }

        internal CTroFileComparer comparer
        {
            get { return m_comparer; }
            set
            {
                m_comparer = value;
                // The checkbox starts from the comparer's setting. End comparison is enabled only
                // while dict is not null.
                m_ctrlHideEqualNodesCheckBox.IsChecked = m_comparer.hideEqualNodes;
                m_ctrlEndCompareButton.IsEnabled = m_comparer.dict != null;
            }
        }

        private void m_ctrlLoadFilesButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Multiselect = true,
                Filter = "Parameterdateien|*.tro;*.tro_*|Alle Dateien|*.*",
            };
            // A cancelled file picker leaves the comparer and the dialog unchanged.
            if (openFileDialog.ShowDialog(this) != true)
            {
                return;
            }
            try
            {
                // Ending the earlier comparison first shows its hidden nodes again.
                m_comparer.clear();
                // Set before loadFiles, so the new files load with the checkbox's choice.
                m_comparer.hideEqualNodes = m_ctrlHideEqualNodesCheckBox.IsChecked == true;
                m_comparer.loadFiles(openFileDialog.FileNames);
            }
            catch (Exception ex)
            {
                // The dialog stays open after an error. By then the comparer may already have been
                // cleared.
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Setting DialogResult closes the dialog.
            DialogResult = true;
        }

        private void m_ctrlEndCompareButton_Click(object sender, RoutedEventArgs e)
        {
            m_comparer.clear();
            DialogResult = true;
        }
    }
}
