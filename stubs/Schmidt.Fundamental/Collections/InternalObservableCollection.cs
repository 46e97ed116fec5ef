/*
 * Stand-in for the maker's own Schmidt.Fundamental library, which is not to be fetched: an
 * observable collection that also reports when one of its items raises PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Schmidt.Fundamental.Collections;

public class ItemChangedEventArgs(object item, string? propertyName) : EventArgs
{
    public object Item { get; } = item;

    public string? PropertyName { get; } = propertyName;
}

public class InternalObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    public event EventHandler<ItemChangedEventArgs>? ItemChanged;

    public InternalObservableCollection(IEnumerable<T> items) : base(items)
    {
        foreach (var item in this)
        {
            item.PropertyChanged += Item_PropertyChanged;
        }
    }

    protected override void ClearItems()
    {
        foreach (var item in this)
        {
            item.PropertyChanged -= Item_PropertyChanged;
        }

        base.ClearItems();
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        foreach (T item in e.OldItems ?? Array.Empty<T>())
        {
            item.PropertyChanged -= Item_PropertyChanged;
        }

        foreach (T item in e.NewItems ?? Array.Empty<T>())
        {
            item.PropertyChanged += Item_PropertyChanged;
        }

        base.OnCollectionChanged(e);
    }

    private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        ItemChanged?.Invoke(this, new ItemChangedEventArgs(sender!, e.PropertyName));
    }
}
