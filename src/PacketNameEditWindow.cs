/*
 * Edits the name of either a PacketRecvL1 or a PacketRecvTxtL1. The constructor loads the name
 * from the first non-null object, and OK writes the box text back to that same object. If both
 * objects are given, only the PacketRecvL1 is read and written. If both are null, the box starts
 * empty and OK writes nothing. Cancel or closing the window leaves the name unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using publicType;

public partial class PacketNameEditWindow : Window {
    private PacketRecvL1 MyPacketRecvL1;
    private PacketRecvTxtL1 MyPacketRecvTxtL1;
    public PacketNameEditWindow(PacketRecvL1 packetRecv, PacketRecvTxtL1 packetRecvTxt) {
        InitializeComponent();
        MyPacketRecvL1 = packetRecv;
        MyPacketRecvTxtL1 = packetRecvTxt;
        if (packetRecv != null) {
            packetNameBox.Text = packetRecv.PacketName;
        } else if (packetRecvTxt != null) {
            packetNameBox.Text = packetRecvTxt.PacketName;
        }
        // Focusing and selecting all text means typing replaces the old name at once.
        packetNameBox.Focus();
        packetNameBox.SelectAll();
    }

    /// <summary>
    /// The text is stored as typed, including an empty string.
    /// </summary>
    private void OkButton_Click(object sender, RoutedEventArgs e) {
        if (MyPacketRecvL1 != null) {
            MyPacketRecvL1.PacketName = packetNameBox.Text;
        } else if (MyPacketRecvTxtL1 != null) {
            MyPacketRecvTxtL1.PacketName = packetNameBox.Text;
        }
        this.Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
        this.Close();
    }

    private void packetNameBox_PreviewKeyDown(object sender, KeyEventArgs e) {
        // Enter commits through the same path as the OK button; null arguments are fine because
        // OkButton_Click ignores them.
        if (e.Key == Key.Return) {
            // 模拟点击"确定"按钮
            OkButton_Click(null, null);
            // 可选：阻止回车键产生的提示音
            e.Handled = true;
        }
    }

    /// <summary>
    /// Returns activation to the owner window, if any.
    /// </summary>
    private void myWindow_Closed(object sender, EventArgs e) {
        Window OwnerWindow = this.Owner;
        if (OwnerWindow != null) {
            OwnerWindow.Activate();
        }
    }
}
