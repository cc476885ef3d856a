using System;
using System.Windows;
using publicType;

public partial class PacketReceiveLogWindow : Window {
    private PacketRecvL1 MyPacketRecvL1;
    public PacketReceiveLogWindow(PacketRecvL1 packetRecv) {
        InitializeComponent();
        MyPacketRecvL1 = packetRecv;
    }
    /// <summary>
    /// Clears LostCheck on the watched packet when the log window goes away; a null packet is
    /// skipped.
    /// </summary>
    private void myWindow_Closed(object sender, EventArgs e) {
        if (MyPacketRecvL1 != null) {
            MyPacketRecvL1.LostCheck = false;
        }
        // Brings the owner back to the front so focus does not fall to another application.
        Window OwnerWindow = this.Owner;
        if (OwnerWindow != null) {
            OwnerWindow.Activate();
        }
    }

    /// <summary>
    /// Safe to call from any thread: BeginInvoke queues the append and scroll without waiting for
    /// the UI thread.
    /// </summary>
    public void AppendLog(string LogMsg) {
        // 使用 Dispatcher 执行 UI 更新
        this.Dispatcher.BeginInvoke(new Action(() => {
            logEditor.AppendText(LogMsg + "\n");
            logEditor.ScrollToEnd(); // 自动滚动到底部
        }));
    }

    private void myWindow_Loaded(object sender, RoutedEventArgs e) {
        AppendLog("#{#[]#}#");
        AppendLog("#{#[#{#");
        AppendLog("");
        // Timestamp is built from two separate Now reads, so the milliseconds can belong to a
        // later second than the rest.
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("d3") + "|comreg|";
        line = line + "PacketRecv1 触发警告，命令ID 出现频率超过设定次数。";
        AppendLog(line);
    }

    public void SetStatusText(string text) {
        // 使用 Dispatcher 执行 UI 更新
        this.Dispatcher.BeginInvoke(new Action(() => {
            statusText.Text = text;
        }));
    }
}
