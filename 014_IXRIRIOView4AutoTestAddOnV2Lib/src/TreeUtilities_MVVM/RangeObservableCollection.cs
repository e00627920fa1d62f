using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

/// <summary>
/// An observable collection that adds or removes several items with one change notification and, unless
/// AllowDuplicates is set, takes no item twice.
/// </summary>
public class RangeObservableCollection<T> : ObservableCollection<T>
{
    public bool AllowDuplicates { get; set; } = true;

    protected override void InsertItem(int index, T item)
    {
        if (AllowDuplicates || !Contains(item))
        {
            base.InsertItem(index, item);
        }
    }

    public void AddRange(IEnumerable<T> a_items)
    {
        CheckReentrancy();
        foreach (T item in a_items)
        {
            if (AllowDuplicates || !Items.Contains(item))
            {
                Items.Add(item);
            }
        }
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void RemoveRange(IEnumerable<T> a_items)
    {
        CheckReentrancy();
        foreach (T item in a_items)
        {
            Items.Remove(item);
        }
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
