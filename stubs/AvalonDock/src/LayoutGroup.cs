// Stand-in for the AvalonDock docking library (not served here): a layout element holding others.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace AvalonDock.Layout
{
    [ContentProperty("Children")]
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : class, ILayoutElement
    {
        public ObservableCollection<T> Children { get; } = new ObservableCollection<T>();

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children.Cast<ILayoutElement>();

        protected LayoutGroup()
        {
            Children.CollectionChanged += onChildrenChanged;
        }

        public void RemoveChild(ILayoutElement a_element)
        {
            if (a_element is T child)
            {
                Children.Remove(child);
            }
        }

        private void onChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LayoutElement child in e.OldItems.OfType<LayoutElement>().Where(c => c.Parent == this))
                {
                    child.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (LayoutElement child in e.NewItems.OfType<LayoutElement>())
                {
                    child.Parent = this;
                }
            }
            onChildrenChanged();
            notifyLayoutChanged();
        }

        protected virtual void onChildrenChanged()
        {
        }
    }
}
