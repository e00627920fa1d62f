using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// used like a tag to label an element
    /// </summary>
    public partial class CChip : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// defines the text of the chip
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(CChip));

        /// <summary>
        /// defines the text of the chip
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// defines the ShowDot of the chip
        /// </summary>
        public static readonly DependencyProperty ShowDotProperty =
        DependencyProperty.Register("ShowDot", typeof(bool), typeof(CChip), new PropertyMetadata(false));

        /// <summary>
        /// defines the ShowDot of the chip
        /// </summary>
        public bool ShowDot
        {
            // Defaults to false, so the dot stays hidden unless this is set.
            get { return (bool)GetValue(ShowDotProperty); }
            set { SetValue(ShowDotProperty, value); }
        }

        /// <summary>
        /// defines the DotBackground of the chip
        /// </summary>
        public static readonly DependencyProperty DotBackgroundProperty =
        DependencyProperty.Register("DotBackground", typeof(string), typeof(CChip));

        /// <summary>
        /// defines the DotBackground of the chip
        /// </summary>
        public string DotBackground
        {
            // A string bound to the ellipse Fill and turned into a brush by WPF type conversion,
            // for example "Red" or "#FF0000".
            get { return (string)GetValue(DotBackgroundProperty); }
            set { SetValue(DotBackgroundProperty, value); }
        }

        /// <summary>
        /// defines the ToolTipText of the chip
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty =
        DependencyProperty.Register("ToolTipText", typeof(string), typeof(CChip));

        /// <summary>
        /// defines the ToolTipText of the chip
        /// </summary>
        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        /// <summary>
        /// defines the IsDeletable of the chip
        /// </summary>
        public static readonly DependencyProperty IsDeletableProperty =
        DependencyProperty.Register("IsDeletable", typeof(bool), typeof(CChip), new PropertyMetadata(true));

        /// <summary>
        /// defines the IsDeletable of the chip
        /// </summary>
        public bool IsDeletable
        {
            // Defaults to true, so the X button shows unless this is turned off.
            get { return (bool)GetValue(IsDeletableProperty); }
            set { SetValue(IsDeletableProperty, value); }
        }

        /// <summary>
        /// defines the DeleteCommand of the chip
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
        DependencyProperty.Register("DeleteCommand", typeof(System.Windows.Input.ICommand), typeof(CChip));

        /// <summary>
        /// defines the DeleteCommand of the chip
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand
        {
            // Bound to the X button with the chip's DataContext as the command parameter. A click
            // fires both this command and ButtonClick.
            get { return (System.Windows.Input.ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        /// <summary>
        /// Action triggered when the X button is clicked
        /// </summary>
        public event RoutedEventHandler ButtonClick;

        /// <summary>
        /// Action triggered when the X button is clicked
        /// </summary>
        private void DeleteChip_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the DataContext, not the chip, so handlers receive the item the chip
            // labels.
            ButtonClick?.Invoke(this.DataContext, e);
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public CChip()
        {
            InitializeComponent();
        }
    }
}
