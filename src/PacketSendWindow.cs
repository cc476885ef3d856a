/*
 * Lets the user rename a PacketSendL1. The constructor copies its current name into the text box.
 * OK or Enter writes the box text back to that object, and Cancel or closing the window leaves the
 * name unchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using publicType;

public partial class PacketSendWindow : Window {
    private PacketSendL1 MyPacketSendL1;
    public PacketSendWindow(PacketSendL1 packetSend) {
        InitializeComponent();
        MyPacketSendL1 = packetSend;
        packetNameBox.Text = packetSend.PacketName;
        // Selecting all text lets typing overwrite the old name.
        packetNameBox.Focus();
        packetNameBox.SelectAll();
    }

    // 确认按钮点击事件
    private void OkButton_Click(object sender, RoutedEventArgs e) {
        if (MyPacketSendL1 != null) {
            // The text is saved as typed, with no trimming and no check for an empty name.
            MyPacketSendL1.PacketName = packetNameBox.Text;
        }
        this.Close();
    }

    // 取消按钮点击事件
    private void CancelButton_Click(object sender, RoutedEventArgs e) {
        this.Close();
    }

    // 处理文本框键盘事件
    private void packetNameBox_PreviewKeyDown(object sender, KeyEventArgs e) {
        // Enter reuses the OK handler, so both paths save the name the same way.
        if (e.Key == Key.Return) {
            // 模拟点击"确定"按钮
            OkButton_Click(null, null);
            // 可选：阻止回车键产生的提示音
            e.Handled = true;
        }
    }

    /// <summary>
    /// Gives focus back to the owner window after this window closes.
    /// </summary>
    void myWindow_Closed(object sender, EventArgs e) {
        Window OwnerWindow = this.Owner;
        if (OwnerWindow != null) {
            OwnerWindow.Activate();
        }
    }
}
