/*
 * Edits a three-bit mask of analog inputs. The caller sets m_byteAnalogInputs before showing the
 * dialog. Window_Loaded translates the title and labels and ticks one box for each set bit. The OK
 * handler writes the boxes back into the same field, which the caller reads after a true result.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaction logic for CAIDlg.xaml
    /// </summary>
    public partial class CAIDlg : Window
    {
        /// <summary>
        /// Bit i (0 to 2) belongs to checkBox(i+1); for example, 5 (binary 101) ticks the first and
        /// third boxes.
        /// </summary>
        public ushort m_byteAnalogInputs = 0;

        public CAIDlg()
        {
            // A main window must exist, since the dialog takes its icon and is owned by it.
            Icon = Application.Current.MainWindow.Icon;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            string strTitle = string.Empty;
            if (IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_ANALOGINPUT_TITLE", ref strTitle))
                Title = strTitle;

            CheckBox[] checkBoxes = { checkBox1, checkBox2, checkBox3 };
            string[] resourceNames = { "DLG_AE_1", "DLG_AE_2", "DLG_AE_3" };

            for (int i = 0; i < checkBoxes.Length; i++)
            {
                IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString(resourceNames[i], ref strTitle);
                checkBoxes[i].Content = strTitle;
                checkBoxes[i].IsChecked = ((1 << i) & m_byteAnalogInputs) != 0;
            }

            cCancelButton1.translate();
            cOKButton1.translate();
        }

        private void cOKButton1_Click(object sender, RoutedEventArgs e)
        {
            CheckBox[] checkBoxes = { checkBox1, checkBox2, checkBox3 };

            for (int i = 0; i < checkBoxes.Length; i++)
            {
                if (checkBoxes[i].IsChecked == true)
                    m_byteAnalogInputs |= (byte)(1 << i);
                else
                    m_byteAnalogInputs &= (byte)~(1 << i);
            }

            // Closing with all three boxes unticked counts as a cancellation.
            DialogResult = m_byteAnalogInputs > 0;
        }//cOKButton1_Click()

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    }//CAIDlg
}
