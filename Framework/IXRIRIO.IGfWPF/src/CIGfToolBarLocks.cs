using System;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    public partial class CIGfToolBar
    {
        public event EventHandler zoomDefaultEvent;

        public bool isYLocked
        {
            // IsChecked is a bool?, so a null (indeterminate) state counts as unlocked.
            get { return m_yLockButton.IsChecked == true; }
        }

        public bool isYLockVisible
        {
            get { return m_yLockButton.Visibility == Visibility.Visible; }
            // Collapsed, so a hidden button leaves no gap in the tool bar.
            set { m_yLockButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool isZoomDefaultVisible
        {
            get { return m_zoomDefaultButton.Visibility == Visibility.Visible; }
            set { m_zoomDefaultButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
