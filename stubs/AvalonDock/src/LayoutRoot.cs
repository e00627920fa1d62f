// Stand-in for the AvalonDock docking library (not served here): the root of a layout: the main
// panel and the group of contents at the bottom side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    [ContentProperty("RootPanel")]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel m_rootPanel;
        private LayoutAnchorSide m_bottomSide;

        internal event EventHandler LayoutChanged;

        public LayoutPanel RootPanel
        {
            get { return m_rootPanel; }
            set { m_rootPanel = value; adopt(value); }
        }

        public LayoutAnchorSide BottomSide
        {
            get { return m_bottomSide; }
            set { m_bottomSide = value; adopt(value); }
        }

        /// <summary>
        /// These are the only children in this stub. AvalonDock's root also holds the other sides,
        /// the floating windows and the hidden anchorables.
        /// </summary>
        public IEnumerable<ILayoutElement> Children => new ILayoutElement[] { m_rootPanel, m_bottomSide }.Where(c => c != null);

        public void RemoveChild(ILayoutElement a_element)
        {
            if (a_element == m_rootPanel)
            {
                RootPanel = null;
            }
            else if (a_element == m_bottomSide)
            {
                BottomSide = null;
            }
        }

        private void adopt(LayoutElement a_element)
        {
            if (a_element != null)
            {
                a_element.Parent = this;
            }
            raiseLayoutChanged();
        }

        internal void raiseLayoutChanged()
        {
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class LayoutExtensions
    {
        /// <summary>Every element below the given one, depth first.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement a_element)
        {
            if (a_element is ILayoutContainer container)
            {
                foreach (ILayoutElement child in container.Children.ToList())
                {
                    yield return child;
                    foreach (ILayoutElement descendent in child.Descendents())
                    {
                        yield return descendent;
                    }
                }
            }
        }
    }
}
