// Stand-in for the outside library Dragablz (Dragablz.TabablzControl and the closing callback types),
// called members only. TabablzControl is a TabControl whose items are the TabItems the program adds;
// tabs are not dragged or torn off. The static SelectItem/CloseItem find the control that holds the
// item through the item's logical parent, which is set as soon as it is added, before its window is
// shown. CloseItem calls the holder's ClosingItemCallback, then removes the item.

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]
[assembly: XmlnsPrefix("http://dragablz.net/winfx/xaml/dragablz", "dragablz")]
[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dockablz", "Dragablz.Dockablz")]
[assembly: XmlnsPrefix("http://dragablz.net/winfx/xaml/dockablz", "dockablz")]

namespace Dragablz
{
    /// <summary>Called when a tab is about to close.</summary>
    public delegate void ItemActionCallback(ItemActionCallbackArgs<TabablzControl> args);

    public class ItemActionCallbackArgs<TOwner> where TOwner : FrameworkElement
    {
        public ItemActionCallbackArgs(DragablzItem dragablzItem)
        {
            DragablzItem = dragablzItem ?? throw new ArgumentNullException(nameof(dragablzItem));
        }

        public DragablzItem DragablzItem { get; }
    }

    /// <summary>The tab being acted on; Content is the item as it sits in the control's Items (here the TabItem).</summary>
    public class DragablzItem
    {
        public DragablzItem(object content)
        {
            Content = content;
        }

        public object Content { get; }
    }

    public class TabablzControl : TabControl
    {
        public static readonly DependencyProperty ClosingItemCallbackProperty =
            DependencyProperty.Register(nameof(ClosingItemCallback), typeof(ItemActionCallback), typeof(TabablzControl));

        /// <summary>Called with the closing tab before CloseItem removes it.</summary>
        public ItemActionCallback ClosingItemCallback
        {
            get => (ItemActionCallback)GetValue(ClosingItemCallbackProperty);
            set => SetValue(ClosingItemCallbackProperty, value);
        }

        /// <summary>Selects the tab holding item in whichever TabablzControl holds it.</summary>
        public static void SelectItem(object item)
        {
            TabablzControl owner = FindOwner(item);
            if (owner != null)
                owner.SelectedItem = item;
        }

        /// <summary>Closes the tab holding item: runs the holder's ClosingItemCallback, then removes the item.</summary>
        public static void CloseItem(object item)
        {
            TabablzControl owner = FindOwner(item);
            if (owner == null)
                return;
            owner.ClosingItemCallback?.Invoke(new ItemActionCallbackArgs<TabablzControl>(new DragablzItem(item)));
            owner.Items.Remove(item);
        }

        private static TabablzControl FindOwner(object item)
        {
            // A TabItem added to Items is its own container, whose logical parent is the control.
            if (item is DependencyObject container
                && ItemsControl.ItemsControlFromItemContainer(container) is TabablzControl owner
                && owner.Items.Contains(item))
                return owner;
            return null;
        }
    }
}
