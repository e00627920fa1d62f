/*
 * Dialog holding one factor, sf1 (default 1.0), and a nullable isStandardView flag (default true)
 * as dependency properties. The constructor translates the window and copies the main window's
 * icon, so Application.Current.MainWindow must be set. It also makes the window its own
 * DataContext, so XAML bindings read and write these two properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// Interaction logic for CSFactorWindow.xaml
    /// </summary>
    public partial class CSFactorWindow : Window
    {
        public static DependencyProperty sf1Property = DependencyProperty.Register("sf1", typeof(double), typeof(CSFactorWindow), new FrameworkPropertyMetadata(1.0));
         public double sf1
        {
            get { return (double)GetValue(sf1Property); }
            set { SetValue(sf1Property, value); }
        }
        public static DependencyProperty isStandardViewProperty = DependencyProperty.Register("isStandardView", typeof(bool?), typeof(CSFactorWindow), new FrameworkPropertyMetadata(true));
        public bool? isStandardView
        {
            get { return (bool?)GetValue(isStandardViewProperty); }
            set { SetValue(isStandardViewProperty, value); }
        }

        public CSFactorWindow()
        {
            InitializeComponent();

            this.Icon = Application.Current.MainWindow.Icon;
            CStaticLanguage.rm.translateControl(this);
            this.DataContext = this;

        }
    }
}
