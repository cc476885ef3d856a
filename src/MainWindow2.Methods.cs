using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using publicType;

public partial class MainWindow2 : Window
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    static MainWindow2()
    {
        Devices = new List<PortEntry>();
        KeyEscapeSequences = new Dictionary<ConsoleKey, string>
        {
            {
                ConsoleKey.UpArrow,
                Module.dl<string>(1608286320)
            },
            {
                ConsoleKey.DownArrow,
                Module.dp<string>(-52647083)
            },
            {
                ConsoleKey.RightArrow,
                Module.dp<string>(-1743439713)
            },
            {
                ConsoleKey.LeftArrow,
                Module.dq<string>(-237066512)
            },
            {
                ConsoleKey.Home,
                Module.dn<string>(1962866956)
            },
            {
                ConsoleKey.End,
                Module.dn<string>(-1025665618)
            },
            {
                ConsoleKey.Insert,
                Module.dl<string>(788190540)
            },
            {
                ConsoleKey.Delete,
                Module.dq<string>(-725429496)
            },
            {
                ConsoleKey.PageUp,
                Module.dn<string>(1032095364)
            },
            {
                ConsoleKey.PageDown,
                Module.dn<string>(-1956437210)
            },
            {
                ConsoleKey.F1,
                Module.dp<string>(-1548332945)
            },
            {
                ConsoleKey.F2,
                Module.dl<string>(1984946731)
            },
            {
                ConsoleKey.F3,
                Module.dp<string>(1327784605)
            },
            {
                ConsoleKey.F4,
                Module.dp<string>(-1208404340)
            },
            {
                ConsoleKey.F5,
                Module.dq<string>(1202947550)
            },
            {
                ConsoleKey.F6,
                Module.dm<string>(2110141831)
            },
            {
                ConsoleKey.F7,
                Module.dl<string>(-1113264374)
            },
            {
                ConsoleKey.F8,
                Module.dn<string>(-1409714981)
            },
            {
                ConsoleKey.F9,
                Module.dm<string>(1446922170)
            },
            {
                ConsoleKey.F10,
                Module.dq<string>(2091911403)
            },
            {
                ConsoleKey.F11,
                Module.dp<string>(-1140418619)
            },
            {
                ConsoleKey.F12,
                Module.dn<string>(272382871)
            }
        };
    }

    /// <summary>
    /// Holds SessionHandle so this refresh cannot overlap with RunCycle or ParseItems, which take
    /// the same lock.
    /// </summary>
    private void CloseSession()
    {
        object value = SessionHandle;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            RefreshDevices();
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    /// <summary>
    /// Takes the same SessionHandle lock as CloseSession and ParseItems, so the port list is never
    /// rebuilt while another of them runs.
    /// </summary>
    private void RunCycle()
    {
        object value = SessionHandle;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            RebuildPortList();
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    /// <summary>
    /// Builds Devices from the system port names in ascending numeric order, then refreshes the UI
    /// items on the dispatcher. It runs under SessionHandle, and every early return still releases
    /// the lock in the finally block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseItems()
    {
        object value = SessionHandle;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            ItemsRefresher refresher = new ItemsRefresher();
            refresher.Owner = this;
            List<string> list;
            // If enumerating ports throws, the method returns and Devices keeps its previous
            // contents.
            try
            {
                list = GetSerialPortNames().ToList();
            }
            catch
            {
                return;
            }

            if (list == null)
                return;

            // Duplicate names are dropped first, so each port number appears only once in the
            // sorted result.
            list = list.Distinct().ToList();
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int idx = list.Count - 1; idx >= 0; idx--)
            {
                string text = list[idx];
                // A name is kept only if it is longer than three characters, its first three
                // characters match the expected prefix ignoring case, and the rest parses as a
                // decimal.
                if (GetStringLength(text) <= 3)
                    list.RemoveAt(idx);
                else if (!StringEqualsWithComparison(SubstringOf(text, 0, 3), Module.dq<string>(2118181035), StringComparison.CurrentCultureIgnoreCase))
                    list.RemoveAt(idx);
                else if (!decimal.TryParse(RemoveSubstring(text, 0, 3), out _))
                    list.RemoveAt(idx);
            }

            // From here on, Entries holds only the numeric part of each name, and array holds the
            // same values parsed.
            refresher.Entries = list.ToArray();
            decimal[] array = new decimal[refresher.Entries.Length];
            for (int idx = 0; idx < refresher.Entries.Length; idx++)
            {
                refresher.Entries[idx] = RemoveSubstring(refresher.Entries[idx], 0, 3);
                array[idx] = ParseDecimal(refresher.Entries[idx]);
            }

            // Sort
            for (int idx = 0; idx < refresher.Entries.Length - 1; idx++)
            {
                for (int idx2 = idx + 1; idx2 < refresher.Entries.Length; idx2++)
                {
                    if (array[idx] > array[idx2])
                    {
                        decimal num = array[idx];
                        array[idx] = array[idx2];
                        array[idx2] = num;
                    }
                }
            }

            // Devices is cleared only after a successful scan. A number whose full name cannot be
            // resolved is skipped, so Devices may end up shorter than Entries.
            Devices.Clear();
            for (int idx = 0; idx < refresher.Entries.Length; idx++)
            {
                string name = FindComPortName(ConcatenateStrings(Module.dm<string>(365336267), array[idx].ToString()));
                if (name != null)
                {
                    Devices.Add(new PortEntry
                    {
                        COM = ExtractValue(name),
                        Num = ParseNumber(name)
                    });
                }
            }

            // UI controls must be touched on the dispatcher thread, and this method may run on a
            // worker thread.
            InvokeOnDispatcher(GetDispatcher(this), refresher.RefreshItems);
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    private void OnCloseStatus()
    {
        Session.OpenStatus = false;
    }

    private void OnResetStatus()
    {
        Session.OpenStatus = false;
    }

    private void OnPortSelected()
    {
        RefreshView(GetItems(PortComboBox));
    }

    /// <summary>
    /// Any failure from CheckSoftUpdate is ignored, so a failed check never interrupts the caller.
    /// </summary>
    private void TryRefresh()
    {
        try
        {
            CheckSoftUpdate();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Moves buffered received text into the log editor. Locks are taken in the order
    /// ReceiveHandle, then EditorHandle. Any other code that takes both locks must use the same
    /// order, or the two threads can deadlock.
    /// </summary>
    private void RefreshOutput()
    {
        object value = ReceiveHandle;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            // Publishes the fast-updated receive count into the displayed count.
            Session.RxCnt = Session.RxCntFast;
            // The log is wiped only when full clear is set and the editor is not scrolled to the
            // top.
            if (Session.FullClear && GetVerticalOffset(LogEditor) != 0.0)
            {
                object value2 = EditorHandle;
                bool lockTaken2 = false;
                try
                {
                    EnterMonitor(value2, ref lockTaken2);
                    ClearEditor(LogEditor);
                    // Resets BufferOffset together with the editor and buffer so that later
                    // offsets start from zero.
                    BufferOffset = 0;
                    ClearStringBuilder(OutputBuffer);
                }
                finally
                {
                    if (lockTaken2)
                        ExitMonitor(value2);
                }
            }

            AppendEditorText(LogEditor, ObjectToString(OutputBuffer));
            ScrollEditorToEnd(LogEditor);
            // Clears the buffer after appending, so each piece of text is written to the log once.
            ClearStringBuilder(OutputBuffer);
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    /// <summary>
    /// Keeps the reader flagged as running until isReceiving turns false, polling every 10 ms. It
    /// then closes the port and clears ReaderRunning.
    /// </summary>
    private void ReceiveLoop()
    {
        try
        {
            ReaderRunning = true;
            while (isReceiving)
            {
                SleepThread(10);
            }

            CloseSerialPort(Port);
            ReaderRunning = false;
        }
        catch (Exception ex)
        {
            // Any exception is only logged. If it is thrown before the flag is reset,
            // ReaderRunning stays true.
            AppendLog(GetExceptionMessage(ex));
        }
    }

    /// <summary>
    /// Sends the checked init packets of the selected group in list order. After each send it
    /// sleeps for that packet's delay on the calling thread.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SendInitPackets()
    {
        using (IEnumerator<PacketSendL1> enumerator = PacketGroups[Session.GroupSelectIndex].InitSendList.GetEnumerator())
        {
            while (MoveNextEnumerator(enumerator))
            {
                PacketSendL1 packet = enumerator.Current;
                if (!packet.Checked)
                    continue;

                // The first packet that finds the port closed stops the rest of the sequence.
                if (!IsSerialPortOpen(Port))
                {
                    AppendLog(Module.dq<string>(1042947620));
                    break;
                }

                // An empty payload stops the sequence. In text mode, empty text is still sent when
                // TailType is nonzero, because the tail alone forms the packet.
                if (packet.HexMode)
                {
                    if (packet.HexByteData.Length == 0)
                    {
                        AppendLog(Module.dq<string>(1944448918));
                        break;
                    }
                }
                else if (StringsAreEqual(packet.TxtData, "") && packet.TailType == 0)
                {
                    AppendLog(Module.dq<string>(1944448918));
                    break;
                }

                SendPacket(Port, packet, null, 0, false);
                SleepThread(packet.Delay);
            }
        }

        // Runs after both a normal finish and a break, so the start button is always re-armed and
        // InitAll reset.
        InvokeOnDispatcher(GetDispatcher(this), InitializeButtons);
    }

    private void InitializeButtons()
    {
        AddButtonClickHandler(StartButton, OnStartClick);
        Session.InitAll = false;
    }

    internal static SerialPort CreateSerialPort()
    {
        return new SerialPort();
    }

    internal static object CreateLockObject()
    {
        return new object();
    }

    internal static StringBuilder CreateStringBuilder()
    {
        return new StringBuilder();
    }

    internal static Stopwatch CreateStopwatch()
    {
        return new Stopwatch();
    }

    internal static EventWaitHandle CreateEventWaitHandle(bool initialState, EventResetMode mode)
    {
        return new EventWaitHandle(initialState, mode);
    }

    internal static void SetDataContext(FrameworkElement element, object context)
    {
        element.DataContext = context;
    }

    internal static void SetItemsSource(ItemsControl control, IEnumerable source)
    {
        control.ItemsSource = source;
    }

    internal static void AddDataReceived(SerialPort port, SerialDataReceivedEventHandler handler)
    {
        port.DataReceived += handler;
    }

    internal static Thread CreateThread(ThreadStart start)
    {
        return new Thread(start);
    }

    internal static void StartThread(Thread thread)
    {
        thread.Start();
    }

    internal static Timer CreateTimer(TimerCallback callback, object state, int dueTime, int period)
    {
        return new Timer(callback, state, dueTime, period);
    }

    internal static bool ChangeTimer(Timer timer, int dueTime, int period)
    {
        return timer.Change(dueTime, period);
    }

    internal void SetWidth(double width)
    {
        Width = width;
    }

    internal void SetHeight(double height)
    {
        Height = height;
    }

    internal static void SetWindowState(Window window, WindowState state)
    {
        window.WindowState = state;
    }

    internal static void SetChecked(MenuItem item, bool isChecked)
    {
        item.IsChecked = isChecked;
    }

    internal static void AddSourceInitialized(Window window, EventHandler handler)
    {
        window.SourceInitialized += handler;
    }

    internal static WqlEventQuery CreateWqlEventQuery(string queryString)
    {
        return new WqlEventQuery(queryString);
    }

    internal static ManagementEventWatcher CreateEventWatcher(EventQuery query)
    {
        return new ManagementEventWatcher(query);
    }

    internal static void AddEventArrived(ManagementEventWatcher watcher, EventArrivedEventHandler handler)
    {
        watcher.EventArrived += handler;
    }

    internal static void StartWatcher(ManagementEventWatcher watcher)
    {
        watcher.Start();
    }

    internal static Assembly GetExecutingAssembly()
    {
        return Assembly.GetExecutingAssembly();
    }

    internal static Stream GetManifestResourceStream(Assembly assembly, string name)
    {
        return assembly.GetManifestResourceStream(name);
    }
}
