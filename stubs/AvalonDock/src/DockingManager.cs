// Stand-in for the AvalonDock docking library (not served here): shows a layout with plain WPF
// controls: the main panel's panes side by side (or one above the other), each pane a tab control of
// its visible contents, and the bottom side's groups as tabs below. Docking, floating and auto-hide
// are not offered; the layout is laid out anew whenever it changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AvalonDock.Layout;

namespace AvalonDock
{
    [ContentProperty("Layout")]
    public class DockingManager : ContentControl
    {
        private LayoutRoot m_layout;
        private bool m_bUpdating;
        private readonly List<TabItem> m_tabItems = new List<TabItem>();

        public DataTemplate AnchorableHeaderTemplate { get; set; }
        public DataTemplate DocumentHeaderTemplate { get; set; }

        public LayoutRoot Layout
        {
            get { return m_layout; }
            set
            {
                if (m_layout != null)
                {
                    m_layout.LayoutChanged -= onLayoutChanged;
                }
                m_layout = value;
                if (m_layout != null)
                {
                    m_layout.LayoutChanged += onLayoutChanged;
                }
                updateView();
            }
        }

        private void onLayoutChanged(object sender, EventArgs e)
        {
            if (!m_bUpdating)
            {
                Dispatcher.BeginInvoke(new Action(updateView));
                m_bUpdating = true;
            }
        }

        private void updateView()
        {
            m_bUpdating = false;
            foreach (TabItem item in m_tabItems)
            {
                item.Content = null;
            }
            m_tabItems.Clear();
            if (m_layout == null)
            {
                Content = null;
                return;
            }
            DockPanel root = new DockPanel();
            if (m_layout.BottomSide != null)
            {
                TabControl bottom = createTabs(m_layout.BottomSide.Children.SelectMany(g => g.Children).Cast<LayoutContent>().ToList(), null);
                if (bottom != null)
                {
                    DockPanel.SetDock(bottom, Dock.Bottom);
                    root.Children.Add(bottom);
                }
            }
            if (m_layout.RootPanel != null)
            {
                root.Children.Add(createElement(m_layout.RootPanel));
            }
            Content = root;
        }

        private UIElement createElement(ILayoutElement a_element)
        {
            switch (a_element)
            {
                case LayoutPanel panel:
                    return createGrid(panel.Children, panel.Orientation);
                case LayoutDocumentPaneGroup group:
                    return createGrid(group.Children, Orientation.Horizontal);
                case LayoutAnchorablePane anchorablePane:
                    return createTabs(anchorablePane.Children.Cast<LayoutContent>().ToList(), i => anchorablePane.SelectedContentIndex = i, anchorablePane.SelectedContentIndex) ?? (UIElement)new Grid();
                case LayoutDocumentPane documentPane:
                    return createTabs(documentPane.Children.ToList(), i => documentPane.SelectedContentIndex = i, documentPane.SelectedContentIndex) ?? (UIElement)new Grid();
            }
            return new Grid();
        }

        private Grid createGrid<T>(IEnumerable<T> a_children, Orientation a_orientation) where T : ILayoutElement
        {
            Grid grid = new Grid();
            int nIndex = 0;
            foreach (T child in a_children)
            {
                // Only anchorable panes get a size here, and in a vertical panel their DockWidth
                // is used as the row height. AvalonDock gives every pane and panel its own
                // DockWidth and DockHeight.
                GridLength size = child is LayoutAnchorablePane pane ? pane.DockWidth : new GridLength(1, GridUnitType.Star);
                UIElement element = createElement(child);
                if (a_orientation == Orientation.Horizontal)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                    Grid.SetColumn(element, nIndex);
                }
                else
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = size });
                    Grid.SetRow(element, nIndex);
                }
                grid.Children.Add(element);
                nIndex++;
            }
            return grid;
        }

        private TabControl createTabs(IList<LayoutContent> a_contents, Action<int> a_select, int a_nSelected = 0)
        {
            List<LayoutContent> visible = a_contents.Where(c => !(c is LayoutAnchorable anchorable && anchorable.IsHidden)).ToList();
            if (visible.Count == 0)
            {
                return null;
            }
            TabControl tabs = new TabControl();
            foreach (LayoutContent content in visible)
            {
                TabItem item = new TabItem { Header = content, HeaderTemplate = content is LayoutAnchorable ? AnchorableHeaderTemplate : DocumentHeaderTemplate, Content = content.Content, ToolTip = content.ToolTip };
                if (item.HeaderTemplate == null)
                {
                    item.Header = content.Title;
                }
                m_tabItems.Add(item);
                tabs.Items.Add(item);
            }
            tabs.SelectedIndex = a_nSelected >= 0 && a_nSelected < a_contents.Count ? Math.Max(0, visible.IndexOf(a_contents[a_nSelected])) : 0;
            tabs.SelectionChanged += (sender, e) =>
            {
                if (e.Source == tabs && a_select != null && tabs.SelectedIndex >= 0)
                {
                    a_select(a_contents.IndexOf(visible[tabs.SelectedIndex]));
                }
            };
            return tabs;
        }
    }
}
