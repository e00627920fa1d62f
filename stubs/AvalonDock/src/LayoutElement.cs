// Stand-in for the AvalonDock docking library (not served here): the base of the layout model. A
// change anywhere in a layout tells its root, which lets the docking manager lay its panes out anew.
using System.Windows;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        System.Collections.Generic.IEnumerable<ILayoutElement> Children { get; }

        void RemoveChild(ILayoutElement a_element);
    }

    public interface ILayoutPanelElement : ILayoutElement
    {
    }

    public interface ILayoutDocumentPane : ILayoutPanelElement
    {
    }

    public abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        public LayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element.Parent != null)
                {
                    element = element.Parent;
                }
                return element as LayoutRoot;
            }
        }

        /// <summary>Tells the root that the layout below it changed.</summary>
        protected void notifyLayoutChanged()
        {
            Root?.raiseLayoutChanged();
        }
    }
}
