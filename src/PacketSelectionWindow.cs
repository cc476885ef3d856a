/*
 * Lets the user choose which packet groups to export and writes them to a JSON file. The list is
 * bound to the caller's collection, and each row's checkbox is found by walking the visual tree of
 * that row's container. The select-all box and the row boxes keep each other in step: ticking
 * select-all sets every row it can find, and each row change updates select-all. On save, the
 * chosen groups are serialized, a save dialog picks the path, and the window closes only after the
 * write succeeds.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

public partial class PacketSelectionWindow : Window
{
    ObservableCollection<publicType.PacketGroupL0> packetGroupL0s;

    /// <summary>
    /// The window keeps the caller's collection itself, so changes made to it elsewhere show in the
    /// list.
    /// </summary>
    public PacketSelectionWindow(ObservableCollection<publicType.PacketGroupL0> source)
    {
        InitializeComponent();

        packetGroupL0s = source;
        packetList.DataContext = packetGroupL0s;
    }

    /// <summary>
    /// Brings the owner back to the front once this window is gone.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
        var mainWindow = this.Owner;
        if (mainWindow != null)
        {
            mainWindow.Activate();
        }
    }
    /// <summary>
    /// Focusing a row also selects it, so focus and selection stay on the same row.
    /// </summary>
    private void ListBox_GotFocus(object sender, RoutedEventArgs e)
    {
        var listBoxItem = (ListBoxItem)sender;
        listBoxItem.IsSelected = true;
    }

    /// <summary>
    /// Handled on Click, which fires only for the user, so setting select-all from the row handlers
    /// does not flip every row.
    /// </summary>
    private void selectAllCheckBox_Click(object sender, RoutedEventArgs e)
    {
        if (packetGroupL0s == null)
        {
            return;
        }
        for (int i = 0; i < packetGroupL0s.Count; i++)
        {
            // A row whose container is not generated yields no checkbox and is skipped.
            var checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>((ListBoxItem)packetList.ItemContainerGenerator.ContainerFromItem(packetList.Items[i]));
            if (checkBox == null)
            {
                continue;
            }
            checkBox.IsChecked = selectAllCheckBox.IsChecked;
        }
    }

    /// <summary>
    /// Unchecking any row clears select-all.
    /// </summary>
    private void itemCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        selectAllCheckBox.IsChecked = false;
    }

    /// <summary>
    /// Select-all is ticked only when every row's checkbox is found and checked; a missing or
    /// unchecked one leaves it unchanged.
    /// </summary>
    private void itemCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        if (packetGroupL0s == null)
        {
            return;
        }
        for (int i = 0; i < packetGroupL0s.Count; i++)
        {
            var checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>((ListBoxItem)packetList.ItemContainerGenerator.ContainerFromItem(packetList.Items[i]));
            if (checkBox == null)
            {
                return;
            }
            if (checkBox.IsChecked == false)
            {
                return;
            }
        }
        selectAllCheckBox.IsChecked = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void buttonSave_Click(object sender, RoutedEventArgs e)
    {
        // Starts empty, so if no row is checked the file holds an empty JSON array.
        ObservableCollection<publicType.PacketGroupL0> exp = new ObservableCollection<publicType.PacketGroupL0>();

        // With select-all ticked the whole collection is exported; otherwise, for three groups
        // with only the second checked, exp holds just that group.
        if (selectAllCheckBox.IsChecked == true)
        {
            exp = packetGroupL0s;
        }
        else if (packetGroupL0s != null)
        {
            for (int j = 0; j < packetGroupL0s.Count; j++)
            {
                var checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>((ListBoxItem)packetList.ItemContainerGenerator.ContainerFromItem(packetList.Items[j]));
                if (checkBox == null)
                {
                    continue;
                }
                if (checkBox.IsChecked == true)
                {
                    exp.Add(packetGroupL0s[j]);
                }
            }
        }
        // Serialized before the dialog opens, so cancelling discards the text and keeps the window
        // open.
        string text = JsonConvert.SerializeObject(exp);

        var dialog = new Microsoft.Win32.SaveFileDialog();
        dialog.FileName = Module.dp<string>(1689984914);
        dialog.Filter = Module.dr<string>(-10817386);
        var res = dialog.ShowDialog();
        if (res ==
            true)
        {
            // A failed write closes the file, says why and keeps the window open.
            try
            {
                using (var writer = System.IO.File.CreateText(dialog.FileName))
                {
                    writer.Write(text);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                return;
            }
            this.Close();
        }
    }
}
