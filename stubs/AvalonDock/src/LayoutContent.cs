// Stand-in for the AvalonDock docking library (not served here): a titled content shown as a tab
// of its pane.
using System;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    [ContentProperty("Content")]
    public abstract class LayoutContent : LayoutElement
    {
        private object m_content;
        private string m_strTitle;
        private bool m_bIsSelected;

        public event EventHandler IsSelectedChanged;
        public event EventHandler Closed;

        public string ContentId { get; set; }
        public object ToolTip { get; set; }
        public bool CanClose { get; set; } = true;
        public bool CanFloat { get; set; } = true;
        public bool CanMove { get; set; } = true;

        public string Title
        {
            get { return m_strTitle; }
            set { m_strTitle = value; notifyLayoutChanged(); }
        }

        public object Content
        {
            get { return m_content; }
            set { m_content = value; notifyLayoutChanged(); }
        }

        public bool IsSelected
        {
            get { return m_bIsSelected; }
            set
            {
                if (m_bIsSelected == value)
                {
                    return;
                }
                m_bIsSelected = value;
                if (value && Parent is ILayoutPane pane)
                {
                    pane.select(this);
                }
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The content with the focus: here the selected tab of its pane.</summary>
        public bool IsActive
        {
            // Here IsActive only mirrors IsSelected. In AvalonDock it is a separate state that
            // marks the single active content of the whole layout.
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        /// <summary>Takes the content out of its pane.</summary>
        public void Close()
        {
            Parent?.RemoveChild(this);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public class LayoutAnchorable : LayoutContent
    {
        private bool m_bIsHidden;

        public bool IsHidden => m_bIsHidden;

        public bool IsVisible
        {
            get { return !m_bIsHidden; }
            set
            {
                if (value)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        public void Hide()
        {
            m_bIsHidden = true;
            notifyLayoutChanged();
        }

        public void Show()
        {
            m_bIsHidden = false;
            notifyLayoutChanged();
        }
    }
}
