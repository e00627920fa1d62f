/*
 * Mutable time span with separate day, hour, minute and second properties for data binding, backed
 * by one System.TimeSpan. Each setter rebuilds the span from the new part plus the other three
 * current parts and, only when the result differs, raises PropertyChanged for that part and for
 * totalSeconds. An instance from the default constructor is a zero span.
 */
using System;
using System.ComponentModel;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CTimeSpan : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public CTimeSpan()
        {

        }

        public CTimeSpan(long a_nTotalSeconds)
        {
            // E.g. 3661 gives 0 days, 1 hour, 1 minute and 1 second.
            m_timeSpan = new TimeSpan(a_nTotalSeconds * TimeSpan.TicksPerSecond);
        }

        public long totalSeconds
        {
            get
            {
                // The cast truncates toward zero, dropping any fractional second.
                return (long)m_timeSpan.TotalSeconds;
            }
        }

        public Int32 days
        {
            get
            {
                return m_timeSpan.Days;
            }
            set
            {
                // Days are not range-checked; a negative value gives a negative span.
                TimeSpan newSpan = new TimeSpan(value, this.hours, this.minutes, this.seconds);
                if (newSpan != m_timeSpan)
                {
                    m_timeSpan = newSpan;
                    if (PropertyChanged != null)
                    {
                        // Nothing fires when there are no subscribers or when the rebuilt span
                        // equals the old one, e.g. setting a part to its current value.
                        PropertyChanged(this, new PropertyChangedEventArgs("days"));
                        PropertyChanged(this, new PropertyChangedEventArgs("totalSeconds"));
                    }
                }
            }
        }

        public Int32 hours
        {
            get
            {
                return m_timeSpan.Hours;
            }
            set
            {
                TimeSpan newSpan = new TimeSpan(this.days, value, this.minutes, this.seconds);
                if (newSpan != m_timeSpan)
                {
                    m_timeSpan = newSpan;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("hours"));
                        PropertyChanged(this, new PropertyChangedEventArgs("totalSeconds"));
                    }
                }
            }
        }

        public Int32 minutes
        {
            get
            {
                return m_timeSpan.Minutes;
            }
            set
            {
                TimeSpan newSpan = new TimeSpan(this.days, this.hours, value, this.seconds);
                if (newSpan != m_timeSpan)
                {
                    m_timeSpan = newSpan;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("minutes"));
                        PropertyChanged(this, new PropertyChangedEventArgs("totalSeconds"));
                    }
                }
            }
        }

        public Int32 seconds
        {
            get
            {
                return m_timeSpan.Seconds;
            }
            set
            {
                // Out-of-range parts carry over: setting seconds to 75 on 00:00:00 gives 00:01:15,
                // yet only seconds and totalSeconds are announced, not minutes.
                TimeSpan newSpan = new TimeSpan(this.days, this.hours, this.minutes, value);
                if (newSpan != m_timeSpan)
                {
                    m_timeSpan = newSpan;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("seconds"));
                        PropertyChanged(this, new PropertyChangedEventArgs("totalSeconds"));
                    }
                }
            }
        }

        public override string ToString()
        {
            // Uses TimeSpan's invariant format, e.g. 1.02:03:04 for 1 day 2 h 3 min 4 s; the
            // dialog's range messages embed this text.
            return m_timeSpan.ToString();
        }

        private TimeSpan m_timeSpan; 
    }
}
