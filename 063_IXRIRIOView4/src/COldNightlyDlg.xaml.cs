/*
 * Countdown dialog built like the beta dialog, with an extra update button. That button is enabled
 * only if a setup file exists on a fixed network share when the dialog is constructed. Choosing
 * update launches updateNightly.bat from the program folder, then ends the running process at
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für COldNightlyDlg.xaml
    /// </summary>
    public partial class COldNightlyDlg : Window
    {
        public static readonly DependencyProperty waitTimeProperty = DependencyProperty.Register("waitTime", typeof(int), typeof(COldNightlyDlg), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.None));
        public COldNightlyDlg()
        {
            InitializeComponent();

            m_ctrlUpdateButton.IsEnabled = File.Exists(@"\\nightly-share.example\DatenE\Allgemein\Projekte\TROVIS-VIEW\TROVIS-VIEW 4 Nightly\AllNightly\Setup.exe");

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(COldNightlyDlg_IsVisibleChanged);
        }

        /// <summary>
        /// waitTime runs down to 0 over waitTime seconds, beginning two seconds after the window is
        /// shown.
        /// </summary>
        private void COldNightlyDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Int32Animation da = new Int32Animation();
                da.To = 0;
                da.Duration = new Duration(new TimeSpan(0, 0, waitTime));
                da.BeginTime = new TimeSpan(0, 0, 2);
                this.BeginAnimation(waitTimeProperty, da);
            }
        }

        public int waitTime
        {
            get { return (int)GetValue(waitTimeProperty); }
            set { SetValue(waitTimeProperty, value); }
        }

        private void m_ctrlOKWaitButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Arguments starts empty, so the batch file gets a single argument: the module key and
        /// current version number joined by a colon. Using the entry assembly's folder as working
        /// directory lets the relative file name resolve there. Kill terminates this process
        /// immediately, so no normal shutdown follows the launch.
        /// </summary>
        private void m_ctrlUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo("updateNightly.bat");
            psi.Arguments += CProgramm.database.moduleKey + ":" + ((CBaseDatabase)CProgramm.database).versionTable.currentVersionNr.ToString();
            psi.WorkingDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            psi.UseShellExecute = true;
            Process.Start(psi);

            Process.GetCurrentProcess().Kill();
        }
    }
}
