/*
 * A WPF main window for a serial-port terminal. The constructor loads saved settings, binds
 * controls to the shared Session and its packet, and starts a background receive thread. It
 * creates several idle timers and a render timer. It also starts a WMI device watcher. Device
 * arrivals, reported either by WMI events or by WM_DEVICECHANGE messages caught in WindowProc,
 * each start a new thread that refreshes the port list. RebuildPortList keeps only system port
 * names that match a three-character prefix plus a number and that have a WMI description. It
 * inserts unseen ones into the static Devices list in ascending Num order and then runs a
 * UI-thread callback for each.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;

public partial class MainWindow2 : Window
{
    public const string PortPrefix = "RenteVia";
    /// <summary>
    /// Static, so every window instance shares the one list. It is the ItemsSource of PortComboBox,
    /// and RebuildPortList inserts into it in ascending Num order.
    /// </summary>
    public static List<PortEntry> Devices;
    private SoftwareUpdateWindow InfoView;
    private ByteEditorWindow CheckView;
    private Timer cycleTimer;
    private Timer comboTimer;
    private int comboIndex;
    private int BufferOffset;
    private const int ChunkSize = 32;
    private const int BitsPerByte = 8;
    public Timer RenderTimer;
    private Timer textLogTimer;
    private StreamWriter logWriter;
    private Timer binLogTimer;
    private BinaryWriter binLogWriter;
    /// <summary>
    /// Marked volatile so that a write on one thread is seen by reads on the receive, timer or UI
    /// threads without taking a lock.
    /// </summary>
    private volatile bool isReadingPort;
    private volatile bool IsPortClosing;
    private const int RefreshIntervalMs = 1000;
    private Timer drainTimer;
    private double lastChunkTransmitMs;
    private const int InvalidHandle = -1;
    /// <summary>
    /// -11 and -10 are the Win32 ids of the standard output and standard input handles, the values
    /// passed to GetStdHandle.
    /// </summary>
    private const int StdOutputHandle = -11;
    private const uint VirtualTerminalMode = 4u;
    private const int StdInputHandle = -10;
    private const uint ExtendedFlagsMode = 64u;
    private const int ShowNormal = 1;
    private const uint MenuFlagDisabled = 256u;
    private static Dictionary<ConsoleKey, string> KeyEscapeSequences;
    private const string ConsoleWindowTitle = "控制台";
    private bool IsConsoleMode;

    public SerialPortSettings Session = new SerialPortSettings();
    private ObservableCollection<publicType.PacketGroupL0> PacketGroups = new ObservableCollection<publicType.PacketGroupL0>();
    public SerialPort Port = new SerialPort();
    /// <summary>
    /// Each buffer or queue gets its own lock object, so display, output, logging, transmit and
    /// receive paths do not block one another.
    /// </summary>
    private object portListLock = new object();
    private StringBuilder OutputBuffer = new StringBuilder();
    private object displayLock = new object();
    private object outputLock = new object();
    private StringBuilder logText = new StringBuilder();
    private object textLogLock = new object();
    private List<byte> binLogBuffer = new List<byte>();
    private object binLogLock = new object();
    private Stopwatch receiveWatch = new Stopwatch();
    private object txLock = new object();
    private object rxLock = new object();
    private Queue<ReceivedChunk> receiveQueue = new Queue<ReceivedChunk>();
    /// <summary>
    /// Starts unsignalled. Being manual-reset, it stays signalled for every waiter until Reset is
    /// called, rather than releasing a single waiter.
    /// </summary>
    private EventWaitHandle dataAvailable = new EventWaitHandle(false, EventResetMode.ManualReset);
    private object editorLock = new object();
    private List<publicType.PacketRecvL1Wrapper> HexRecvBuffer = new List<publicType.PacketRecvL1Wrapper>();
    private List<publicType.PacketRecvTxtL1Wrapper> TxtRecvBuffer = new List<publicType.PacketRecvTxtL1Wrapper>();

    /// <summary>
    /// These kernel32 console functions let this windowed process create, attach, free and
    /// configure a console.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
    public static extern bool AllocConsole();

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
    public static extern bool FreeConsole();

    [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
    public static extern bool AttachConsole(int processId);

    [DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("kernel32.dll", EntryPoint = "GetConsoleMode")]
    private static extern bool GetConsoleMode(IntPtr handle, out uint mode);

    [DllImport("kernel32.dll", EntryPoint = "SetConsoleMode")]
    private static extern bool SetConsoleMode(IntPtr handle, uint mode);

    [DllImport("kernel32.dll", EntryPoint = "GetStdHandle", SetLastError = true)]
    private static extern IntPtr GetStdHandle(int handleId);

    /// <summary>
    /// These user32 functions act on native window handles, such as the console window found by
    /// title, and on its system menu.
    /// </summary>
    [DllImport("User32.dll", EntryPoint = "ShowWindow")]
    private static extern bool ShowWindow(IntPtr hWnd, int command);

    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, IntPtr revert);

    [DllImport("user32.dll", EntryPoint = "RemoveMenu")]
    private static extern IntPtr RemoveMenu(IntPtr hMenu, int position, int flags);

    [DllImport("user32.dll", EntryPoint = "DeleteMenu")]
    public static extern int DeleteMenu(IntPtr hMenu, int position, int flags);

    [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
    public static extern IntPtr SetWindowPos(IntPtr hWnd, int insertAfter, int x, int y, int width, int height, int flags);

    [DllImport("user32.dll", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(IntPtr hWnd, uint message, int wParam, int lParam);

    /// <summary>
    /// InitializeComponent must run first, because every named control used below is created by it.
    /// </summary>
    public MainWindow2()
    {
        InitializeComponent();
        Session.mainWindow = this;
        PortComboBox.DataContext = Session;
        // A plain List raises no collection-change notifications, so the combo box does not see
        // later inserts into Devices on its own.
        PortComboBox.ItemsSource = Devices;
        this.Port.DataReceived += new SerialDataReceivedEventHandler(this.OnSerialDataReceived);
        // The receive-processing thread starts before any timer is created. It is a foreground
        // thread by default, so it keeps the process alive while it runs.
        new Thread(new ThreadStart(ProcessReceiveQueue)).Start();
        // Each of these timers is created with an infinite due time (-1), so no callback runs
        // here; it stays idle until code elsewhere restarts it with Change.
        this.cycleTimer = new Timer(new TimerCallback(this.SendCycleItem), null, -1, 1000);
        // The period is also set to 0, so whatever later restarts this timer with Change must
        // supply its own period for it to repeat.
        this.cycleTimer.Change(-1, 0);
        this.comboTimer = new Timer(new TimerCallback(this.SendComboItem), null, -1, 1000);
        this.comboTimer.Change(-1, 0);
        this.drainTimer = new Timer(new TimerCallback(this.DrainSerialPort), null, -1, 1000);
        this.drainTimer.Change(-1, 0);
        this.textLogTimer = new Timer(new TimerCallback(this.FlushTextLog), null, -1, 100);
        this.textLogTimer.Change(-1, 0);
        this.binLogTimer = new Timer(new TimerCallback(this.FlushBinLog), null, -1, 100);
        this.binLogTimer.Change(-1, 0);
        // Unlike the other timers, this one is live immediately, firing at once and then every 10
        // ms on a thread-pool thread.
        this.RenderTimer = new Timer(new TimerCallback(this.RefreshLogView), null, 0, 10);
        RegistrySettings.LoadSettings(Session);
        // Saved size is applied only when both dimensions lie strictly between 500 and 1920. For
        // example, 1920×800 is rejected because the width equals the bound, so the XAML default
        // size stays.
        if (Session.WinWidth > 500.0 && Session.WinWidth < 1920.0 && Session.WinHeight > 500.0 && Session.WinHeight < 1920.0)
        {
            base.Width = Session.WinWidth;
            base.Height = Session.WinHeight;
        }
        if (Session.IsMaxState)
        {
            base.WindowState = WindowState.Maximized;
        }
        // Subscribed before BuildPanel runs, so any ControlCreateEvent raised while the basic
        // panel is built reaches ShowBasicPanel.
        Session.packet.ControlCreateEvent += ShowBasicPanel;
        this.BuildPanel(publicType.ControlPannel.Basic);
        // The mapping is UTF8 to Utf8MenuItem and ASCII to OtherEncodingMenuItem. GB2312 and any
        // unlisted value check AsciiMenuItem.
        switch (Session.EncodeSel)
        {
            case publicType.EncodeSet.UTF8:
                Utf8MenuItem.IsChecked = true;
                break;
            case publicType.EncodeSet.ASCII:
                OtherEncodingMenuItem.IsChecked = true;
                break;
            case publicType.EncodeSet.GB2312:
            default:
                AsciiMenuItem.IsChecked = true;
                break;
        }
        TextLogButton.DataContext = Session;
        BinLogButton.DataContext = Session;
        AutoOpenMenuItem.DataContext = Session;
        AutoTerminalMenuItem.DataContext = Session;
        TopMostMenuItem.DataContext = Session;
        HexDisplayCheckBox.DataContext = Session;
        PacketListsCheckBox.DataContext = Session;
        SendOnEnterCheckBox.DataContext = Session;
        BaudComboBox.DataContext = Session;
        BaudComboBox.ItemsSource = Session.baudRates;
        LogModeToggle.DataContext = Session;
        ShowSentToggle.DataContext = Session;
        FullClearToggle.DataContext = Session;
        LogTimeToggle.DataContext = Session;
        LineCountToggle.DataContext = Session;
        RxCountButton.DataContext = Session;
        TxCountButton.DataContext = Session;
        RefreshModeComboBox.DataContext = Session;
        OpenCheckBox.DataContext = Session;
        CycleSendCheckBox.DataContext = Session;
        ComboSendCheckBox.DataContext = Session;
        CycleLimitToggle.DataContext = Session;
        CycleTimesBox.DataContext = Session;
        CycleRemainText.DataContext = Session;
        HexParseCheckBox.DataContext = Session;
        TxtParseCheckBox.DataContext = Session;
        GroupPanel.DataContext = Session;
        InitUpButton.DataContext = Session;
        InitDownButton.DataContext = Session;
        InitAddButton.DataContext = Session;
        InitRemoveButton.DataContext = Session;
        InitCopyButton.DataContext = Session;
        // From here on, the bindings resolve against Session.packet, the current packet's
        // settings, not the session itself.
        TriggerCheckBox.DataContext = Session.packet;
        FieldsButton.DataContext = Session.packet;
        PacketOptionsPanel.DataContext = Session.packet;
        TailPanel.DataContext = Session.packet;
        TailTypeComboBox.DataContext = Session.packet;
        SendHexCheckBox.DataContext = Session.packet;
        DelayTextBox.DataContext = Session.packet;
        SendTextBox.DataContext = Session.packet;
        // The native window handle does not exist yet in the constructor, so the message hook is
        // attached once SourceInitialized fires.
        this.SourceInitialized += new EventHandler(this.OnSourceInitialized);
        ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(Module.dn<string>(619552863)));
        managementEventWatcher.EventArrived += new EventArrivedEventHandler(this.OnDeviceArrived);
        // EventArrived is raised on a non-UI thread, so OnDeviceArrived must not touch controls
        // directly.
        managementEventWatcher.Start();
        // If the embedded highlighting definition is missing or invalid, the exception is
        // swallowed and the log editor keeps its default highlighting.
        try
        {
            string text = Module.dq<string>(1781462133);
            using (XmlReader reader = new XmlTextReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(text)))
            {
                this.LogEditor.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
            }
        }
        catch
        {
        }
    }

    private void OnDeviceArrived(object b, EventArrivedEventArgs e)
    {
        // Work is moved to a new highest-priority thread so the WMI callback returns at once. Each
        // arrival event starts its own thread.
        Thread thread = new Thread(new ThreadStart(RefreshDevicesLocked));
        thread.Priority = ThreadPriority.Highest;
        thread.Start();
    }

    private void OnSourceInitialized(object b, EventArgs e)
    {
        // The hook sees every message for this window. WindowProc returns zero without setting
        // handled, so WPF still processes each message normally.
        HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(this.WindowProc));
    }

    /// <summary>
    /// Searches all WMI Win32_PnPEntity objects for the one whose property text contains the
    /// prefixed port name. It returns another property of the first such entity, or null when none
    /// matches or any WMI call throws.
    /// </summary>
    public static string FindComPortName(string portName)
    {
        string text = null;
        try
        {
            string text2 = Module.dm<string>(1659854588);
            HardwareEnum hardwareEnum = HardwareEnum.Win32_PnPEntity;
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(text2 + hardwareEnum.ToString()))
            {
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementObjectSearcher.Get().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ManagementBaseObject managementBaseObject = enumerator.Current;
                        object obj = managementBaseObject.Properties[Module.dq<string>(-220944841)].Value;
                        if (obj == null || !obj.ToString().Contains(Module.dq<string>(-58555427) + portName))
                        {
                            continue;
                        }
                        // Containment alone is not enough. Only the first regex match in the value
                        // is compared, and it must equal the prefixed name exactly.
                        Match match = new Regex(Module.dm<string>(-1858116861)).Match(obj.ToString());
                        if (!match.Success)
                        {
                            continue;
                        }
                        if (match.Value != Module.dq<string>(-58555427) + portName)
                        {
                            continue;
                        }
                        text = managementBaseObject.Properties[Module.dn<string>(-1944616267)].Value.ToString();
                        break;
                    }
                }
                managementObjectSearcher.Dispose();
            }
            return text;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 537 is WM_DEVICECHANGE, 32768 is DBT_DEVICEARRIVAL and 3 is DBT_DEVTYP_PORT. Only port
    /// arrivals trigger RebuildPortListLocked; removals and other device types are ignored.
    /// </summary>
    protected IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        int deviceTypePort = 3;
        int deviceChangeMessage = 537;
        int deviceArrival = 32768;
        // The && order matters: lParam is read as a DeviceBroadcastHeader only after the message
        // and wParam confirm a device arrival, since other messages carry different lParam
        // contents.
        if (msg == deviceChangeMessage
            && wParam.ToInt32() == deviceArrival
            && ((DeviceBroadcastHeader)Marshal.PtrToStructure(lParam, typeof(DeviceBroadcastHeader))).DeviceType == deviceTypePort)
        {
            Thread thread = new Thread(new ThreadStart(RebuildPortListLocked));
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }
        return IntPtr.Zero;
    }

    /// <summary>
    /// Loads the port list on a new thread so that the WMI queries it may make do not block the
    /// caller.
    /// </summary>
    private void StartPortListLoad()
    {
        new Thread(new ThreadStart(LoadPortList)).Start();
    }

    private void RebuildPortList()
    {
        FilterContext context = new FilterContext();
        context.Owner = this;
        List<string> portNames;
        try
        {
            // GetPortNames can throw. Any failure abandons the refresh and leaves Devices
            // untouched.
            portNames = SerialPort.GetPortNames().ToList();
        }
        catch
        {
            return;
        }
        if (portNames == null)
        {
            return;
        }
        // Duplicate names are removed first, so a port listed twice cannot be looked up or
        // inserted twice.
        portNames = portNames.Distinct().ToList();
        // Iterates backwards so that RemoveAt does not shift names still to be visited. A name is
        // kept only if it is longer than three characters, its first three match the stored prefix
        // ignoring case, and the rest parses as a decimal. For example, a tail of 12 stays and a
        // tail of 1a is dropped.
        for (int i = portNames.Count - 1; i >= 0; i--)
        {
            string portName = portNames[i];
            if (portName.Length > 3)
            {
                if (string.Equals(portName.Substring(0, 3), Module.dp<string>(1217966270), StringComparison.CurrentCultureIgnoreCase))
                {
                    decimal number;
                    if (!decimal.TryParse(portName.Remove(0, 3), out number))
                    {
                        portNames.RemoveAt(i);
                    }
                }
                else
                {
                    portNames.RemoveAt(i);
                }
            }
            else
            {
                portNames.RemoveAt(i);
            }
        }
        context.Names = portNames.ToArray();
        List<string> foundNames = new List<string>();
        List<string> newDescriptions = new List<string>();
        ComMatchFilter filter = new ComMatchFilter();
        filter.Context = context;
        // Matches is used as the predicate over Devices while filter.Index points at the current
        // name. Index must therefore be advanced by this loop and not by a local variable.
        for (filter.Index = 0; filter.Index < filter.Context.Names.Length; filter.Index++)
        {
            string description = FindComPortName(filter.Context.Names[filter.Index]);
            // Names with no WMI description are skipped here, and they are also dropped from
            // context.Names below.
            if (description == null)
            {
                continue;
            }
            foundNames.Add(filter.Context.Names[filter.Index]);
            // Only names not already matched by an entry in Devices produce a description to
            // insert, so repeated arrival events add each port once.
            if (!Devices.Any(new Func<PortEntry, bool>(filter.Matches)))
            {
                newDescriptions.Add(description);
            }
        }
        // context.Names is narrowed to the names that had descriptions, and each PortInsertContext
        // created below shares this context.
        context.Names = foundNames.ToArray();
        foreach (string description in newDescriptions)
        {
            PortInsertContext item = new PortInsertContext();
            item.Context = context;
            int number = ParseNumber(description);
            // The target index ends one past the last entry whose Num is smaller. For example,
            // with Nums [1,3,7] and number 5, the index becomes 1, then 2, and 7 does not raise
            // it, so inserting at 2 gives [1,3,5,7]. An equal Num goes before the existing entry,
            // and an empty list gives 0.
            item.TargetIndex = 0;
            if (Devices.Count > 0)
            {
                for (int i = 0; i < Devices.Count; i++)
                {
                    if (number > Devices[i].Num)
                    {
                        item.TargetIndex = i + 1;
                    }
                }
            }
            Devices.Insert(item.TargetIndex, new PortEntry
            {
                COM = ExtractValue(description),
                Num = ParseNumber(description)
            });
            // Invoke runs Restore on the UI thread and blocks this worker until it finishes, once
            // for each inserted port.
            Dispatcher.Invoke(new Action(item.Restore));
        }
    }
}
