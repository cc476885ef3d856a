/*
 * Main WPF window of a serial-port terminal: it owns the SerialPort, the State settings object
 * that most controls bind to, several System.Threading timers, and the locks, buffers and queues
 * that background callbacks share. The constructor runs in a fixed order. It connects the
 * components, attaches data receipt, starts the receive-queue worker and builds the timers. It
 * then applies saved geometry and encoding and sets the bindings. The port list is refreshed from
 * two sources, a WMI event watcher and a WM_DEVICECHANGE hook added once the native handle exists,
 * and each runs its refresh on a new thread rather than in the callback. Native console, window
 * and menu functions are declared through P/Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NCalc;
using publicType;

public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
{
	public const string ComPortLabel = "RenteVia";

	private AboutWindow ActiveProfile;

	private ContentCheckWindow ActiveSession;

	private ObservableCollection<PacketGroupL0> packetGroups = new ObservableCollection<PacketGroupL0>();

	/// <summary>
	/// State is the binding source for most controls and learns its owner window in the
	/// constructor. Settings loaded into it by WindowHelper.InitSettings decide the window size,
	/// the maximized state and which encoding menu item starts checked.
	/// </summary>
	public AppSettings State = new AppSettings();

	/// <summary>
	/// A single SerialPort instance whose DataReceived handler is attached once in the constructor;
	/// assigning a new instance here would leave it without OnSerialDataReceived attached.
	/// </summary>
	public SerialPort serialPort = new SerialPort();

	private Timer CycleSendTimer;

	private Timer ComboSendTimer;

	/// <summary>
	/// Static, and assigned by the constructor as PortComboBox's ItemsSource, so the combo box
	/// shows whatever list this field references at that moment.
	/// </summary>
	public static List<ComDeviceInfo> PacketList;

	private int ComboIndex;

	private int ErrorCount;

	private const int BufferSize = 32;

	private const int MaxRetries = 8;

	private object PortListLock = new object();

	public Timer PollTimer;

	private Timer RealTimeLogTimer;

	private StreamWriter LogWriter;

	private StringBuilder ReceiveBuffer = new StringBuilder();

	private object sendLock = new object();

	private object LogLock = new object();

	private Timer FlushTimer;

	private BinaryWriter BinaryLogWriter;

	private List<byte> RawBytes = new List<byte>();

	private object RawLock = new object();

	/// <summary>
	/// Volatile, so reads on timer and worker threads see the latest written value without taking a
	/// lock.
	/// </summary>
	private volatile bool IsRunning;

	private StringBuilder LogBuffer = new StringBuilder(string.Empty);

	private object BufferLock = new object();

	private volatile bool IsClosing;

	private const int IntervalMs = 1000;

	private Timer DrainTimer;

	private Stopwatch stopwatch = new Stopwatch();

	private double LastBlockWireMs;

	private object UiLock = new object();

	private object TimerLock = new object();

	private Queue<MeasuredBlock> ReceivedBlocks = new Queue<MeasuredBlock>();

	/// <summary>
	/// Manual-reset and created unsignaled: once Set, it stays signaled for every waiter until
	/// something calls Reset.
	/// </summary>
	private EventWaitHandle DataReadyEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

	private const int InvalidHandle = -1;

	private const int StdOutputHandleId = -11;

	private const uint EnableVirtualTerminalProcessing = 4u;

	private const int StdInputHandleId = -10;

	private const uint EnableInsertMode = 64u;

	private const int ShowNormal = 1;

	private const uint MenuItemFlag = 256u;

	private const string ConsoleTitle = "控制台";

	private bool IsConsoleAttached;

	private object ParseLock = new object();

	internal Grid RootGrid;

	internal Grid ContentGrid;

	internal Grid ToolbarGrid;

	internal MenuItem FileMenuItem;

	internal MenuItem OpenMenuItem;

	internal MenuItem SaveMenuItem;

	internal MenuItem AsciiMenuItem;

	internal MenuItem Utf8MenuItem;

	internal MenuItem ClearMenuItem;

	internal MenuItem HexViewMenuItem;

	internal MenuItem TimestampMenuItem;

	internal MenuItem CheckMenuItem;

	internal MenuItem EchoMenuItem;

	internal MenuItem ExitMenuItem;

	internal ComboBox PortComboBox;

	internal ComboBox BaudComboBox;

	internal Button ConnectButton;

	internal CheckBox AutoScrollCheckBox;

	internal OverlayHost PacketViewerControl;

	internal Grid SendPanelGrid;

	internal Grid HistoryGrid;

	internal Grid InputGrid;

	internal Grid StatusGrid;

	internal StackPanel PresetPanel;

	internal ComboBox DataBitsComboBox;

	internal CheckBox HexCheckBox;

	internal CheckBox TimestampCheckBox;

	internal TextEditor logEditor;

	internal StackPanel SidePanel;

	internal ToggleButton HexToggle;

	internal ToggleButton AsciiToggle;

	internal ToggleButton TextToggle;

	internal ToggleButton PauseToggle;

	internal ToggleButton WrapToggle;

	internal Button ClearButton;

	internal Button SaveButton;

	internal GridSplitter SplitterBar;

	internal Grid ToolGrid;

	internal StackPanel PresetStack;

	internal ComboBox GroupComboBox;

	internal Button AddPresetButton;

	internal Button RemovePresetButton;

	internal Button RenamePresetButton;

	internal Button MoveUpButton;

	internal Button MoveDownButton;

	internal Button LoadPresetButton;

	internal TabControl MainTabs;

	internal Button InitButton;

	internal Button SendAllButton;

	internal Button StopButton;

	internal Button RepeatButton;

	internal Button ClearInputButton;

	internal Button HelpButton;

	internal Grid PresetGridA;

	internal Grid PresetGridB;

	internal Grid PresetGridC;

	internal Grid PresetGridD;

	internal Grid PresetGridE;

	internal Grid PresetGridF;

	internal Grid PresetGridG;

	internal ListView InitSendListView;

	internal WrapPanel InitButtonPanel;

	internal CheckBox PresetCheckBox;

	internal ToggleButton PresetToggle;

	internal TextBox PresetNameBox;

	internal TextBlock PresetLabel;

	internal Button SavePresetButton;

	internal Button ExportPresetButton;

	internal Button ImportPresetButton;

	internal Button CopyPresetButton;

	internal Button PastePresetButton;

	internal Grid HistoryGridA;

	internal Grid HistoryGridB;

	internal Grid HistoryGridC;

	internal Grid HistoryGridD;

	internal Grid HistoryGridE;

	internal Grid HistoryGridF;

	internal Grid HistoryGridG;

	internal ListView CycleSendListView;

	internal WrapPanel CycleButtonPanel;

	internal CheckBox HistoryCheckBox;

	internal Button RetryButton;

	internal Button DeleteHistoryButton;

	internal Button ExportHistoryButton;

	internal Button ClearHistoryButton;

	internal Button CopyHistoryButton;

	internal Grid LogGridA;

	internal Grid LogGridB;

	internal Grid LogGridC;

	internal Grid LogGridD;

	internal Grid LogGridE;

	internal ListView HexRecvListView;

	internal CheckBox LogCheckBox;

	internal Button ShowLogButton;

	internal Button HideLogButton;

	internal Button FilterButton;

	internal Button SearchButton;

	internal Button ExportLogButton;

	internal Grid FilterGridA;

	internal Grid FilterGridB;

	internal Grid FilterGridC;

	internal Grid FilterGridD;

	internal Grid FilterGridE;

	internal ListView FilterList;

	internal Grid FilterGridF;

	internal TextBox FilterBox;

	internal Button ApplyFilterButton;

	internal Button ResetFilterButton;

	internal CheckBox FilterCheckBoxA;

	internal CheckBox FilterCheckBoxB;

	internal CheckBox FilterCheckBoxC;

	internal TextBox FilterTextBox;

	internal StackPanel FilterStack;

	internal CheckBox FilterCheckBoxD;

	internal Button FilterButtonB;

	internal StackPanel OptionStack;

	internal ComboBox OptionComboBox;

	internal WrapPanel BasicPanel;

	internal Grid OptionGrid;

	internal AnimatedLinkControl StatusBarView;

	internal TextBlock StatusText;

	internal Button StatusButtonA;

	internal Button StatusButtonB;

	private bool IsLoaded;

	[DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
	public static extern bool AllocConsole();

	[DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
	public static extern bool FreeConsole();

	[DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
	public static extern bool AttachConsole(int processId);

	[DllImport("kernel32.dll", EntryPoint = "GetConsoleWindow")]
	private static extern IntPtr GetConsoleWindow();

	[DllImport("kernel32.dll", EntryPoint = "GetConsoleMode")]
	private static extern bool GetConsoleMode(IntPtr consoleHandle, out uint mode);

	[DllImport("kernel32.dll", EntryPoint = "SetConsoleMode")]
	private static extern bool SetConsoleMode(IntPtr consoleHandle, uint mode);

	/// <summary>
	/// SetLastError is enabled only on this import, so Marshal.GetLastWin32Error is meaningful
	/// after GetStdHandle but not after the other native calls declared here.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "GetStdHandle", SetLastError = true)]
	private static extern IntPtr GetStdHandle(int handleId);

	[DllImport("User32.dll", EntryPoint = "ShowWindow")]
	private static extern bool ShowWindow(IntPtr hWnd, int showCommand);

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

	[MethodImpl(MethodImplOptions.NoInlining)]
	public MainWindow()
	{
		// Must run first, because every named control used below is null until InitializeComponent
		// connects it.
		InitializeComponent();
		State.OwnerWindow = this;
		PortComboBox.DataContext = State;
		PortComboBox.ItemsSource = PacketList;
		// SerialPort raises DataReceived on a thread-pool thread, not the UI thread, so the
		// handler runs off the dispatcher.
		serialPort.DataReceived += OnSerialDataReceived;
		// The receive-queue worker is started before any timer runs, so queued blocks have a
		// consumer from the start.
		new Thread(ProcessReceiveQueue).Start();
		// Timers are built disarmed (due time -1) and parked with Change(-1, 0) so none fires
		// until a send mode or log explicitly re-arms it.
		CycleSendTimer = new Timer(RunCycleSend, null, -1, 1000);
		CycleSendTimer.Change(-1, 0);
		ComboSendTimer = new Timer(RunComboSend, null, -1, 1000);
		ComboSendTimer.Change(-1, 0);
		DrainTimer = new Timer(DrainSerialPort, null, -1, 1000);
		DrainTimer.Change(-1, 0);
		RealTimeLogTimer = new Timer(FlushRealTimeLog, null, -1, 100);
		RealTimeLogTimer.Change(-1, 0);
		FlushTimer = new Timer(FlushBinaryLog, null, -1, 100);
		FlushTimer.Change(-1, 0);
		// PollTimer is the only timer armed at construction: due time 0 fires FlushPendingText at
		// once and then every 10 ms.
		PollTimer = new Timer(FlushPendingText, null, 0, 10);
		// Saved settings are read here, before the geometry, encoding and bindings below read
		// State.
		WindowHelper.InitSettings(State);
		// Saved size is applied only when both dimensions are strictly between 500 and 1920. For
		// example, a saved 1920 x 1080 is rejected because 1920 is not below 1920, which leaves
		// the size from the markup.
		if (State.WinWidth > 500.0 && State.WinWidth < 1920.0 && State.WinHeight > 500.0 && State.WinHeight < 1920.0)
		{
			Width = State.WinWidth;
			Height = State.WinHeight;
		}
		// Maximizing after setting Width and Height keeps the saved size as the size the window
		// restores to.
		if (State.IsMaxState)
		{
			WindowState = WindowState.Maximized;
		}
		// ShowBasicPanel runs each time State.packet raises ControlCreateEvent; the basic panel is
		// then selected explicitly.
		State.packet.ControlCreateEvent += ShowBasicPanel;
		SwitchControlPanel(ControlPannel.Basic);
		// UTF8 checks Utf8MenuItem, ASCII checks ClearMenuItem, and every other encoding value
		// falls to the default and checks AsciiMenuItem.
		switch (State.EncodeSel)
		{
		case EncodeSet.UTF8:
			Utf8MenuItem.IsChecked = true;
			break;
		case EncodeSet.ASCII:
			ClearMenuItem.IsChecked = true;
			break;
		default:
			AsciiMenuItem.IsChecked = true;
			break;
		}
		ClearButton.DataContext = State;
		SaveButton.DataContext = State;
		HexToggle.DataContext = State;
		AsciiToggle.DataContext = State;
		// Filter and option controls bind to State.packet rather than State, so their bindings
		// resolve against the packet object's properties.
		FilterStack.DataContext = State.packet;
		HistoryCheckBox.DataContext = State;
		LogCheckBox.DataContext = State;
		HexViewMenuItem.DataContext = State;
		TimestampMenuItem.DataContext = State;
		SendAllButton.DataContext = State;
		FilterCheckBoxC.DataContext = State;
		PresetNameBox.DataContext = State;
		PresetLabel.DataContext = State;
		FilterBox.DataContext = State.packet;
		HexCheckBox.DataContext = State;
		TimestampCheckBox.DataContext = State;
		PresetToggle.DataContext = State;
		PresetCheckBox.DataContext = State;
		DataBitsComboBox.DataContext = State;
		TextToggle.DataContext = State;
		RepeatButton.DataContext = State;
		ClearInputButton.DataContext = State;
		PresetStack.DataContext = State;
		// The baud list comes from State.BaudRateList, while the selected value binds through
		// BaudComboBox's DataContext, which is set further down.
		BaudComboBox.ItemsSource = State.BaudRateList;
		FilterCheckBoxA.DataContext = State.packet;
		HelpButton.DataContext = State;
		PauseToggle.DataContext = State;
		WrapToggle.DataContext = State;
		StatusButtonA.DataContext = State;
		StatusButtonB.DataContext = State;
		FilterCheckBoxD.DataContext = State.packet;
		FilterButtonB.DataContext = State.packet;
		FilterCheckBoxB.DataContext = State;
		BaudComboBox.DataContext = State;
		StopButton.DataContext = State;
		// The message hook needs a native window handle, which exists only from SourceInitialized
		// on, so it is added in OnSourceInitialized instead of here.
		SourceInitialized += OnSourceInitialized;
		FilterTextBox.DataContext = State.packet;
		OptionStack.DataContext = State.packet;
		OptionComboBox.DataContext = State.packet;
		AutoScrollCheckBox.DataContext = State;
		// The WMI watcher is started here, and each event it delivers calls OnWmiEventArrived on a
		// WMI thread.
		ManagementEventWatcher managementEventWatcher = new ManagementEventWatcher(new WqlEventQuery(Module.dp<string>(-2095174189)));
		managementEventWatcher.EventArrived += OnWmiEventArrived;
		managementEventWatcher.Start();
		// The highlighting definition is read as XSHD from a resource embedded in this assembly.
		// Any failure, including a missing resource stream, is swallowed and leaves the editor
		// without syntax highlighting.
		try
		{
			string text = Module.dr<string>(-1024097733);
			using (XmlReader reader = new XmlTextReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text)))
			{
				logEditor.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
			}
		}
		catch
		{
		}
	}

	private List<PacketRecvL1Wrapper> HexRecvWrappers = new List<PacketRecvL1Wrapper>();

	private List<PacketRecvTxtL1Wrapper> TextPacketQueue = new List<PacketRecvTxtL1Wrapper>();

	/// <summary>
	/// Runs on a WMI thread, so the port list is synced on a separate highest-priority thread
	/// rather than in the event callback itself.
	/// </summary>
	private void OnWmiEventArrived(object sender, EventArrivedEventArgs e)
	{
		Thread thread = new Thread(SyncPortEntriesLocked);
		thread.Priority = ThreadPriority.Highest;
		thread.Start();
	}

	/// <summary>
	/// By this point the HWND exists, and the hook added to its HwndSource lets HandleWindowMessage
	/// see every message sent to this window.
	/// </summary>
	private void OnSourceInitialized(object sender, EventArgs e)
	{
		HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(HandleWindowMessage);
	}

	/// <summary>
	/// Queries WMI Win32_PnPEntity objects and returns a second property of the first entity whose
	/// first-read property passes the two patterns built around portName and is not excluded by the
	/// third pattern. Returns null when no entity qualifies or when any WMI query or property
	/// access throws.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string FindDeviceName(string portName)
	{
		string result = null;
		try
		{
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Module.dp<string>(-1994995886) + HardwareEnum.Win32_PnPEntity.ToString()))
			{
				foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
				{
					object obj = managementBaseObject.Properties[Module.dp<string>(1720855645)].Value;
					// Entities that lack the tested value are skipped rather than ending the
					// search.
					if (obj == null)
					{
						continue;
					}
					if (!Regex.IsMatch(obj.ToString(), Module.dn<string>(951037708) + portName))
					{
						continue;
					}
					Match match = new Regex(Module.dm<string>(-1918624781)).Match(obj.ToString());
					if (!match.Success)
					{
						continue;
					}
					// A match here excludes the entity, so only entities that pass the first two
					// tests and fail this one are accepted.
					if (Regex.IsMatch(match.Value, Module.dp<string>(-300206129) + portName))
					{
						continue;
					}
					// If this property's value is null, ToString throws, and the catch returns
					// null instead of going on to later entities.
					result = managementBaseObject.Properties[Module.dr<string>(3371109)].Value.ToString();
					break;
				}
				managementObjectSearcher.Dispose();
			}
			return result;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Only WM_DEVICECHANGE (537) with DBT_DEVICEARRIVAL (32768), whose broadcast header reports
	/// device type 3 (a port), triggers a rebuild. The hook never sets handled and returns
	/// IntPtr.Zero, so WPF still processes every message, including the matched ones.
	/// </summary>
	protected IntPtr HandleWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		int deviceChangeMessage = 537;
		int deviceArrival = 32768;
		int portDeviceType = 3;
		// Because && short-circuits, lParam is read as a header only after msg and wParam match,
		// which is when it points to a device broadcast structure.
		if (msg == deviceChangeMessage && wParam.ToInt32() == deviceArrival && ((UIntTriple)Marshal.PtrToStructure(lParam, typeof(UIntTriple))).Minor == portDeviceType)
		{
			// The rebuild runs on its own highest-priority thread so the message loop returns at
			// once. This path calls RebuildPortListLocked, while the WMI path calls
			// SyncPortEntriesLocked.
			Thread thread = new Thread(RebuildPortListLocked);
			thread.Priority = ThreadPriority.Highest;
			thread.Start();
		}
		return IntPtr.Zero;
	}

	/// <summary>
	/// Loads the port list on a new thread at normal priority, unlike the two device-change paths,
	/// which both raise their threads to Highest.
	/// </summary>
	private void StartPortListThread()
	{
		new Thread(LoadPortList).Start();
	}
}
