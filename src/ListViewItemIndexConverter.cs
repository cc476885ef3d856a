using System;
using System.Windows.Controls;
using System.Windows.Data;

/// <summary>
/// Gives the 1-based position of a ListViewItem as text, for showing row numbers in a ListView.
/// </summary>
public class ListViewItemIndexConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        ListViewItem lvItem = (ListViewItem)value;
        // The item must sit in a ListView, or the cast gives null and the next line throws.
        ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(lvItem) as ListView;
        // IndexFromContainer is 0-based, so the third row gives 2 and is shown as "3".
        return (itemsControl.ItemContainerGenerator.IndexFromContainer(lvItem) + 1).ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // This converter works one way only, so writing a value back always throws.
        throw new NotSupportedException();
    }
}
