/*
 * Keeps the PacketList of serial-port entries in step with the port names the system reports, and
 * handles the main window's packet buttons and its load, closing and closed events.
 * RebuildPortList adds entries for listed ports that no existing entry matches and inserts them in
 * order of port number, while SyncPortEntries removes entries whose port has disappeared and
 * clears the open state if the port in use is among them. Both hand UI work to the dispatcher.
 * packetGroups is read from a JSON file when the window loads and written back when it is closed,
 * after which the process is ended.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using static System.Windows.WindowState;
using static Newtonsoft.Json.JsonConvert;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Builds a LineBatch of port names, collects those that no PacketList entry matches through
    /// BatchCursor.Matches, and inserts a new ComDeviceInfo for each one that FindDeviceName
    /// resolves.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RebuildPortList()
    {
        LineBatch batch = new LineBatch();
        batch.Owner = this;
        // Duplicates are dropped. A name is kept only if it is longer than three characters, its
        // first three characters equal a fixed prefix ignoring case, and the rest parses as a
        // decimal.
        List<string> portNames = SerialPort.GetPortNames().ToList();
        portNames = portNames.Distinct().ToList();
        // Walking backwards lets RemoveAt delete an item without shifting the items still to be
        // visited.
        for (int i = portNames.Count - 1; i >= 0; i--)
        {
            string portName = portNames[i];
            if (portName.Length > 3)
            {
                if (!string.Equals(portName.Substring(0, 3), "", StringComparison.CurrentCultureIgnoreCase))
                {
                    portNames.RemoveAt(i);
                }
                else if (!decimal.TryParse(portName.Remove(0, 3), out decimal _))
                {
                    portNames.RemoveAt(i);
                }
            }
            else
            {
                portNames.RemoveAt(i);
            }
        }
        batch.Names = portNames.ToArray();

        List<string> allNames = new List<string>();
        List<string> newEntries = new List<string>();
        BatchCursor cursor = new BatchCursor();
        cursor.Context = batch;
        for (cursor.Index = 0; cursor.Index < cursor.Context.Names.Length; cursor.Index++)
        {
            allNames.Add(cursor.Context.Names[cursor.Index]);
            // Ports already represented in PacketList are skipped, so repeated calls do not add
            // duplicate entries.
            if (!PacketList.Any(cursor.Matches))
            {
                string deviceName = FindDeviceName(cursor.Context.Names[cursor.Index]);
                if (deviceName != null)
                {
                    newEntries.Add(deviceName);
                }
            }
        }
        batch.Names = allNames.ToArray();

        foreach (string entry in newEntries)
        {
            InsertTask task = new InsertTask();
            task.Context = batch;
            int portNumber = ExtractPortNumber(entry);
            task.Index = 0;
            // The index ends one past the last entry with a smaller Num, which keeps an ordered
            // list ordered. For example, with Nums 1, 3, 7 and port number 5, the index becomes 1,
            // then 2, and stays 2, giving 1, 3, 5, 7. An empty list inserts at 0.
            if (PacketList.Count > 0)
            {
                for (int i = 0; i < PacketList.Count; i++)
                {
                    if (portNumber > PacketList[i].Num)
                    {
                        task.Index = i + 1;
                    }
                }
            }
            PacketList.Insert(task.Index, new ComDeviceInfo() { COM = ExtractPortName(entry), Num = ExtractPortNumber(entry) });
            // Dispatcher.Invoke runs the step on the UI thread and blocks until it finishes.
            Dispatcher.Invoke(new Action(task.SelectFirstAndOpen));
        }
    }

    /// <summary>
    /// Applies the same name filter as RebuildPortList, then removes PacketList entries whose port
    /// is no longer reported and tidies up if the open port is one of them.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SyncPortEntries()
    {
        List<string> portNames = SerialPort.GetPortNames().ToList();
        portNames = portNames.Distinct().ToList();
        for (int i = portNames.Count - 1; i >= 0; i--)
        {
            string portName = portNames[i];
            if (portName.Length > 3)
            {
                if (!string.Equals(portName.Substring(0, 3), "", StringComparison.CurrentCultureIgnoreCase))
                {
                    portNames.RemoveAt(i);
                }
                else if (!decimal.TryParse(portName.Remove(0, 3), out decimal _))
                {
                    portNames.RemoveAt(i);
                }
            }
            else
            {
                portNames.RemoveAt(i);
            }
        }
        string[] ports = portNames.ToArray();

        List<string> knownPorts = new List<string>();
        // Only ports for which FindDeviceName returns a name count as present.
        for (int i = 0; i < ports.Length; i++)
        {
            if (FindDeviceName(ports[i]) != null)
            {
                knownPorts.Add(ports[i]);
            }
        }
        ports = knownPorts.ToArray();

        // With no ports left, every entry goes. If a port was open, the open state is cleared and
        // the console is told to escape and hide when attached.
        if (ports.Length == 0)
        {
            PacketList.Clear();
            if (State.OpenStatus)
            {
                Dispatcher.Invoke(new Action(ClearOpenStatus));
                AppendLog("");
                if (IsConsoleAttached)
                {
                    SendEscapeAndHide();
                }
            }
        }
        else
        {
            // Iterates backwards because entries are removed inside the loop.
            for (int i = PacketList.Count - 1; i >= 0; i--)
            {
                // The entry's COM text is reduced to a key that can be compared with the filtered
                // port names.
                string portKey = ExtractPortKey(PacketList[i].COM);
                bool found = false;
                for (int j = 0; j < ports.Length; j++)
                {
                    if (portKey == ports[j])
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Only the entry matching the currently open serialPort triggers the
                    // close-out. Other missing entries are simply removed.
                    if (State.OpenStatus && portKey == serialPort.PortName)
                    {
                        Dispatcher.Invoke(new Action(ClearOpenStatusAgain));
                        AppendLog("");
                        if (IsConsoleAttached)
                        {
                            SendEscapeAndHide();
                        }
                    }
                    PacketList.Remove(PacketList[i]);
                }
            }
        }
        // Refreshes the combo box selection whichever branch ran.
        Dispatcher.Invoke(new Action(SelectPortFromCombo));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string ExtractPortName(string entry)
    {
        return string.Concat(string.Concat(entry.Replace("", ""), ""), entry.Replace("", ""));
    }

    /// <summary>
    /// Takes the first match of a fixed pattern. int.Parse throws if the resulting text is not an
    /// integer, so callers rely on the entry containing a number.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private int ExtractPortNumber(string entry)
    {
        Match match = new Regex("").Match(entry);
        string number = "";
        if (match.Success)
        {
            number = match.Value;
        }
        return int.Parse(number.Replace("", ""));
    }

    /// <summary>
    /// Uppercases the entry before matching so the key's case does not depend on how COM was
    /// written. Returns an empty string when the pattern finds nothing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string ExtractPortKey(string entry)
    {
        Match match = new Regex("").Match(entry.ToUpper());
        if (!match.Success)
        {
            return "";
        }
        return match.Value;
    }

    /// <summary>
    /// The clicked button's DataContext is the packet. A window opens only while the packet's
    /// IsWinShow is false.
    /// </summary>
    private void OnPacketSendClick(object sender, RoutedEventArgs e)
    {
        publicType.PacketSendL1 packet = (publicType.PacketSendL1)(sender as Button).DataContext;
        if (!packet.IsWinShow)
        {
            // The packet is passed by reference to the send window's constructor.
            PacketSendWindow packetWindow = new PacketSendWindow(ref packet);
            packetWindow.Owner = this;
            packetWindow.Show();
        }
    }

    private void OnPacketRecvClick(object sender, RoutedEventArgs e)
    {
        publicType.PacketRecvL1 packet = (publicType.PacketRecvL1)(sender as Button).DataContext;
        if (!packet.IsWinShow)
        {
            PacketRecvWindow packetWindow = new PacketRecvWindow(packet);
            packetWindow.Owner = this;
            packetWindow.Show();
        }
    }

    private void OnPacketRecvTextClick(object sender, RoutedEventArgs e)
    {
        publicType.PacketRecvTxtL1 packet = (publicType.PacketRecvTxtL1)(sender as Button).DataContext;
        if (!packet.IsWinShow)
        {
            PacketRecvTextWindow packetWindow = new PacketRecvTextWindow(packet);
            packetWindow.Owner = this;
            packetWindow.Show();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnOpenDataFolderClick(object sender, RoutedEventArgs e)
    {
        try
        {
            Process.Start("");
        }
        catch
        { }
    }

    /// <summary>
    /// Brings every open AboutWindow to the front in normal state. A new one is created only when
    /// none exists.
    /// </summary>
    private void ShowAboutWindow(object sender, RoutedEventArgs e)
    {
        bool found = false;
        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(AboutWindow))
            {
                window.Activate();
                window.WindowState = WindowState.Normal;
                found = true;
            }
        }
        if (!found)
        {
            // A click passes false. A call with a null sender, as from code, passes true.
            if (sender != null)
            {
                ActiveProfile = new AboutWindow(this, false);
            }
            else
            {
                ActiveProfile = new AboutWindow(this, true);
            }
            ActiveProfile.Owner = this;
            ActiveProfile.Show();
        }
    }

    //保存窗口位置
    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        // RestoreBounds gives the normal-state size even when the window is maximized, so the
        // saved size stays usable while the maximized flag is stored separately.
        State.WinWidth = RestoreBounds.Width;
        State.WinHeight = RestoreBounds.Height;
        if (WindowState == Maximized)
        {
            State.IsMaxState = true;
        }
        else
        {
            State.IsMaxState = false;
        }
    }

    //强制串行化函数,用以在合适的时间点自动进行参数串行化
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWindowClosed(object sender, EventArgs e)
    {
        // Any failure while saving is ignored so that shutdown continues.
        try
        {
            //序列化
            string jSonString = SerializeObject(packetGroups);
            string settingDirectory = Environment.GetEnvironmentVariable("") + "";
            string settingFile = settingDirectory + "";
            if (!Directory.Exists(settingDirectory))
            {
                Directory.CreateDirectory(settingDirectory);
            }
            // FileMode.Create overwrites an existing settings file.
            var fs = new FileStream(settingFile, FileMode.Create);
            var sw = new StreamWriter(fs);
            sw.Write(jSonString);
            sw.Flush();
            sw.Close();
            fs.Close();
        }
        catch
        { }
        WindowHelper.bet(State);
        try
        {
            ReportUsage();
        }
        catch
        { }

        // Open WindowTabCurve windows are closed before the process is ended.
        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(publicType.WindowTabCurve))
            { window.Close(); }
        }

        // Killing the current process ends the application at this point.
        Process.GetCurrentProcess().Kill();
        FreeConsole();
    }

    //填充串口列表
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWindowLoaded(object sender, RoutedEventArgs e)
    {
        //DeSerializerObject
        try
        {
            // A missing or unreadable file lands in the empty catch and leaves packetGroups as it
            // was.
            using (var fs = new FileStream(Environment.GetEnvironmentVariable("") + "" + "", FileMode.Open))
            using (var sr = new StreamReader(fs))
            {
                var sqrString = sr.ReadToEnd();
                packetGroups = DeserializeObject<ObservableCollection<publicType.PacketGroupL0>>(sqrString);
            }
        }
        catch
        { }
        // Guarantees a collection for the bindings below even when loading failed or the JSON held
        // null.
        if (packetGroups == null)
        {
            packetGroups = new ObservableCollection<publicType.PacketGroupL0>();
        }
        // State becomes the data context before OnGroupChanged runs, and the groups are bound as
        // items afterwards.
        GroupComboBox.DataContext = State;
        OnGroupChanged(null, null);
        GroupComboBox.ItemsSource = packetGroups;
        // Starts the background port scanning. This is why the port methods use Dispatcher.Invoke.
        StartPortListThread();
        // The update check runs on its own thread so that loading does not block the UI.
        Thread updateThread = new Thread(TryApplyServerInfo);
        updateThread.Start();
    }
}
