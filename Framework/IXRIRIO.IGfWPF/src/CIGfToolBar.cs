using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The tool bar of a graph control: "show all" sets every axis to its absolute range (see
    /// CAxe.zoomAll), the x lock keeps the x axes as they are meanwhile.
    /// </summary>
    public partial class CIGfToolBar : ToolBar
    {
        private readonly Button m_zoomAllButton = new Button();
        private readonly ToggleButton m_xLockButton = new ToggleButton();

        public CIGfToolBar()
        {
            m_zoomAllButton.Click += (s, e) => zoomAllEvent?.Invoke(this, EventArgs.Empty);
            Items.Add(m_zoomAllButton);
            Items.Add(m_xLockButton);
            setLanguage(null);
        }

        public event EventHandler zoomAllEvent;

        public bool isXLocked
        {
            get { return m_xLockButton.IsChecked == true; }
        }

        public bool isZoomAllVisible
        {
            get { return m_zoomAllButton.Visibility == Visibility.Visible; }
            set { m_zoomAllButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool isXLockVisible
        {
            get { return m_xLockButton.Visibility == Visibility.Visible; }
            set { m_xLockButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void setLanguage(string a_strLanguage)
        {
            m_zoomAllButton.Content = CIGfLanguages.getString("strZoomAll", a_strLanguage);
            m_xLockButton.Content = "X";
            m_xLockButton.ToolTip = CIGfLanguages.getString("strXLock", a_strLanguage);
        }
    }
}
