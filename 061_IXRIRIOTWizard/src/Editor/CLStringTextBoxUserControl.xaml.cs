namespace IXRIRIO.TWizard.Editor
{
    using System.Windows;
    using System.Windows.Controls;

    using IXRIRIO.BaseLayoutEngine.DataModel;

    /// <summary>
    /// Interaction logic for CLStringTextBoxUserControl.xaml
    /// </summary>
    public partial class CLStringTextBoxUserControl : UserControl
    {
        #region dependency properties

        /// <summary>
        /// The localized string this control edits; the menu commands change it in place.
        /// </summary>
        public static readonly DependencyProperty lstringProperty = DependencyProperty.Register("lstring", typeof(CLString), typeof(CLStringTextBoxUserControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="CLStringTextBoxUserControl"/> class.
        /// </summary>
        public CLStringTextBoxUserControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region public

        public CLString lstring
        {
            get { return (CLString)this.GetValue(CLStringTextBoxUserControl.lstringProperty); }
            set { this.SetValue(CLStringTextBoxUserControl.lstringProperty, value); }
        }
        #endregion

        #region private

        /// <summary> Makes invariant menu item click. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void m_ctrlMakeInvariantMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Makes the string invariant; it is no longer tied to a language key.
            this.lstring.makeInvariant();
        }

        /// <summary> Makes variant menu item click. </summary>
        /// <param name="sender"> Source of the event. </param>
        /// <param name="e">      Event information to send to registered event handlers. </param>
        private void m_ctrlMakeVariantMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The picker lists the keys of the string's own resource manager.
            CEditLStringTokenDlg t_dlg = new CEditLStringTokenDlg(this.lstring.rm);

            // The string is changed only when the dialog returns true; cancelling keeps it as it
            // was.
            if (t_dlg.ShowDialog() == true)
            {
                this.lstring.makeVariant(t_dlg.token);
            }
        }
        #endregion
    }
}
