/*
 * Edits a single string through the stringValue dependency property and closes with true when OK
 * is clicked. Callers set stringValue before showing the dialog and read it back afterwards.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class CEditStringDialog : Window
    {
        public CEditStringDialog()
        {
            this.InitializeComponent();
            // The window is its own DataContext, so XAML bindings can reach stringValue directly.
            this.DataContext = this;
        }

        public string stringValue
        {
            get { return (string)this.GetValue(stringValueProperty); }
            set { this.SetValue(stringValueProperty, value); }
        }

        /// <summary>
        /// The default metadata is an empty string, so an unset value reads as "" and not null.
        /// </summary>
        private static readonly DependencyProperty stringValueProperty =
            DependencyProperty.Register("stringValue", typeof(string),
            typeof(CEditStringDialog), new PropertyMetadata(string.Empty));

        private void m_ctrlOkButton_Click(object a_sender, RoutedEventArgs a_routedEventArg)
        {
            this.DialogResult = true;
        }
    }
}
