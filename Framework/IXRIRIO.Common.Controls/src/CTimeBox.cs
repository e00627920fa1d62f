using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.Common.Controls
{
    /// <summary>
    /// A text box for a time span: it shows timeSpan in the pattern of mode ("hh:mm" when none;
    /// "hh:mm:ss", "mm:ss", ...), with the days in front ("d.") when areDaysEnabled. A text that is
    /// typed is taken when the box loses the focus or Enter is pressed, kept between minTimeSpan and
    /// maxTimeSpan; a text that is no time span brings the last one back.
    /// </summary>
    public class CTimeBox : TextBox
    {
        private TimeSpan m_timeSpan;
        private string m_strMode = "hh:mm";
        private bool m_bAreDaysEnabled;

        public CTimeBox()
        {
            minTimeSpan = TimeSpan.Zero;
            maxTimeSpan = TimeSpan.MaxValue;
            showTimeSpan();
        }

        /// <summary>
        /// Raised when timeSpan changes.
        /// </summary>
        public event EventHandler TimeSpanChanged;

        public TimeSpan minTimeSpan { get; set; }

        public TimeSpan maxTimeSpan { get; set; }

        public TimeSpan timeSpan
        {
            get { return m_timeSpan; }
            set
            {
                TimeSpan timeSpan = value < minTimeSpan ? minTimeSpan : value > maxTimeSpan ? maxTimeSpan : value;
                bool bChanged = timeSpan != m_timeSpan;
                m_timeSpan = timeSpan;
                showTimeSpan();
                if (bChanged)
                {
                    TimeSpanChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string mode
        {
            get { return m_strMode; }
            set
            {
                m_strMode = String.IsNullOrEmpty(value) ? "hh:mm" : value;
                showTimeSpan();
            }
        }

        public bool areDaysEnabled
        {
            get { return m_bAreDaysEnabled; }
            set
            {
                m_bAreDaysEnabled = value;
                showTimeSpan();
            }
        }

        /// <summary>
        /// The TimeSpan format of mode and areDaysEnabled, its separators escaped.
        /// </summary>
        private string format
        {
            get { return (m_bAreDaysEnabled ? "d\\." : "") + m_strMode.Replace(":", "\\:").Replace(".", "\\."); }
        }

        private void showTimeSpan()
        {
            Text = m_timeSpan.ToString(format, CultureInfo.InvariantCulture);
        }

        private void takeText()
        {
            TimeSpan timeSpan;
            if (TimeSpan.TryParseExact(Text.Trim(), format, CultureInfo.InvariantCulture, out timeSpan))
            {
                this.timeSpan = timeSpan;
            }
            showTimeSpan();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            takeText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                takeText();
            }
            base.OnKeyDown(e);
        }
    }
}
