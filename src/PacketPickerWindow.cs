using System;
using System.Windows;
using System.Windows.Controls;

public partial class PacketPickerWindow : Window
{
    System.Collections.ObjectModel.ObservableCollection<publicType.PacketGroupL0> groups;
    public PacketPickerWindow(System.Collections.ObjectModel.ObservableCollection<publicType.PacketGroupL0> source)
    {
        InitializeComponent();

        groups = source;
        packetList.DataContext = groups;
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        var mainWindow = this.Owner;
        if (mainWindow != null)
        {
            mainWindow.Activate();
        }
    }
    /// <summary>
    /// Selecting the row when any child gets focus keeps the highlight on the row being used.
    /// </summary>
    private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
    {
        var listBoxItem = (ListBoxItem)sender;
        listBoxItem.IsSelected = true;
    }

    /// <summary>
    /// Setting DialogResult only works when the window was opened with ShowDialog, as its caller
    /// does; it also closes the window.
    /// </summary>
    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        this.Close();
    }
}
