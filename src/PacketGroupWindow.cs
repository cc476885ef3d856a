/*
 * Shows a caller-supplied collection of packet groups in a list and closes with a true
 * DialogResult when confirmed. The list's DataContext is the caller's collection itself, not a
 * copy.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using publicType;

public partial class PacketGroupWindow : Window {
    private ObservableCollection<PacketGroupL0> Groups;
    public PacketGroupWindow(ObservableCollection<PacketGroupL0> packetGroups) {
        InitializeComponent();
        Groups = packetGroups;
        groupList.DataContext = Groups;
    }

    /// <summary>
    /// Hands activation back to the owner window, if one was set, once this window closes.
    /// </summary>
    private void myWindow_Closed(object sender, EventArgs e) {
        Window OwnerWindow = this.Owner;
        if (OwnerWindow != null) {
            OwnerWindow.Activate();
        }
    }

    /// <summary>
    /// Focus landing inside an item selects that item.
    /// </summary>
    private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e) {
        ((ListBoxItem)sender).IsSelected = true;
    }

    private void ConfirmButton_Click(object sender, RoutedEventArgs e) {
        // Setting DialogResult reports success to a ShowDialog caller.
        this.DialogResult = true;
        this.Close();
    }
}
