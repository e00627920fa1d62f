using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities
{
    /// <summary>
    /// An observable collection that also reports a property change of any item it holds, with the
    /// item's index.
    /// </summary>
    public class FullyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a property of an item of the collection changes.
        /// </summary>
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        public FullyObservableCollection()
        {
        }

        /// <summary>
        /// The base constructor copies the items without raising CollectionChanged, so they are
        /// subscribed here.
        /// </summary>
        public FullyObservableCollection(IEnumerable<T> a_Items) : base(a_Items)
        {
            foreach (T item in Items)
            {
                subscribe(item);
            }
        }

        /// <summary>
        /// Remove and Replace unsubscribe the old items, and Add and Replace subscribe the new
        /// ones. Move changes neither.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (T item in e.OldItems)
                {
                    unsubscribe(item);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (T item in e.NewItems)
                {
                    subscribe(item);
                }
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Clear raises Reset with no old items, so the handlers are removed here, before the base
        /// clears the list.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T item in Items)
            {
                unsubscribe(item);
            }
            base.ClearItems();
        }

        protected virtual void OnItemPropertyChanged(ItemPropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(this, e);
        }

        private void subscribe(T a_Item)
        {
            if (a_Item != null)
            {
                a_Item.PropertyChanged += item_PropertyChanged;
            }
        }

        private void unsubscribe(T a_Item)
        {
            if (a_Item != null)
            {
                a_Item.PropertyChanged -= item_PropertyChanged;
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The index is looked up on each change. An item held twice is subscribed twice, so it
            // reports twice, both times with its first index.
            OnItemPropertyChanged(new ItemPropertyChangedEventArgs(IndexOf((T)sender), e));
        }
    }
}
