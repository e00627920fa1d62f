using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.IGfWPF
{
    public partial class CIGfToolBar
    {
        private ToggleButton m_yLockButton;

        /// <summary>While checked, "zoom all" leaves the y axes as they are.</summary>
        public bool isYLocked
        {
            get { return m_yLockButton != null && m_yLockButton.IsChecked == true; }
        }

        /// <summary>Shows the button that locks the y axes.</summary>
        public bool isYLockVisible
        {
            get { return m_yLockButton != null && m_yLockButton.Visibility == Visibility.Visible; }
            set
            {
                if (m_yLockButton == null)
                {
                    m_yLockButton = new ToggleButton() { Content = "Y" };
                    Items.Add(m_yLockButton);
                }
                m_yLockButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
