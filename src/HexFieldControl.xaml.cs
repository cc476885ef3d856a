/*
 * Code-behind for a control that shows a hex field as a list of checkboxes and, on each checkbox
 * click, rebuilds the field's bytes from every checkbox's state. The field and the starting
 * location come in through the constructor. The click handler reads the field's switch settings,
 * writes the rebuilt bytes back into the field, and then raises PacketSent with SentPacket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using publicType;

public partial class HexFieldControl : UserControl {
    public PacketSendL1 SentPacket;
    HexFieldContentL2 HexField;
    private int CurrentLocation=1;
    public delegate void PacketSendHandler(PacketSendL1 packet);
    public event PacketSendHandler PacketSent;
    public HexFieldControl(HexFieldContentL2 hexField, int currentLocation = 1) {
        InitializeComponent();
        HexField = hexField;
        CurrentLocation = currentLocation;
        
    }
    /// <summary>
    /// Returns without change when the field, its CreateControl or its Switch is null, because the
    /// On and Off byte values come from there.
    /// </summary>
    private void CheckBox_Click(object sender, RoutedEventArgs e) {
        if (HexField == null) {
            return;
        }
        if (HexField.CreateControl == null) {
            return;
        }
        if (HexField.CreateControl.Switch == null) {
            return;
        }

        List<byte> bytes = new List<byte>();
        byte On = HexField.CreateControl.Switch.On;
        byte Off = HexField.CreateControl.Switch.Off;
        // Each item's container is searched for its first CheckBox, giving one byte per item.
        // Items with no CheckBox found, such as a container not yet generated, are skipped, so the
        // array can be shorter than the item count.
        for (var i = 0; i < HexMessageBox.Items.Count; i++) {
            CheckBox box = ImageTreeFinder.FindFirstDescendant<CheckBox>(HexMessageBox.ItemContainerGenerator.ContainerFromIndex(i));
            if (box == null) {
                continue;
            }
            bytes.Add(box.IsChecked == true ? On : Off);
        }

        // Bytes stay in item order only when HasBigEndian and IsBigEndian are both true; otherwise
        // they are reversed. Items checked, unchecked give {On, Off} or {Off, On}.
        HexField.HexData = HexField.HasBigEndian && HexField.IsBigEndian? bytes.ToArray() : bytes.ToArray().Reverse().ToArray();
        

        // A null sender updates HexData without raising the event.
        if (PacketSent != null && sender != null) {
            PacketSent(this.SentPacket);
        }
    }
}
