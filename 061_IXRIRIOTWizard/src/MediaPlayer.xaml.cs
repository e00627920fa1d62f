/*
 * Plays one media file with a play/pause toggle and a position slider. A 250 ms dispatcher timer
 * copies the playback position into the slider. m_bInTimerTick marks these code-driven slider
 * changes so m_ctrlSlider_ValueChanged ignores them, while any other slider change pauses playback
 * and seeks. The state property keeps one of the play and pause buttons visible, and the media
 * events update it on failure and at the end.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IXRIRIO.TWizard
{
    public partial class CMediaPlayer : UserControl
    {
        #region public
        public CMediaPlayer()
        {
            InitializeComponent();
            // This DispatcherTimer overload starts the timer at once, so ticks begin as soon as
            // the control is constructed.
            m_timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 250), DispatcherPriority.Normal, timer_tick, Dispatcher);
        }

        private void timer_tick(object sender, EventArgs a_args)
        {
            m_bInTimerTick = true;
            m_ctrlSlider.Value = m_ctrlMediaElement.Position.TotalSeconds;
            m_bInTimerTick = false;
        }

        public void openFile(string a_strFilename)
        {
            m_ctrlErrorText.Visibility = Visibility.Collapsed;
            m_ctrlMediaElement.Visibility = Visibility.Visible;
            m_ctrlSlider.IsEnabled = true;
            m_ctrlPlayButton.Opacity = 1;
            // The filename must form an absolute URI; a relative path makes the Uri constructor
            // throw.
            m_ctrlMediaElement.Source = new Uri(a_strFilename, UriKind.Absolute);
            m_ctrlMediaElement.Play();

            state = TState.Playing;
        }

        #endregion //public

        #region fields
        DispatcherTimer m_timer;
        bool m_bInTimerTick;
        #endregion //fields

        #region private
        private void m_ctrlMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // A failed load pauses, hides the media, shows the exception message and disables the
            // controls until openFile resets them.
            state = TState.Paused;
            m_ctrlMediaElement.Visibility = Visibility.Collapsed;
            m_ctrlErrorText.Text = e.ErrorException.Message;
            m_ctrlErrorText.Visibility = Visibility.Visible;
            m_ctrlPlayButton.Opacity = 0.5;
            m_ctrlSlider.IsEnabled = false;
        }

        private void m_ctrlMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            m_bInTimerTick = true;
            // Slider units are seconds, e.g. a 90.5 s clip gives Maximum 90.5; the guard stops the
            // reset to 0 from seeking.
            m_ctrlSlider.Maximum = m_ctrlMediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            m_ctrlSlider.Value = 0;
            m_bInTimerTick = false;
        }

        private void m_ctrlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_bInTimerTick) return;
            
            m_ctrlMediaElement.Pause();
            state = TState.Paused;
            m_ctrlMediaElement.Position = TimeSpan.FromSeconds(m_ctrlSlider.Value);
        }

        private void m_ctrlPauseButton_Click(object sender, RoutedEventArgs e)
        {
            m_ctrlMediaElement.Pause();
            state = TState.Paused;
        }

        private void m_ctrlPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // Pressing play at the very end first rewinds to zero, so the clip restarts instead of
            // staying at its end.
            if (m_ctrlMediaElement.Position == m_ctrlMediaElement.NaturalDuration.TimeSpan)
                m_ctrlMediaElement.Position = new TimeSpan(0, 0, 0);
            
            m_ctrlMediaElement.Play();
            state = TState.Playing;
        }

        private void m_ctrlMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            state = TState.Paused;
        }

        private TState m_state = TState.Paused;
        private TState state
        {
            get
            {
                return m_state;
            }
            set
            {
                // Button visibility changes only when the state actually changes: Paused shows the
                // play button, Playing shows the pause button.
                if (m_state != value)
                {
                    m_state = value;
                    if (m_state == TState.Paused)
                    {
                        m_ctrlPlayButton.Visibility = Visibility.Visible;
                        m_ctrlPauseButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        m_ctrlPlayButton.Visibility = Visibility.Collapsed;
                        m_ctrlPauseButton.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        private enum TState
        {
            Playing,
            Paused,
        }
        #endregion //private
    }
}
