// Stand-in for the AvalonDock docking library (not served here): panes (tabbed contents), the
// panels that place them side by side, and the side groups.
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock.Layout
{
    internal interface ILayoutPane
    {
        void select(LayoutContent a_content);
    }

    public abstract class LayoutPane<T> : LayoutGroup<T>, ILayoutPane where T : LayoutContent
    {
        private int m_nSelectedContentIndex = -1;

        public int SelectedContentIndex
        {
            get { return m_nSelectedContentIndex; }
            set
            {
                m_nSelectedContentIndex = value < Children.Count ? value : -1;
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].IsSelected = i == m_nSelectedContentIndex;
                }
                notifyLayoutChanged();
            }
        }

        public T SelectedContent => m_nSelectedContentIndex >= 0 && m_nSelectedContentIndex < Children.Count ? Children[m_nSelectedContentIndex] : null;

        void ILayoutPane.select(LayoutContent a_content)
        {
            int nIndex = Children.IndexOf(a_content as T);
            if (nIndex >= 0 && nIndex != m_nSelectedContentIndex)
            {
                SelectedContentIndex = nIndex;
            }
        }

        protected override void onChildrenChanged()
        {
            if (m_nSelectedContentIndex >= Children.Count || (m_nSelectedContentIndex < 0 && Children.Count > 0))
            {
                m_nSelectedContentIndex = Children.Count > 0 ? 0 : -1;
            }
            int nSelected = Children.ToList().FindIndex(c => c.IsSelected);
            if (nSelected >= 0)
            {
                m_nSelectedContentIndex = nSelected;
            }
        }
    }

    public class LayoutAnchorablePane : LayoutPane<LayoutAnchorable>, ILayoutPanelElement
    {
        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class LayoutDocumentPane : LayoutPane<LayoutContent>, ILayoutDocumentPane
    {
    }

    public class LayoutDocumentPaneGroup : LayoutGroup<ILayoutDocumentPane>, ILayoutDocumentPane
    {
    }

    public class LayoutPanel : LayoutGroup<ILayoutPanelElement>, ILayoutPanelElement
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorGroup : LayoutGroup<LayoutAnchorable>
    {
    }

    public class LayoutAnchorSide : LayoutGroup<LayoutAnchorGroup>
    {
    }
}
