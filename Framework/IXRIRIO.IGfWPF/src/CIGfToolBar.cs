using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The tool bar of a graph control: "show all" sets every axis to its absolute range (see
    /// CAxe.zoomAll), "default view" to its default range; the x and y locks keep the x or y axes
    /// as they are meanwhile.
    /// </summary>
    public partial class CIGfToolBar : ToolBar
    {
        private readonly Button m_zoomAllButton = new Button();
        private readonly ToggleButton m_xLockButton = new ToggleButton();
        private readonly Button m_zoomDefaultButton = new Button();
        private readonly ToggleButton m_yLockButton = new ToggleButton();

        public CIGfToolBar()
        {
            m_zoomAllButton.Click += (s, e) => zoomAllEvent?.Invoke(this, EventArgs.Empty);
            Items.Add(m_zoomAllButton);
            m_zoomDefaultButton.Click += (s, e) => zoomDefaultEvent?.Invoke(this, EventArgs.Empty);
            Items.Add(m_zoomDefaultButton);
            Items.Add(m_xLockButton);
            Items.Add(m_yLockButton);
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
            m_zoomDefaultButton.Content = CIGfLanguages.getString("strZoomDefault", a_strLanguage);
            m_yLockButton.Content = "Y";
            m_yLockButton.ToolTip = CIGfLanguages.getString("strYLock", a_strLanguage);
        }
    }
}
