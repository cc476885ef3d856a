using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

public class NotifyingObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    /// <summary>
    /// Subscribes to items as they are added and unsubscribes as they are removed or replaced, so that
    /// ItemPropertyChanged covers only current members.
    /// </summary>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        // Add Handler
        if (e.Action == NotifyCollectionChangedAction.Add)
            RegisterPropertyChanged(e.NewItems);
        // Remove Handler
        else if (e.Action == NotifyCollectionChangedAction.Remove)
            UnRegisterPropertyChanged(e.OldItems);
        // Replace Handler
        else if (e.Action == NotifyCollectionChangedAction.Replace)
        {
            UnRegisterPropertyChanged(e.OldItems);
            RegisterPropertyChanged(e.NewItems);
        }

        // Finalllllyyyy, call up to the real observable collection
        base.OnCollectionChanged(e);
    }

    protected override void ClearItems()
    {
        // A Reset notification carries no OldItems, so handlers are detached here while the items
        // are still in the collection.
        UnRegisterPropertyChanged(this);
        base.ClearItems();
    }

    private void RegisterPropertyChanged(IList items)
    {
        foreach (INotifyPropertyChanged item in items)
        {
            // Null entries are allowed in the collection and are skipped.
            if (item != null)
                item.PropertyChanged += item_PropertyChanged;
        }
    }

    private void UnRegisterPropertyChanged(IList items)
    {
        foreach (INotifyPropertyChanged item in items)
        {
            if (item != null)
                item.PropertyChanged -= item_PropertyChanged;
        }
    }

    // This will get called when the property of an object inside the collection changes
    public delegate void ItemPropertyChangedHandler(object sender, PropertyChangedEventArgs e);
    public event ItemPropertyChangedHandler ItemPropertyChanged;
    /// <summary>
    /// Forwards the item as sender, so listeners see which element changed, not the collection.
    /// </summary>
    void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (ItemPropertyChanged != null)
            ItemPropertyChanged(sender, e);
    }
}
