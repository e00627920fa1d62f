/*
 * Wraps a CTimeBox as an embedded editor for a tree item whose value holds seconds multiplied by a
 * factor. The constructor reads its settings by position: item 0 is the edited item, 1 the factor,
 * 2 and 3 the minimum and maximum, 4 the box mode. The value property converts between scaled text
 * and the box's span, and each change in the box is passed on as valueChangedEvent.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.Common.Controls;

namespace IXRIRIO.TrovisCommonTools3
{
    class CTimeEditEmbeddedControl : IEmbeddedControl
    {
        #region IEmbeddedControl Members
        
        public object frameworkElement
        {
            get;
            private set;
        }

        public event EventHandler valueChangedEvent;

        public object tag { get; set; }

        public string value
        {
            get
            {
                // Reports seconds times factor, e.g. 120 s with factor 10 gives "1200".
                return (m_ctrlTimeEditBox.timeSpan.TotalSeconds*m_nFactor).ToString();
            }
            set
            {
                // Integer division drops the remainder: "125" with factor 10 gives 12 s, and the
                // item is written back as "120"; a factor of 0 makes the division throw.
                m_ctrlTimeEditBox.timeSpan = TimeSpan.FromSeconds(long.Parse(value)/m_nFactor);
                m_timeInSecondsTreeItem.Value = (m_ctrlTimeEditBox.timeSpan.TotalSeconds*m_nFactor).ToString();
            }
        }

        #endregion

        private CTimeBox m_ctrlTimeEditBox;
        private long m_nFactor;
        private ITreeItem m_timeInSecondsTreeItem;

        /// <summary>
        /// Constructor
        /// </summary>
        public CTimeEditEmbeddedControl(IList<ITreeItem> a_args)
        {
            m_timeInSecondsTreeItem = a_args[0];
            m_nFactor = long.Parse(a_args[1].Value);
            m_ctrlTimeEditBox = new CTimeBox()
            {
                areDaysEnabled = true,
                
                BorderThickness=new Thickness(1),
                maxTimeSpan = TimeSpan.FromSeconds(long.Parse(a_args[3].Value)/m_nFactor),
                minTimeSpan = TimeSpan.FromSeconds(long.Parse(a_args[2].Value)/m_nFactor),
                mode = a_args[4].Value,
                timeSpan = TimeSpan.FromSeconds(long.Parse(m_timeInSecondsTreeItem.Value)/m_nFactor)
            };

            // Brushes are applied once the box has loaded; a resource that is not a Brush leaves
            // the current brush in place.
            this.m_ctrlTimeEditBox.Loaded += (s, e) =>
                {
                    //set background and border of m_ctrlTimeEditBox with UDO design
                    Brush brush = this.m_ctrlTimeEditBox.FindResource("UdoInputFieldBackgroundBrush") as Brush;
                    if (brush != null)
                        this.m_ctrlTimeEditBox.Background = brush;
                    brush = this.m_ctrlTimeEditBox.FindResource("UdoInputFieldBorderBrush") as Brush;
                    if (brush != null)
                        this.m_ctrlTimeEditBox.BorderBrush = brush;
                };
            
            m_ctrlTimeEditBox.TimeSpanChanged += m_ctrlTimeEditBox_TimeSpanChanged;
            frameworkElement = m_ctrlTimeEditBox;
        }

        void m_ctrlTimeEditBox_TimeSpanChanged(object a_sender, EventArgs a_eventArgs)
        {
            if (valueChangedEvent != null)
            {
                valueChangedEvent(this, EventArgs.Empty);
            }
        }
    }
}
