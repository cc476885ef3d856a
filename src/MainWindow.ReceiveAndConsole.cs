/*
 * Receives serial-port data on the port's event thread, stamps each read with the gap since the
 * previous one, queues it for a background consumer and feeds it to the registered hex and text
 * packet parsers under their list locks. ProcessReceiveQueue, woken by DataReadyEvent, drains that
 * queue either to an attached console or into QueueReceivedBytes under sendLock. The console
 * handlers create or reuse a console window, turn off cyclic sending and hex modes, close the
 * other windows and start an input thread, and SendEscapeAndHide hides the console again. The
 * remaining handlers reset counters, change the history layout and load, copy, add or remove
 * packet groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.IO;
using publicType;
using System.Runtime.CompilerServices;

/// <summary>
/// COMServerWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
{
    #region 控制台管理

    private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        // While the window is closing the handler reads nothing, so any buffered bytes stay in the
        // port; IsRunning is true only while a read is being handled.
        if (IsClosing)
        {
            IsRunning = false;
            return;
        }

        IsRunning = true;
        // The stopwatch measures the time since the previous data event and then restarts, so
        // events 5 ms apart give a block Weight of 5.
        stopwatch.Stop();
        double ms = stopwatch.Elapsed.TotalMilliseconds;
        stopwatch.Reset();
        stopwatch.Start();

        byte[] txmessage = null;
        bool hasText = true;

        #region 接收到数据
        if (State.isHexReveive)
        {
            // BytesToRead is sampled once, so bytes that arrive after it are left for the next
            // event.
            txmessage = new byte[serialPort.BytesToRead];
            serialPort.Read(txmessage, 0, txmessage.Length);
        }
        else
        {
            string rxmessage_string = serialPort.ReadExisting();
            txmessage = AppHelper.StringToBytes(rxmessage_string);
            // Each text-mode read restarts DrainTimer as a one-shot 1000 ms timer (period -1), so
            // DrainSerialPort runs only after a full second with no text-mode read.
            DrainTimer.Change(-1, -1);
            DrainTimer.Change(1000, -1);
            // An empty read sets hasText to false, so nothing is counted, queued or parsed.
            hasText = !(rxmessage_string == "");
        }
        #endregion

        if (hasText && txmessage != null && txmessage.Length != 0)
        {
            State.RxCntFast += (uint)txmessage.Length;

            MeasuredBlock data = default(MeasuredBlock);
            data.Weight = ms;
            data.Buffer = txmessage;
            // The block is queued before the parsers run so display order follows arrival order.
            // DataReadyEvent at the end wakes ProcessReceiveQueue.
            ReceivedBlocks.Enqueue(data);

            // The list is locked through a local copy of the field, and lockTaken ensures Exit
            // runs only if Enter succeeded.
            List<PacketRecvL1Wrapper> safeRefList0 = HexRecvWrappers;
            bool lockTtaken0 = false;
            try
            {
                System.Threading.Monitor.Enter(safeRefList0, ref lockTtaken0);
                if (State.RecvHexParse)
                {
                    foreach (var item in HexRecvWrappers)
                    {
                        item.DataIn(txmessage);
                    }
                }
            }
            finally
            {
                if (lockTtaken0) System.Threading.Monitor.Exit(safeRefList0);
            }

            List<PacketRecvTxtL1Wrapper> safeRefList1 = TextPacketQueue;
            bool lockTtaken1 = false;
            try
            {
                System.Threading.Monitor.Enter(safeRefList1, ref lockTtaken1);
                if (State.RecvTxtParse)
                {
                    foreach (var item in TextPacketQueue)
                    {
                        // Each text parser gets its own string converted from the same bytes.
                        item.DataIn(AppHelper.BytesToString(txmessage));
                    }
                }
            }
            finally
            {
                if (lockTtaken1) System.Threading.Monitor.Exit(safeRefList1);
            }

            // The consumer is woken only after the block has been queued and both parser passes
            // are done.
            DataReadyEvent.Set();
        }

        IsRunning = false;
        // With a non-zero RunMode the event thread sleeps 1 ms before it returns.
        if ((int)AppHelper.RunMode != 0)
        {
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Timer callback: it stops the timer, adds the bytes still waiting in the port to RxCnt and
    /// discards them; any exception, such as one from a port closed between the check and the
    /// discard, is swallowed.
    /// </summary>
    private void DrainSerialPort(object b)
    {
        DrainTimer.Change(-1, -1);
        try
        {
            if (serialPort.IsOpen)
            {
                State.RxCnt += (uint)serialPort.BytesToRead;
                serialPort.DiscardInBuffer();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Endless consumer loop: resetting the event before draining means a Set that arrives during
    /// the drain leaves it signalled, so the next WaitOne returns at once and the new block is not
    /// missed.
    /// </summary>
    private void ProcessReceiveQueue()
    {
        MeasuredBlock transReceivedata = default(MeasuredBlock);
        while (true)
        {
            DataReadyEvent.WaitOne();
            DataReadyEvent.Reset();

            while (ReceivedBlocks.Count != 0)
            {
                transReceivedata = ReceivedBlocks.Dequeue();
                // A block with no buffer is skipped without updating LastBlockWireMs.
                if (transReceivedata.Buffer == null)
                {
                    continue;
                }

                if (IsConsoleAttached)
                {
                    Console.Write(AppHelper.BytesToString(transReceivedata.Buffer));
                }
                else
                {
                    object safeRefList0 = sendLock;
                    bool lockTaken0 = false;
                    try
                    {
                        Monitor.Enter(safeRefList0, ref lockTaken0);
                        // The flag is true when the gap before this block was longer than the
                        // previous block's time on the wire; at 115200 baud a 64-byte block takes
                        // about 5.56 ms, so a following block with Weight 8 gives true.
                        QueueReceivedBytes(transReceivedata.Buffer, true, transReceivedata.Weight > LastBlockWireMs);
                    }
                    finally
                    {
                        if (lockTaken0) Monitor.Exit(safeRefList0);
                    }
                }

                // Assumes 10 bits per byte: at 9600 baud the integer 9600/10 is 960 bytes/s, so 96
                // bytes take 100 ms; a baud rate below 10 makes the divisor 0 and the result
                // infinity.
                LastBlockWireMs = (double)(1000 * transReceivedata.Buffer.Length) / (double)(serialPort.BaudRate / 10);
            }
        }
    }

    #endregion

    #region 控制台控制

    private void OnLeaveConsoleClick(object sender, RoutedEventArgs e)
    {
        if (IsConsoleAttached)
        {
            SendEscapeAndHide();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnConsoleClick(object sender, RoutedEventArgs e)
    {
        // The input-loop context is built before the attached check, so a second click while
        // attached simply discards it.
        ConsoleThreadContext context = new ConsoleThreadContext();
        context.Terminal = this;

        if (IsConsoleAttached)
        {
            return;
        }

        // The console is placed at the main window's top-left corner; flag 1 (SWP_NOSIZE) keeps
        // its current size, so the zero width and height are ignored.
        int cmdWindow_X = (int)System.Windows.Application.Current.MainWindow.Left;
        int cmdWindow_Y = (int)System.Windows.Application.Current.MainWindow.Top;

        nint cmdWindow = GetConsoleWindow();//窗口指针
        try
        {
            if (cmdWindow != 0)
            {
                //cmd已创建
                SetWindowPos(cmdWindow, 0, cmdWindow_X, cmdWindow_Y, 0, 0, 1);
            }
            else
            {
                // If no console can be allocated, a message is shown and nothing else changes.
                if (!AllocConsole())
                {
                    //cmd创建失败
                    ShowMessage(Module.dq<string>(-80030443), Module.dm<string>(897486158));
                    return;
                }

                //cmd创建
                AttachConsole(-1);
                cmdWindow = GetConsoleWindow();

                SetWindowPos(cmdWindow, 0, cmdWindow_X, cmdWindow_Y, 0, 0, 1);

                // Virtual terminal processing lets escape sequences written to stdout be
                // interpreted, and TreatControlCAsInput makes Ctrl+C a key press instead of ending
                // the process.
                IntPtr hOut = GetStdHandle(StdOutputHandleId);
                GetConsoleMode(hOut, out var mode);
                mode |= EnableVirtualTerminalProcessing;
                SetConsoleMode(hOut, mode);
                Console.TreatControlCAsInput = true;
            }

            ShowWindow(cmdWindow, ShowNormal);

            // While the console is shown, cyclic sending and both hex modes are turned off, so
            // received data takes the text path.
            if (State.CycleSend)
                State.CycleSend = false;

            if (State.CycleComboSend)
                State.CycleComboSend = false;

            if (State.isHexReveive)
                State.isHexReveive = false;

            if (State.RecvHexParse)
                State.RecvHexParse = false;

            Console.WriteLine(Module.dr<string>(734016719));
            Console.WriteLine(Module.dr<string>(-1508011631));
            // From here on ProcessReceiveQueue writes received text to the console instead of
            // queueing it.
            IsConsoleAttached = true;

            // Every window other than the main window is closed.
            foreach (Window window in System.Windows.Application.Current.Windows)
            {
                if ((object)window != (object)System.Windows.Application.Current.MainWindow)
                {
                    window.Close();
                }
            }

            Console.Title = Module.dq<string>(-746853684);

            SetCycleUi(true);
            // The input loop runs on its own thread, starting from an empty key.
            context.KeyInfo = default(ConsoleKeyInfo);
            new Thread(new ThreadStart(context.RunInputLoop)).Start();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Posts WM_KEYDOWN (0x0100) with the Escape key (27) to the console, waits 10 ms, clears it
    /// and hides it with SW_HIDE; the console stays allocated, so a later OnConsoleClick only
    /// repositions and shows it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SendEscapeAndHide()
    {
        Console.Title = Module.dn<string>(-2106343220);

        nint getConsoleHwnd = GetConsoleWindow();
        if (getConsoleHwnd == 0)
        {
            return;
        }

        PostMessage(getConsoleHwnd, 0x0100, 27, 0);
        Thread.Sleep(10);
        try
        {
            Console.Clear();
        }
        catch { }

        ShowWindow(getConsoleHwnd, 0);
        IsConsoleAttached = false;
        SetCycleUi(false);
    }

    /// <summary>
    /// The UI change is queued on the dispatcher asynchronously, so this can be called from threads
    /// other than the UI thread.
    /// </summary>
    private void SetCycleUi(bool b)
    {
        UiInvokeContext context = new UiInvokeContext();
        context.Owner = this;
        context.UseAlternate = b;
        this.Dispatcher.BeginInvoke(new Action(context.Run));
    }
    #endregion

    /// <summary>
    /// Pushes the filter box's current text into its bound source without waiting for the binding's
    /// own update trigger.
    /// </summary>
    private void OnUpdateInputClick(object sender, RoutedEventArgs e)
    {
        FilterBox.Focus();
        FilterBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
    }

    /// <summary>
    /// The flush, log clear and error reset run together inside ParseLock, as one step for any
    /// other code that takes that lock.
    /// </summary>
    private void OnResetCountersClick(object sender, RoutedEventArgs e)
    {
        State.RxCnt = 0;
        State.RxCntFast = 0;
        State.TxCnt = 0;

        lock (ParseLock)
        {
            FlushPendingText(null);
            logEditor.Clear();
            ErrorCount = 0;
        }
    }

    /// <summary>
    /// Resets only the receive counters.
    /// </summary>
    private void OnResetFastCountClick(object sender, RoutedEventArgs e)
    {
        State.RxCnt = 0;
        State.RxCntFast = 0;
    }

    private void OnResetTxCountClick(object sender, RoutedEventArgs e)
    {
        State.TxCnt = 0;
    }

    /// <summary>
    /// Resets all three counters but, unlike the button handler, leaves the log and error count
    /// untouched.
    /// </summary>
    private void OnMouseResetCounters(object sender, MouseButtonEventArgs e)
    {
        State.RxCnt = 0;
        State.RxCntFast = 0;
        State.TxCnt = 0;
    }

    private void OnListViewItemClick(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    private void OnListBoxItemClick(object sender, RoutedEventArgs e)
    {
        ((ListBoxItem)sender).IsSelected = true;
    }

    /// <summary>
    /// Both rows get equal star heights, so the history area is split in half.
    /// </summary>
    private void OnShowSplitClick(object sender, RoutedEventArgs e)
    {
        (HistoryGrid.RowDefinitions[0]).Height = new GridLength(1, GridUnitType.Star);
        (HistoryGrid.RowDefinitions[1]).Height = new GridLength(1, GridUnitType.Star);
    }

    /// <summary>
    /// The second row gets zero star height and the first takes all the space.
    /// </summary>
    private void OnHideSplitClick(object sender, RoutedEventArgs e)
    {
        (HistoryGrid.RowDefinitions[0]).Height = new GridLength(1, GridUnitType.Star);
        (HistoryGrid.RowDefinitions[1]).Height = new GridLength(0, GridUnitType.Star);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLoadGroupsClick(object sender, RoutedEventArgs e)
    {
        // 创建 OpenFileDialog
        System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Filter = @"数据包功能集(*.nstylecfg)|*.nstylecfg|" + @"jsonFile (*.json)|*.json|" + @"所有文件|*.*";

        if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }
        // FileShare.ReadWrite lets a file that another process still has open for writing be read;
        // errors while opening or reading are not caught here.
        FileStream fs = File.Open(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        StreamReader st_reader = new StreamReader(fs);
        string tempstring = st_reader.ReadToEnd();
        st_reader.Close();
        fs.Close();

        ObservableCollection<PacketGroupL0> tempData = null;
        try
        {
            tempData = JsonConvert.DeserializeObject<ObservableCollection<PacketGroupL0>>(tempstring);
        }
        catch (Exception)
        {
            // A file that is not a packet group list gets the same message as a null result.
        }

        if (tempData == null)
        {
            ShowMessage("不是适用的数据包功能集!", "错误");
            return;
        }

        // A file that holds an empty list is rejected with its own message.
        if (tempData.Count == 0)
        {
            ShowMessage(Module.dp<string>(1951745340), Module.dn<string>(587346582));
            return;
        }

        // The picker works on the same collection, and groups are appended only if it returns
        // true.
        PacketPickerWindow picker = new PacketPickerWindow(tempData);
        picker.Owner = this;
        if (picker.ShowDialog() != true)
        {
            return;
        }

        foreach (var item in tempData)
        {
            packetGroups.Add(item);
        }

        // Selects the last combo-box entry once the appended groups appear there.
        State.GroupSelectIndex = GroupComboBox.Items.Count - 1;
    }


    private void OnExportGroupsClick(object sender, RoutedEventArgs e)
    {
        // Modal export dialog over the live group collection.
        PacketSelectionWindow Window = new PacketSelectionWindow(packetGroups);
        Window.Owner = this;
        Window.ShowDialog();
    }

    private void OnAddGroupClick(object sender, RoutedEventArgs e)
    {
        // A new empty group is appended and selected at once.
        PacketGroupL0 group = new PacketGroupL0();
        packetGroups.Add(group);
        GroupComboBox.SelectedItem = group;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCopyGroupClick(object sender, RoutedEventArgs e)
    {
        var index = GroupComboBox.SelectedIndex;
        if (GroupComboBox.SelectedIndex == -1)
        {
            AppendLog(Module.dp<string>(-927688339));
            return;
        }

        // The JSON round trip makes a deep copy that shares no objects with the original; only
        // members the serializer writes are carried over.
        PacketGroupL0 temp = JsonConvert.DeserializeObject<PacketGroupL0>
            (JsonConvert.SerializeObject(packetGroups[index]));


        temp.GroupName = temp.GroupName + "_copy";
        // The copy goes right after its source, so copying group "A" at index 2 puts "A_copy" at
        // index 3.
        packetGroups.Insert(index + 1, temp);
        GroupComboBox.SelectedItem = temp;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnRemoveGroupClick(object sender, RoutedEventArgs e)
    {
        // With no selection a message is logged and nothing is removed.
        var index = GroupComboBox.SelectedIndex;
        if (GroupComboBox.SelectedIndex == -1)
        {
            AppendLog(Module.dp<string>(-927688339));
            return;
        }
        packetGroups.RemoveAt(index);
    }
}
