/*
 * Splash window with a title, an optional progress bar and abort button, and a list of text lines.
 * Its public methods post their UI changes through the dispatcher with BeginInvoke, so they can be
 * called from worker threads. Closing works through a flag: Terminate sets it on the UI thread,
 * and a background task started on Loaded polls it and then queues Close.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    /// <summary>
    /// Interaction logic for CSplashWnd.xaml
    /// </summary>
    public partial class CSplashWnd : Window
    {
        const double PROGRESS_THRESHOLD = 0.01;
        double lastProgress = 0.0;

        private byte m_Terminate = 0;
        /// <summary>
        /// Reads bit 0 of the flag, which Terminate sets.
        /// </summary>
        public Boolean isTerminated { get { return ((m_Terminate & 0x01) != 0x00); } }


        public CSplashWnd(string a_strTitle, bool a_bUseAbortButton, bool a_bUseProgressBar = false)
        {
            m_Terminate = 0x00;
            InitializeComponent();

            splashTitle.Text = a_strTitle;
            progBar.Visibility = a_bUseProgressBar ? Visibility.Visible : Visibility.Hidden;
            strSplashWnd_btnAbort.IsEnabled = a_bUseAbortButton;

            // Polling starts only once the window has loaded, so the window must be shown before
            // it can close itself.
            Loaded += Splash_Loaded;
        }

        private async void Splash_Loaded(object sender, RoutedEventArgs e)
        {
            // Checks the flag every 100 ms on a thread-pool thread, so closing can lag behind
            // Terminate by up to that interval.
            await Task.Run(() =>
            {
                do
                {
                    Task.Delay(100).Wait();
                } while (m_Terminate == 0x00);
                // Close must run on the UI thread, so it is queued to the application dispatcher
                // instead of being called from the pool thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            });
        }

        /// <summary>
        /// Updates only when the value rises by more than 0.01 over the last value applied. From
        /// 0.50, a call with 0.505 is skipped and a call with 0.515 is applied. Lower values are
        /// never shown.
        /// </summary>
        public void SetProgress(double a_progress)
        {
            if (a_progress - lastProgress > PROGRESS_THRESHOLD)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        progBar.Value = a_progress;
                    }));
                lastProgress = a_progress;
            }
        }

        public void WriteText(string a_strText)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    splashText.Items.Add(a_strText);
                }));
        }

        /// <summary>
        /// The flag is set only when the UI thread processes this queued action, not when Terminate
        /// returns.
        /// </summary>
        public void Terminate()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    m_Terminate = 0x01;
                }));
        }

        /// <summary>
        /// Any exception from DragMove is ignored.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
            }
            catch (Exception)
            {
            }
        }
    }
}
