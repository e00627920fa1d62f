/*
 * Edits an IP address shown beside a name. The caller fills m_strInput and m_strText before
 * showing the dialog, and Window_Loaded copies them into the IP control and the text box. Each
 * IPChanged event copies the new address back into m_strInput, which the caller reads afterwards.
 * The OK button's Clicking event runs IsValid over the logical tree and cancels the close while
 * any element has a validation error.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.Trovis55xxGUIs
{
    /// <summary>
    /// Interaction logic for CChangeIPAddressDlg.xaml
    /// </summary>
    public partial class CChangeIPAddressDlg : Window
    {
        public string m_strText;

        public string _strInput = "";//underlying property value
        public string m_strInput
        {
            get { return _strInput; }
            set { _strInput = value; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public CChangeIPAddressDlg()
        {
            // The dialog is its own DataContext, so bindings in the markup resolve against its
            // properties.
            DataContext = this;
            Icon = Application.Current.MainWindow.Icon;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void cOKButton1_Clicking(object sender, CancelEventArgs e)
        {
            if (!IsValid(this))
            {
                e.Cancel = true;
                // A null DialogResult, together with the cancelled event, keeps the window open so
                // the input can be corrected.
                DialogResult = null;
            }
            else
                DialogResult = true;
        }

        private void cCancelButton1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Walks the logical tree depth first and returns false at the first element with a
        /// validation error, first giving it keyboard focus when it can take input.
        /// </summary>
        private bool IsValid(DependencyObject node)
        {
            // Check if dependency object was passed.
            if (node != null && Validation.GetHasError(node))
            {
                if (node is IInputElement)
                    Keyboard.Focus((IInputElement)node);
                return false;
            }

            // Validate all the bindings on the children.
            foreach (object child in LogicalTreeHelper.GetChildren(node))
            {
                if (child is DependencyObject)
                    if (!IsValid((DependencyObject)child))
                        return false;
            }//foreach()

            return true;
        }//IsValid()

       
        /// <summary>
        /// Window Loaded 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {            
            // Sets the dependency property directly so the control starts out showing the caller's
            // address.
            iPControl1.SetValue(IXRIRIO.Trovis55xxCtls.IPControl.IPAddressProperty, m_strInput);
            textBox_name.Text = m_strText;
        }

        private void iPControl1_IPChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            m_strInput = e.NewValue;
        }
    }//CChangeIPAddressDlg
}
