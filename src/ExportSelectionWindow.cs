/*
 * Lets the user pick packet groups from a caller-supplied collection and write them as JSON to a
 * file chosen in a save dialog. The list box binds to that collection. Each row's check box is
 * found by searching the row container's visual descendants. A select-all box is kept in step with
 * the rows: checking it pushes its state to each row box found, unchecking a row clears it, and
 * checking a row re-checks it once no found row box is false. On export, select-all sends the
 * whole collection, otherwise the checked rows in list order.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using publicType;

/// <summary>
/// ExportSelectionWindow.xaml 的交互逻辑
/// </summary>
public partial class ExportSelectionWindow : Window
{
    private ObservableCollection<PacketGroupL0> packetGroups;
    public ExportSelectionWindow(ObservableCollection<PacketGroupL0> p)
    {
        InitializeComponent();
        packetGroups = p;
        this.PacketGroupList.DataContext = packetGroups;
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        Window window = this.Owner;
        if (window != null)
        {
            window.Activate();
        }
    }

    private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListBoxItem)sender).IsSelected = true;
    }

    /// <summary>
    /// 全选
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
    {
        if (this.packetGroups == null)
        {
            return;
        }
        for (int i = 0; i < this.packetGroups.Count; i++)
        {
            CheckBox checkBox;
            // Index i is applied to both Items and packetGroups, so this relies on the list
            // showing the bound collection in the same order.
            ListBoxItem item = (ListBoxItem)this.PacketGroupList.ItemContainerGenerator.ContainerFromItem(this.PacketGroupList.Items[i]);
            checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>(item);
            if (checkBox != null)
            {
                checkBox.IsChecked = this.SelectAllCheckBox.IsChecked;
            }
        }
    }

    /// <summary>
    /// 取消全选
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ItemCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        this.SelectAllCheckBox.IsChecked = false;
    }

    private void ItemCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        if (this.packetGroups == null)
        {
            return;
        }
        for (int i = 0; i < this.packetGroups.Count; i++)
        {
            CheckBox checkBox;
            ListBoxItem item = (ListBoxItem)this.PacketGroupList.ItemContainerGenerator.ContainerFromItem(this.PacketGroupList.Items[i]);
            checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>(item);
            if (checkBox != null)
            {
                // IsChecked is nullable; only an explicit false stops the loop, so an
                // indeterminate box counts as checked.
                if (checkBox.IsChecked == false)
                {
                    return;
                }
            }
        }
        this.SelectAllCheckBox.IsChecked = true;
    }

    /// <summary>
    /// “export” 按钮被按下
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnApply_Click(object sender, RoutedEventArgs e)
    {
        string json;
        
        ObservableCollection<PacketGroupL0> selectedGroups = new ObservableCollection<PacketGroupL0>();
        // A null or false select-all state both fall through to per-row selection.
        if (this.SelectAllCheckBox.IsChecked == true)
        {
            // This hands over the original collection itself, and the empty one created above is
            // dropped.
            selectedGroups = this.packetGroups;
        }
        else if (this.packetGroups != null)
        {
            // 未全选时只导出选中的分组
            for (int i = 0; i < this.packetGroups.Count; i++)
            {
                CheckBox checkBox;
                ListBoxItem item = (ListBoxItem)this.PacketGroupList.ItemContainerGenerator.ContainerFromItem(this.PacketGroupList.Items[i]);

                checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>(item);
                if (checkBox != null)
                {
                    // Row i maps to packetGroups[i], so the exported groups keep list order; for
                    // example, checking rows 0 and 2 of three exports groups 0 and 2.
                    if (checkBox.IsChecked == true)
                    {
                        // 如果选中，则添加到新集合
                        selectedGroups.Add(this.packetGroups[i]);
                    }
                }
            }
        }

        // The JSON is built before the dialog, so a cancelled dialog discards it.
        json = Newtonsoft.Json.JsonConvert.SerializeObject(selectedGroups);

        // 保存文件
        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
        dialog.FileName = Module.dm<string>(1306754620);
        dialog.Filter = Module.dl<string>(1918300458);

        bool? result = dialog.ShowDialog();
        // ShowDialog returns a nullable bool; cancel or close gives false or null, and the window
        // stays open.
        if (result == true)
        {
            string filePath = dialog.FileName;
            // CreateText replaces any existing file at the chosen path. A failed write closes the
            // file, says why and keeps the window open.
            try
            {
                using (StreamWriter writer = System.IO.File.CreateText(filePath))
                {
                    writer.Write(json);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
                return;
            }
            // Reached only after a successful write.
            this.Close();
        }
    }
}
