/*
 * Shows the project's descriptive data for editing, states whether the data set is consistent, and
 * lists the extra files stored inside the project. Double-clicking a listed file writes its bytes
 * to the temp folder and opens it with the shell. OK pushes the four text boxes into projectData
 * and marks the project modified. The file also holds two binding converters: one formats a
 * DateTime as a full date and time string, the other collapses a toolbar unless a flag is true and
 * a count is positive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Diagnostics;

using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TroFileManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CCustomerDataDlg.xaml
    /// </summary>
    public partial class CCustomerDataDlg : Window
    {
        private CTV4ApplicationControlManager m_applicationControlManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_applicationControlManager">The ApplicationControlManager</param>
        public CCustomerDataDlg(CTV4ApplicationControlManager a_applicationControlManager)
        {
            InitializeComponent();

            m_applicationControlManager = a_applicationControlManager;

            // The XAML bindings of the text boxes resolve against projectData through this
            // DataContext.
            this.DataContext = m_applicationControlManager.projectData;

            // translate GUI controls
            CGUIResourceManager.resourceManager.translateControl(this);

            if (m_applicationControlManager.projectData.consistentDataSet)
            {
            	m_ctrlConsistentTextBlock.Text = CGUIResourceManager.resourceManager.getString("strConsistentDataSet");
            }
            else
            {
            	m_ctrlConsistentTextBlock.Text = CGUIResourceManager.resourceManager.getString("strInconsistentDataSet");
            }

            // With no extra files the row collapses to zero height. MinHeight is cleared as well,
            // since a non-zero minimum would keep the row visible.
            if (a_applicationControlManager.projectData.additionalFileEntries.Count == 0)
            {
                m_ctrlAdditionalFilesRow.MinHeight = 0;
                m_ctrlAdditionalFilesRow.Height = new GridLength(0);
            }
            else
            {
                foreach (CAdditionalFileEntry l_additionalFileEntry in a_applicationControlManager.projectData.additionalFileEntries)
                {
                    ListViewItem l_listViewItem = new ListViewItem();
                    l_listViewItem.Content = l_additionalFileEntry.fileName;
                    // The file contents travel in Tag and are read back in the double-click
                    // handler.
                    l_listViewItem.Tag = l_additionalFileEntry.data;
                    l_listViewItem.MouseDoubleClick += new MouseButtonEventHandler(Lvi_MouseDoubleClick);
                    m_ctrlAdditionalFilesListBox.Items.Add(l_listViewItem);
                }
            }
        }

        void Lvi_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            byte[] l_fileData = ((byte[])((ListViewItem)sender).Tag);
            string l_filename = ((ListViewItem)sender).Content.ToString();
            // GetFileName strips any directory part from the stored name, so the file is written
            // directly into the temp folder, overwriting a file of the same name.
            string l_fullPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(l_filename));
            try
            {
                System.IO.File.WriteAllBytes(l_fullPath, l_fileData);

                // UseShellExecute opens the file with the program associated with its extension.
                Process.Start(new ProcessStartInfo(l_fullPath) { UseShellExecute = true });
            }
            catch (Exception l_exception)
            {
                // A failure either in writing or in launching is reported with the file name as
                // caption.
                MessageBox.Show(this, l_exception.Message, l_filename, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Click event handler for OK-button
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        private void COKButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes each text box's current text into projectData. setModified then runs whether
            // or not anything changed.
            m_ctrlProjectNameTimeTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            m_ctrlLocationTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            m_ctrlAuthorTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            m_ctrlDescriptionTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            m_applicationControlManager.setModified();
        }
    }

    public class CDateToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // "F" is the full date and long time pattern. It uses the current culture, not the
            // culture argument, and the cast throws for a non-DateTime value.
            return ((DateTime)value).ToString("F", System.Globalization.CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class CDeviceToolbarVisibilityConverter : System.Windows.Data.IMultiValueConverter 
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When the first value is not a bool, for instance while a binding is unresolved, the
            // toolbar stays visible.
            if (!(values[0] is bool))
            {
                return Visibility.Visible;
            }

            bool l_isRTODevice = (bool)values[0];

            // Visible only for a true flag together with a positive count; for example, (true, 0)
            // and (false, 3) both collapse.
            if (((int)values[1]) > 0 && l_isRTODevice)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
