/*
 * Two user controls turn clicks into data updates and notifications. HexFieldEditor2 reads the
 * checkbox of each switch item and builds one byte per item, the On byte if checked and the Off
 * byte otherwise. It stores that array back into its HexFieldContentL2 and then raises PacketSent
 * with the Packet field. SelectionEditor makes the clicked button's data item the selector's
 * selection and raises Selected with its Packet field. The static helpers only forward to the
 * matching WPF members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using publicType;

public partial class HexFieldEditor2 : UserControl
{
    public delegate void PacketHandler(PacketSendL1 packet);

    public PacketSendL1 Packet;
    private HexFieldContentL2 hexFieldContentL2;
    private int byteCount = 1;

    public HexFieldEditor2(HexFieldContentL2 hexFieldContentL2, int byteCount = 1)
    {
        InitializeComponent();

        this.hexFieldContentL2 = hexFieldContentL2;
        this.byteCount = byteCount;
    }

    private void OnSwitchClick(object sender, RoutedEventArgs e)
    {
        // Without a switch definition there are no On and Off bytes to write, so the click changes
        // nothing.
        if (hexFieldContentL2 == null || hexFieldContentL2.CreateControl == null || hexFieldContentL2.CreateControl.Switch == null) return;

        // Bytes are collected in display order and reversed before storing unless both byte-order
        // flags are true, which undoes the reversal HexByteOrderConverter applies for display.
        List<byte> bytes = new List<byte>();

        byte on = hexFieldContentL2.CreateControl.Switch.On;
        byte off = hexFieldContentL2.CreateControl.Switch.Off;

        // An item whose container yields no checkbox adds no byte, so HexData can end up shorter
        // than the item list.
        for (var index = 0; index < GetItemCount(GetItems(SwitchItems)); index++)
        {
            var checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>(GetContainerFromIndex(GetItemContainerGenerator(SwitchItems), index));

            if (checkBox != null)
            {
                bytes.Add(GetIsChecked(checkBox) == true ? on : off);
            }
        }

        // 更新來源資料
        hexFieldContentL2.HexData = hexFieldContentL2.HasBigEndian && hexFieldContentL2.IsBigEndian ? bytes.ToArray() : bytes.ToArray().Reverse().ToArray();

        // A null sender stores the new data without raising PacketSent.
        if (PacketSent != null && sender != null)
        {
            PacketSent(Packet);
        }
    }

    public event PacketHandler PacketSent;

    internal static ItemContainerGenerator GetItemContainerGenerator(ItemsControl b)
    {
        return b.ItemContainerGenerator;
    }

    internal static DependencyObject GetContainerFromIndex(ItemContainerGenerator b, int index)
    {
        return b.ContainerFromIndex(index);
    }

    internal static bool? GetIsChecked(ToggleButton by)
    {
        return by.IsChecked;
    }

    internal static ItemCollection GetItems(ItemsControl b)
    {
        return b.Items;
    }

    internal static int GetItemCount(CollectionView b)
    {
        return b.Count;
    }

}

public partial class SelectionEditor : UserControl
{
    public delegate void SelectionHandler(PacketSendL1 packet);
    public PacketSendL1 Packet;
    private int byteCount = 1;
    public SelectionEditor(int byteCount = 1)
    {
        InitializeComponent();
        this.byteCount = byteCount;
    }

    private void OnValueButtonClick(object sender, RoutedEventArgs e)
    {
        if (!(GetOriginalSource(e) is Button button))
        {
            return;
        }
        if (GetDataContext(button) is ValueNameClass selectedItem)
        {
            // sender is cast directly, so this handler must be attached to a Selector;
            // OriginalSource gives the actual button clicked inside it.
            SetSelectedItem((Selector)sender, selectedItem);
            if (Selected != null)
            {
                Selected(Packet);
            }
        }
    }

    public event SelectionHandler Selected;

    internal static object GetOriginalSource(RoutedEventArgs b)
    {
        return b.OriginalSource;
    }

    internal static object GetDataContext(FrameworkElement b)
    {
        return b.DataContext;
    }

    internal static void SetSelectedItem(Selector b, object combox)
    {
        b.SelectedItem = combox;
    }

}
