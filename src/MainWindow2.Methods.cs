/*
 * Keeps the window's port list, received-text log and startup packet sending in step with the
 * serial port, and wraps many framework calls in one-line static helpers. LoadPortList,
 * RefreshDevicesLocked and RebuildPortListLocked all hold portListLock, so rebuilding the static
 * Devices list never overlaps a refresh. RefreshOutput holds outputLock while it moves
 * OutputBuffer text into LogEditor, and takes editorLock inside it only when it clears the editor.
 * ClosePortWhenIdle uses the IsPortClosing and isReadingPort flags to wait for the reader before
 * closing Port. SendInitPackets writes the checked init packets of the selected group and then
 * re-arms the start button on the UI thread.
 */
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
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Newtonsoft.Json;
using publicType;

public partial class MainWindow2 : Window
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    static MainWindow2()
    {
        // Devices is static, so every window instance shares one list; LoadPortList clears and
        // refills it while holding portListLock.
        Devices = new List<PortEntry>();
        // Built once, when the type is first used: 22 entries, made up of the four arrow keys,
        // Home, End, Insert, Delete, PageUp, PageDown and F1 to F12, each mapped to a string
        // returned by a Module call.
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
    /// Holds portListLock so this refresh cannot overlap with RebuildPortListLocked or
    /// LoadPortList, which take the same lock.
    /// </summary>
    private void RefreshDevicesLocked()
    {
        // The lock object is copied into a local, so the object released in finally is the same
        // one that was entered, even if the field changes in between.
        object value = portListLock;
        bool lockTaken = false;
        try
        {
            // EnterMonitor sets lockTaken to true only once the lock is held, so finally releases
            // a lock only if it was actually acquired.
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
    /// Takes the same portListLock as RefreshDevicesLocked and LoadPortList, so the port list is
    /// never rebuilt while another of them runs.
    /// </summary>
    private void RebuildPortListLocked()
    {
        object value = portListLock;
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
    /// items on the dispatcher. It runs under portListLock, and every early return still releases
    /// the lock in the finally block.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LoadPortList()
    {
        object value = portListLock;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            // The refresher carries this window and the filtered number strings to RefreshItems,
            // which runs on the dispatcher at the end.
            ItemsRefresher refresher = new ItemsRefresher();
            refresher.Owner = this;
            List<string> list;
            try
            {
                // If GetPortNames throws, the method returns at once: Devices keeps its old
                // contents and the UI is not refreshed.
                list = GetSerialPortNames().ToList();
            }
            catch
            {
                return;
            }

            if (list == null)
                return;

            // Distinct drops repeated names and keeps the first occurrence of each, so one port
            // cannot appear twice.
            list = list.Distinct().ToList();
            // The loop runs backwards, so RemoveAt only shifts items that have already been
            // checked.
            for (int idx = list.Count - 1; idx >= 0; idx--)
            {
                string text = list[idx];
                // A name is kept only if it is longer than three characters, its first three
                // characters match the fixed prefix (case-insensitive, current culture), and the
                // rest parses as a decimal. A name of exactly three characters has nothing after
                // the prefix, so it is dropped.
                if (TextUtil.GetLength(text) <= 3)
                    list.RemoveAt(idx);
                else if (!StringEqualsWithComparison(TextUtil.GetSubstring(text, 0, 3), Module.dq<string>(2118181035), StringComparison.CurrentCultureIgnoreCase))
                    list.RemoveAt(idx);
                else if (!decimal.TryParse(RemoveSubstring(text, 0, 3), out _))
                    list.RemoveAt(idx);
            }

            refresher.Entries = list.ToArray();
            // array runs in parallel with Entries and holds the numeric value of each entry at the
            // same index.
            decimal[] array = new decimal[refresher.Entries.Length];
            for (int idx = 0; idx < refresher.Entries.Length; idx++)
            {
                // Strips the three-character prefix so the entry holds only the number text. That
                // text already passed decimal.TryParse above; for example, text ending in "05"
                // becomes "05" and then parses to 5.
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

            // Devices is emptied only after filtering succeeds, so an early return above leaves
            // the previous list in place.
            Devices.Clear();
            for (int idx = 0; idx < refresher.Entries.Length; idx++)
            {
                // The lookup key joins a fixed prefix with the decimal's ToString, so leading
                // zeros are lost (05 becomes "5"). Ports that FindComPortName cannot match return
                // null and are skipped, so Devices can end up with fewer items than Entries.
                string name = FindComPortName(TextUtil.ConcatStrings(Module.dm<string>(365336267), array[idx].ToString()));
                if (name != null)
                {
                    Devices.Add(new PortEntry
                    {
                        COM = ExtractValue(name),
                        Num = ParseNumber(name)
                    });
                }
            }

            // Dispatcher.Invoke is synchronous, so portListLock stays held until the UI thread has
            // run RefreshItems; code on the UI thread that waits for portListLock during that time
            // would block both threads.
            InvokeOnDispatcher(GetDispatcher(this), refresher.RefreshItems);
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    /// <summary>
    /// Marks the session's port as not open; OnResetStatus below makes the same single change.
    /// </summary>
    private void OnCloseStatus()
    {
        Session.OpenStatus = false;
    }

    private void OnResetStatus()
    {
        Session.OpenStatus = false;
    }

    /// <summary>
    /// Makes PortComboBox's item view re-read its source and re-apply sorting and filtering,
    /// without replacing the items.
    /// </summary>
    private void RefreshPortItems()
    {
        RefreshView(GetItems(PortComboBox));
    }

    /// <summary>
    /// Swallows every exception from CheckSoftUpdate, so a failed update check never reaches the
    /// caller.
    /// </summary>
    private void TryCheckSoftUpdate()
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
    /// outputLock, then editorLock. Any other code that takes both locks must use the same
    /// order, or the two threads can deadlock.
    /// </summary>
    private void RefreshOutput()
    {
        object value = outputLock;
        bool lockTaken = false;
        try
        {
            EnterMonitor(value, ref lockTaken);
            // The received-byte counter is copied under outputLock, so the shown count matches the
            // text flushed in the same pass.
            Session.RxCnt = Session.RxCntFast;
            // The editor is cleared only when FullClear is set and the view is scrolled away from
            // the top; at a vertical offset of exactly 0.0, new text is appended without clearing.
            if (Session.FullClear && GetVerticalOffset(LogEditor) != 0.0)
            {
                object value2 = editorLock;
                bool lockTaken2 = false;
                try
                {
                    EnterMonitor(value2, ref lockTaken2);
                    ClearEditor(LogEditor);
                    // Resets BufferOffset together with the editor so that later offsets start
                    // from zero; the pending text is still appended below.
                    BufferOffset = 0;
                }
                finally
                {
                    if (lockTaken2)
                        ExitMonitor(value2);
                }
            }

            // The buffer is emptied only after its text is appended and scrolled into view, all
            // inside outputLock, so this pass neither drops nor repeats any text.
            AppendEditorText(LogEditor, ObjectToString(OutputBuffer));
            ScrollEditorToEnd(LogEditor);
            ClearStringBuilder(OutputBuffer);
        }
        finally
        {
            if (lockTaken)
                ExitMonitor(value);
        }
    }

    /// <summary>
    /// Keeps the port flagged as closing until isReadingPort turns false, polling every 10 ms. It
    /// then closes the port and clears IsPortClosing.
    /// </summary>
    private void ClosePortWhenIdle()
    {
        try
        {
            // The flag is raised before the wait, so other code can see during the wait that a
            // close is pending.
            IsPortClosing = true;
            // There is no timeout: if isReadingPort never becomes false, the thread stays in this
            // loop and the port is not closed.
            while (isReadingPort)
            {
                SleepThread(10);
            }

            ClosePort(Port);
            IsPortClosing = false;
        }
        catch (Exception ex)
        {
            // Any exception is only logged. If it is thrown before the flag is reset,
            // IsPortClosing stays true.
            AppendLog(GetExceptionMessage(ex));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SendInitPackets()
    {
        // Reads the init list of the group at Session.GroupSelectIndex; an index outside
        // PacketGroups throws before anything is sent.
        using (IEnumerator<PacketSendL1> enumerator = PacketGroups[Session.GroupSelectIndex].InitSendList.GetEnumerator())
        {
            while (TextUtil.MoveNextItem(enumerator))
            {
                PacketSendL1 packet = enumerator.Current;
                // Unchecked packets are skipped without sending and without any delay.
                if (!packet.Checked)
                    continue;

                // The port is checked again before each packet; once it is closed, a message is
                // logged and no later packet is sent.
                if (!IsPortOpen(Port))
                {
                    AppendLog(Module.dq<string>(1042947620));
                    break;
                }

                // An empty hex packet ends the whole sequence. A text packet ends it only if its
                // text is empty and TailType is 0, so empty text with a tail is still sent.
                if (packet.HexMode)
                {
                    if (packet.HexByteData.Length == 0)
                    {
                        AppendLog(Module.dq<string>(1944448918));
                        break;
                    }
                }
                else if (TextUtil.IsEqualText(packet.TxtData, "") && packet.TailType == 0)
                {
                    AppendLog(Module.dq<string>(1944448918));
                    break;
                }

                // After each sent packet the thread sleeps for that packet's Delay in
                // milliseconds; for example, two checked packets with delays of 100 and 50 take at
                // least 150 ms.
                SendPacket(Port, packet, null, 0, false);
                SleepThread(packet.Delay);
            }
        }

        // Runs whether the loop finished or broke early, and blocks until the UI thread has
        // re-armed the start button.
        InvokeOnDispatcher(GetDispatcher(this), InitializeButtons);
    }

    private void InitializeButtons()
    {
        // Each call adds one more Click handler, so running this twice makes OnStartClick fire
        // twice per click.
        AddButtonClickHandler(StartButton, OnStartClick);
        Session.InitAll = false;
    }

    /// <summary>
    /// Each internal static helper from here on forwards a single framework call or property access
    /// without adding checks, so any exception from the wrapped member reaches the caller
    /// unchanged.
    /// </summary>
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

    /// <summary>
    /// With AutoReset, one signal releases a single waiter and the handle resets itself; with
    /// ManualReset, the handle stays signaled until Reset is called.
    /// </summary>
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

    /// <summary>
    /// dueTime and period are in milliseconds; passing Timeout.Infinite (-1) as period makes the
    /// callback fire only once.
    /// </summary>
    internal static Timer CreateTimer(TimerCallback callback, object state, int dueTime, int period)
    {
        return new Timer(callback, state, dueTime, period);
    }

    /// <summary>
    /// Returns true when the timer accepted the new due time and period.
    /// </summary>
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

    internal static void AddButtonClickHandler(System.Windows.Controls.Primitives.ButtonBase button, RoutedEventHandler handler)
    {
        button.Click += handler;
    }

    internal static void AppendEditorText(ICSharpCode.AvalonEdit.TextEditor editor, string text)
    {
        editor.AppendText(text);
    }

    internal static System.Windows.Data.BindingExpressionBase SetElementBinding(FrameworkElement element, DependencyProperty property, System.Windows.Data.BindingBase binding)
    {
        return element.SetBinding(property, binding);
    }

    internal static void ClearArray(Array array, int index, int length)
    {
        Array.Clear(array, index, length);
    }

    internal static void ClearChildren(UIElementCollection children)
    {
        children.Clear();
    }

    internal static void ClearConsole()
    {
        Console.Clear();
    }

    internal static void ClearEditor(ICSharpCode.AvalonEdit.TextEditor editor)
    {
        editor.Clear();
    }

    internal static void ClearKeyboardFocus()
    {
        Keyboard.ClearFocus();
    }

    internal static StringBuilder ClearStringBuilder(StringBuilder builder)
    {
        return builder.Clear();
    }

    internal static void ClearTextBox(TextBox textBox)
    {
        textBox.Clear();
    }

    /// <summary>
    /// SerialPort.Close also disposes the port's stream, so the port must be opened again before
    /// any later write.
    /// </summary>
    internal static void ClosePort(SerialPort port)
    {
        port.Close();
    }

    internal static void CloseStream(Stream stream)
    {
        stream.Close();
    }

    internal static void CloseTextReader(TextReader reader)
    {
        reader.Close();
    }

    internal static void CloseTextWriter(TextWriter writer)
    {
        writer.Close();
    }

    internal static void CloseWindow(Window window)
    {
        window.Close();
    }

    /// <summary>
    /// A null part is treated as an empty string by string concatenation, so only non-null text
    /// shows up in the result.
    /// </summary>
    internal static string ConcatThree(string first, string second, string third)
    {
        return first + second + third;
    }

    internal static Binding CreateBinding()
    {
        return new Binding();
    }

    internal static DirectoryInfo CreateDirectory(string path)
    {
        return Directory.CreateDirectory(path);
    }

    internal static System.Windows.Forms.OpenFileDialog CreateOpenFileDialog()
    {
        return new System.Windows.Forms.OpenFileDialog();
    }

    internal static PropertyPath CreatePropertyPath(string path, object[] pathParameters)
    {
        return new PropertyPath(path, pathParameters);
    }

    internal static StreamReader CreateStreamReader(Stream stream)
    {
        return new StreamReader(stream);
    }

    internal static StreamWriter CreateStreamWriter(Stream stream)
    {
        return new StreamWriter(stream);
    }

    internal static bool DirectoryExists(string path)
    {
        return Directory.Exists(path);
    }

    /// <summary>
    /// lockTaken must be false when passed in; Monitor.Enter throws ArgumentException if it is
    /// already true.
    /// </summary>
    internal static void EnterMonitor(object lockObject, ref bool lockTaken)
    {
        Monitor.Enter(lockObject, ref lockTaken);
    }

    /// <summary>
    /// Throws SynchronizationLockException if the calling thread does not hold the lock, which is
    /// why every caller checks lockTaken first.
    /// </summary>
    internal static void ExitMonitor(object lockObject)
    {
        Monitor.Exit(lockObject);
    }

    internal static void FlushTextWriter(TextWriter writer)
    {
        writer.Flush();
    }

    internal static WindowCollection GetApplicationWindows(Application application)
    {
        return application.Windows;
    }

    internal static int GetByteCount(Encoding encoding, string text)
    {
        return encoding.GetByteCount(text);
    }

    internal static UIElementCollection GetChildren(Panel panel)
    {
        return panel.Children;
    }

    /// <summary>
    /// Clipboard access needs an STA thread, such as the WPF UI thread.
    /// </summary>
    internal static string GetClipboardText()
    {
        return Clipboard.GetText();
    }

    internal static ColumnDefinitionCollection GetColumnDefinitions(Grid grid)
    {
        return grid.ColumnDefinitions;
    }

    internal static ColumnDefinition GetColumnDefinition(ColumnDefinitionCollection columns, int index)
    {
        return columns[index];
    }

    internal static string GetCompositionText(TextCompositionEventArgs args)
    {
        return args.Text;
    }

    internal static DependencyObject GetContainerFromItem(System.Windows.Controls.ItemContainerGenerator generator, object item)
    {
        return generator.ContainerFromItem(item);
    }

    internal static object GetDataContext(FrameworkElement element)
    {
        return element.DataContext;
    }

    internal static System.Windows.Threading.Dispatcher GetDispatcher(System.Windows.Threading.DispatcherObject dispatcherObject)
    {
        return dispatcherObject.Dispatcher;
    }

    internal static string GetElementName(FrameworkElement element)
    {
        return element.Name;
    }

    internal static string GetEnvironmentVariable(string name)
    {
        return Environment.GetEnvironmentVariable(name);
    }

    internal static string GetExceptionMessage(Exception exception)
    {
        return exception.Message;
    }

    internal static ICommand GetCommand(ExecutedRoutedEventArgs args)
    {
        return args.Command;
    }

    internal static DependencyObject GetFocusScope(DependencyObject element)
    {
        return FocusManager.GetFocusScope(element);
    }

    internal static System.Windows.Controls.ItemContainerGenerator GetItemContainerGenerator(ItemsControl itemsControl)
    {
        return itemsControl.ItemContainerGenerator;
    }

    internal static int GetItemCount(System.Windows.Data.CollectionView view)
    {
        return view.Count;
    }

    internal static ItemCollection GetItems(ItemsControl itemsControl)
    {
        return itemsControl.Items;
    }

    internal static KeyboardDevice GetKeyboardDevice(KeyboardEventArgs args)
    {
        return args.KeyboardDevice;
    }

    internal static ModifierKeys GetModifiers(KeyboardDevice device)
    {
        return device.Modifiers;
    }

    internal static string GetWinFormsFileName(System.Windows.Forms.FileDialog dialog)
    {
        return dialog.FileName;
    }

    internal static RoutedUICommand GetPasteCommand()
    {
        return ApplicationCommands.Paste;
    }

    internal static Key GetKey(KeyEventArgs args)
    {
        return args.Key;
    }

    internal static int GetSelectedIndex(Selector selector)
    {
        return selector.SelectedIndex;
    }

    internal static Encoding GetPortEncoding(SerialPort port)
    {
        return port.Encoding;
    }

    internal static string[] GetSerialPortNames()
    {
        // Returns the port names as the system reports them, unordered and possibly repeated;
        // LoadPortList filters and de-duplicates them.
        return SerialPort.GetPortNames();
    }

    internal static int GetBuilderLength(StringBuilder builder)
    {
        return builder.Length;
    }

    internal static object GetTag(FrameworkElement element)
    {
        return element.Tag;
    }

    internal static string GetTextBoxText(TextBox textBox)
    {
        return textBox.Text;
    }

    internal static double GetVerticalOffset(ICSharpCode.AvalonEdit.TextEditor editor)
    {
        return editor.VerticalOffset;
    }

    internal static double GetWindowLeft(Window window)
    {
        return window.Left;
    }

    internal static double GetWindowTop(Window window)
    {
        return window.Top;
    }

    /// <summary>
    /// Blocks the calling thread until the action has run on the dispatcher thread; an exception
    /// thrown by the action is rethrown here.
    /// </summary>
    internal static void InvokeOnDispatcher(System.Windows.Threading.Dispatcher dispatcher, Action action)
    {
        dispatcher.Invoke(action);
    }

    internal static bool IsMenuItemChecked(MenuItem menuItem)
    {
        return menuItem.IsChecked;
    }

    internal static bool RegexIsMatch(Regex regex, string input)
    {
        return regex.IsMatch(input);
    }

    /// <summary>
    /// IsOpen is the check SendInitPackets makes before each write, since writing to a closed port
    /// throws.
    /// </summary>
    internal static bool IsPortOpen(SerialPort port)
    {
        return port.IsOpen;
    }

    /// <summary>
    /// A null value throws NullReferenceException instead of giving an empty string.
    /// </summary>
    internal static string ObjectToString(object value)
    {
        return value.ToString();
    }

    internal static FileStream OpenFileStream(string path, FileMode mode)
    {
        return new FileStream(path, mode);
    }

    internal static FileStream OpenFileWithAccess(string path, FileMode mode, FileAccess access, FileShare share)
    {
        return File.Open(path, mode, access, share);
    }

    /// <summary>
    /// Uses the current culture: "12" gives 12, null gives 0, and text that is not a number throws
    /// FormatException.
    /// </summary>
    internal static decimal ParseDecimal(string text)
    {
        return Convert.ToDecimal(text);
    }

    /// <summary>
    /// Null gives 0; non-numeric text throws FormatException, and values outside the Int32 range
    /// throw OverflowException.
    /// </summary>
    internal static int ParseInt(string text)
    {
        return Convert.ToInt32(text);
    }

    internal static string ReadToEnd(TextReader reader)
    {
        return reader.ReadToEnd();
    }

    internal static void RefreshView(System.Windows.Data.CollectionView view)
    {
        view.Refresh();
    }

    internal static void ClearBinding(DependencyObject target, DependencyProperty property)
    {
        BindingOperations.ClearBinding(target, property);
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when startIndex plus count goes past the end;
    /// LoadPortList calls it with 0 and 3 only on names longer than three characters.
    /// </summary>
    internal static string RemoveSubstring(string text, int startIndex, int count)
    {
        return text.Remove(startIndex, count);
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    internal static System.Windows.Data.BindingExpression GetBindingExpression(FrameworkElement element, DependencyProperty property)
    {
        return element.GetBindingExpression(property);
    }

    internal static void ScrollEditorToEnd(ICSharpCode.AvalonEdit.TextEditor editor)
    {
        editor.ScrollToEnd();
    }

    /// <summary>
    /// Uses Json.NET's default settings, so the output is compact and uses the objects' member
    /// names.
    /// </summary>
    internal static string SerializeToJson(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    internal static void SetBindingConverter(Binding binding, System.Windows.Data.IValueConverter converter)
    {
        binding.Converter = converter;
    }

    internal static void SetBindingMode(Binding binding, BindingMode mode)
    {
        binding.Mode = mode;
    }

    internal static void SetBindingPath(Binding binding, PropertyPath path)
    {
        binding.Path = path;
    }

    internal static void SetBindingSource(Binding binding, object source)
    {
        binding.Source = source;
    }

    internal static void SetClipboardData(object data)
    {
        // Puts the object on the clipboard without keeping it there after the process exits.
        Clipboard.SetDataObject(data);
    }

    internal static void SetColumnWidth(ColumnDefinition column, GridLength width)
    {
        column.Width = width;
    }

    internal static void SetConsoleTitle(string title)
    {
        Console.Title = title;
    }

    internal static void SetHandled(RoutedEventArgs args, bool handled)
    {
        args.Handled = handled;
    }

    internal static void SetFocusedElement(DependencyObject scope, IInputElement element)
    {
        FocusManager.SetFocusedElement(scope, element);
    }

    internal static void SetIsEnabled(UIElement element, bool enabled)
    {
        element.IsEnabled = enabled;
    }

    internal static void SetListBoxItemSelected(ListBoxItem item, bool selected)
    {
        item.IsSelected = selected;
    }

    internal static void SetWinFormsDialogFilter(System.Windows.Forms.FileDialog dialog, string filter)
    {
        dialog.Filter = filter;
    }

    internal static void SetSelectedItem(Selector selector, object item)
    {
        selector.SelectedItem = item;
    }

    internal static void SetPortEncoding(SerialPort port, Encoding encoding)
    {
        port.Encoding = encoding;
    }

    internal static void SetTextBoxText(TextBox textBox, string text)
    {
        textBox.Text = text;
    }

    internal static void SetTreatControlCAsInput(bool value)
    {
        Console.TreatControlCAsInput = value;
    }

    internal static void SetUpdateSourceTrigger(Binding binding, UpdateSourceTrigger trigger)
    {
        binding.UpdateSourceTrigger = trigger;
    }

    internal static System.Windows.Forms.DialogResult ShowWinFormsDialog(System.Windows.Forms.CommonDialog dialog)
    {
        return dialog.ShowDialog();
    }

    /// <summary>
    /// A value of 0 only gives up the rest of the current time slice; ClosePortWhenIdle polls in
    /// steps of 10.
    /// </summary>
    internal static void SleepThread(int milliseconds)
    {
        Thread.Sleep(milliseconds);
    }

    /// <summary>
    /// Does the same as StartThread; starting a thread that is already running throws
    /// ThreadStateException.
    /// </summary>
    internal static void StartThread2(Thread thread)
    {
        thread.Start();
    }

    /// <summary>
    /// A null left string throws NullReferenceException, while a null right string simply returns
    /// false.
    /// </summary>
    internal static bool StringEqualsWithComparison(string left, string right, StringComparison comparison)
    {
        return left.Equals(right, comparison);
    }

    internal static void UpdateBindingSource(System.Windows.Data.BindingExpressionBase expression)
    {
        expression.UpdateSource();
    }

    /// <summary>
    /// Writes count bytes from buffer starting at offset; throws InvalidOperationException if the
    /// port is not open.
    /// </summary>
    internal static void WriteBytes(SerialPort port, byte[] buffer, int offset, int count)
    {
        port.Write(buffer, offset, count);
    }

    internal static void WriteConsole(string text)
    {
        Console.Write(text);
    }

    internal static void WriteConsoleLine(string text)
    {
        Console.WriteLine(text);
    }

    /// <summary>
    /// The string is converted to bytes using the port's Encoding, which SetPortEncoding can change
    /// beforehand.
    /// </summary>
    internal static void WriteToPort(SerialPort port, string text)
    {
        port.Write(text);
    }

    internal static void WriteText(TextWriter writer, string text)
    {
        // Writes to the writer's buffer; FlushTextWriter or CloseTextWriter pushes it on to the
        // underlying stream.
        writer.Write(text);
    }
}
