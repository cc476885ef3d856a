using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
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
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using publicType;

public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
{
	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
	{
		EventSetter eventSetter;
		switch (connectionId)
		{
		case 2:
			eventSetter = new EventSetter();
			eventSetter.Event = UIElement.GotFocusEvent;
			eventSetter.Handler = new RoutedEventHandler(OnListViewItemClick);
			break;
		case 3:
			eventSetter = new EventSetter();
			eventSetter.Event = UIElement.GotFocusEvent;
			eventSetter.Handler = new RoutedEventHandler(OnListViewItemClick);
			break;
		case 4:
			eventSetter = new EventSetter();
			eventSetter.Event = UIElement.GotFocusEvent;
			eventSetter.Handler = new RoutedEventHandler(OnListBoxItemClick);
			break;
		case 68:
		case 91:
			((TextBox)target).AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnPasteCommand));
			((TextBox)target).PreviewTextInput += new TextCompositionEventHandler(OnTextInput);
			AttachApplyHandler((TextBox)target, new RoutedEventHandler(ApplyPacketFromText));
			return;
		case 69:
			((CheckBox)target).Checked += new RoutedEventHandler(BindPacketToSendRow);
			((CheckBox)target).Unchecked += new RoutedEventHandler(BindPacketToSendAll);
			return;
		case 92:
			((CheckBox)target).Checked += new RoutedEventHandler(BindPacketToCycleSendAll);
			((CheckBox)target).Unchecked += new RoutedEventHandler(BindPacketToCycleSendRow);
			return;
		case 70:
		case 93:
			((TextBox)target).PreviewTextInput += new TextCompositionEventHandler(OnHexTextInput);
			AttachResetHandler((TextBox)target, new RoutedEventHandler(ResetIntervalBox));
			AttachKeyHandler((TextBox)target, new KeyEventHandler(OnTextBoxKeyDown));
			((TextBox)target).AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnCommandExecuted));
			return;
		case 71:
		case 94:
			((Button)target).Click += new RoutedEventHandler(OnPacketSendClick);
			return;
		case 72:
		case 95:
			((Button)target).Click += new RoutedEventHandler(SendButtonPacket);
			AttachMouseHandler((Button)target, new MouseButtonEventHandler(OpenSendPacketEditor));
			return;
		case 109:
			((Button)target).Click += new RoutedEventHandler(OnPacketRecvClick);
			return;
		case 110:
			AttachMouseHandler((TextBlock)target, new MouseButtonEventHandler(OpenRecvHexEditor));
			return;
		case 111:
			((Button)target).Click += new RoutedEventHandler(OpenHexFieldContent);
			return;
		case 124:
			((Button)target).Click += new RoutedEventHandler(OnPacketRecvTextClick);
			return;
		case 125:
			AttachMouseHandler((TextBlock)target, new MouseButtonEventHandler(OpenRecvTxtEditor));
			return;
		case 126:
			((Button)target).Click += new RoutedEventHandler(OpenTxtFieldContent);
			return;
		default:
			return;
		}
		((Style)target).Setters.Add(eventSetter);
	}

	public static List<ComDeviceInfo> PacketList = new List<ComDeviceInfo>();

	private static Dictionary<ConsoleKey, string> keyLabels = new Dictionary<ConsoleKey, string>
	{
		{
			System.ConsoleKey.UpArrow,
			Module.dp<string>(670368528)
		},
		{
			System.ConsoleKey.DownArrow,
			Module.dn<string>(-434098455)
		},
		{
			System.ConsoleKey.RightArrow,
			Module.dq<string>(-983656547)
		},
		{
			System.ConsoleKey.LeftArrow,
			Module.dp<string>(-148553610)
		},
		{
			System.ConsoleKey.Home,
			Module.dp<string>(1733217736)
		},
		{
			System.ConsoleKey.End,
			Module.dm<string>(1031171726)
		},
		{
			System.ConsoleKey.Insert,
			Module.dp<string>(-793193892)
		},
		{
			System.ConsoleKey.Delete,
			Module.dn<string>(572963069)
		},
		{
			System.ConsoleKey.PageUp,
			Module.dq<string>(-397744087)
		},
		{
			System.ConsoleKey.PageDown,
			Module.dp<string>(-1612116030)
		},
		{
			System.ConsoleKey.F1,
			Module.dn<string>(-2120726733)
		},
		{
			System.ConsoleKey.F2,
			Module.dq<string>(-446139106)
		},
		{
			System.ConsoleKey.F3,
			Module.dr<string>(18225850)
		},
		{
			System.ConsoleKey.F4,
			Module.dq<string>(-542929144)
		},
		{
			System.ConsoleKey.F5,
			Module.dm<string>(-977916520)
		},
		{
			System.ConsoleKey.F6,
			Module.dq<string>(-1811544102)
		},
		{
			System.ConsoleKey.F7,
			Module.dp<string>(-17842218)
		},
		{
			System.ConsoleKey.F8,
			Module.dq<string>(42983316)
		},
		{
			System.ConsoleKey.F9,
			Module.dn<string>(53429035)
		},
		{
			System.ConsoleKey.F10,
			Module.dq<string>(-1225631642)
		},
		{
			System.ConsoleKey.F11,
			Module.dn<string>(-487442695)
		},
		{
			System.ConsoleKey.F12,
			Module.dn<string>(-757878560)
		}
	};

	private void SyncPortEntriesLocked()
	{
		object obj = PortListLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			SyncPortEntries();
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	private void RebuildPortListLocked()
	{
		object obj = PortListLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			RebuildPortList();
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LoadPortList()
	{
		object obj = PortListLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			AutoOpenRefresher refresher = new AutoOpenRefresher();
			refresher.Owner = this;
			List<string> list = Enumerable.ToList(SerialPort.GetPortNames());
			list = Enumerable.ToList(Enumerable.Distinct(list));
			for (int i = list.Count - 1; i >= 0; i--)
			{
				string text = list[i];
				if (text.Length > 3)
				{
					if (string.Equals(text.Substring(0, 3), Module.dq<string>(-275455450), System.StringComparison.CurrentCultureIgnoreCase))
					{
						decimal number;
						if (!decimal.TryParse(text.Remove(0, 3), out number))
						{
							list.RemoveAt(i);
						}
					}
					else
					{
						list.RemoveAt(i);
					}
				}
				else
				{
					list.RemoveAt(i);
				}
			}
			refresher.Names = list.ToArray();
			decimal[] array = new decimal[refresher.Names.Length];
			for (int j = 0; j < refresher.Names.Length; j++)
			{
				refresher.Names[j] = refresher.Names[j].Remove(0, 3);
				array[j] = Convert.ToDecimal(refresher.Names[j]);
			}
			for (int k = 0; k < refresher.Names.Length - 1; k++)
			{
				for (int m = k + 1; m < refresher.Names.Length; m++)
				{
					if (array[k] > array[m])
					{
						decimal swap = array[k];
						array[k] = array[m];
						array[m] = swap;
					}
				}
			}
			PacketList.Clear();
			for (int n = 0; n < refresher.Names.Length; n++)
			{
				string text2 = FindDeviceName(ConcatStrings(Module.dp<string>(-561966555), array[n].ToString()));
				if (text2 != null)
				{
					PacketList.Add(new ComDeviceInfo
					{
						COM = ExtractPortName(text2),
						Num = ExtractPortNumber(text2)
					});
				}
			}
			Dispatcher.Invoke(new Action(refresher.RefreshAutoOpen));
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	private void ClearOpenStatus()
	{
		State.OpenStatus = false;
	}

	private void ClearOpenStatusAgain()
	{
		State.OpenStatus = false;
	}

	private void SelectPortFromCombo()
	{
		ApplyPortSelection(PortComboBox.ItemsSource);
	}

	private void TryApplyServerInfo()
	{
		try
		{
			ApplyServerInfo();
		}
		catch
		{
		}
	}

	private void FlushReceiveBuffer()
	{
		object obj = LogLock;
		bool flag = false;
		try
		{
			Monitor.Enter(obj, ref flag);
			State.RxCnt = State.RxCntFast;
			if (State.FullClear && MeasureLogEditor(logEditor) != 0d)
			{
				object obj2 = ParseLock;
				bool flag2 = false;
				try
				{
					Monitor.Enter(obj2, ref flag2);
					logEditor.Clear();
					ErrorCount = 0;
				}
				finally
				{
					if (flag2)
					{
						Monitor.Exit(obj2);
					}
				}
			}
			logEditor.AppendText(ReceiveBuffer.ToString());
			logEditor.ScrollToEnd();
			ReceiveBuffer.Clear();
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(obj);
			}
		}
	}

	private void ClosePortWhenIdle()
	{
		try
		{
			IsClosing = true;
			while (IsRunning)
			{
				Thread.Sleep(10);
			}
			serialPort.Close();
			IsClosing = false;
		}
		catch (Exception ex)
		{
			AppendLog(ex.Message);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SendInitPackets()
	{
		foreach (PacketSendL1 packetSendL in packetGroups[State.GroupSelectIndex].InitSendList)
		{
			if (!packetSendL.Checked)
			{
				continue;
			}
			if (!serialPort.IsOpen)
			{
				AppendLog(Module.dm<string>(-763258666));
				break;
			}
			bool hasData = packetSendL.HexMode ? packetSendL.HexByteData.Length != 0 : packetSendL.TxtData != "";
			if (!hasData && packetSendL.TailType == 0)
			{
				AppendLog(Module.dr<string>(-929664072));
				break;
			}
			SendPacket(serialPort, packetSendL, null, 0);
			Thread.Sleep(packetSendL.Delay);
		}
		Dispatcher.Invoke(new Action(OnInitSendComplete));
	}

	private void OnInitSendComplete()
	{
		InitButton.Click += new RoutedEventHandler(InitializeAll);
		State.InitAll = false;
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

	internal static void SetDataContext(FrameworkElement element, object dataContext)
	{
		element.DataContext = dataContext;
	}

	internal static void SetItemsSource(ItemsControl control, IEnumerable itemsSource)
	{
		control.ItemsSource = itemsSource;
	}

	internal static void AddDataReceivedHandler(SerialPort port, SerialDataReceivedEventHandler handler)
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
		this.Width = width;
	}

	internal void SetHeight(double height)
	{
		this.Height = height;
	}

	internal static void SetWindowState(Window window, WindowState state)
	{
		window.WindowState = state;
	}

	internal static void SetIsChecked(MenuItem menuItem, bool isChecked)
	{
		menuItem.IsChecked = isChecked;
	}

	internal static void AddSourceInitializedHandler(Window window, EventHandler handler)
	{
		window.SourceInitialized += handler;
	}

	internal static WqlEventQuery CreateWqlEventQuery(string query)
	{
		return new WqlEventQuery(query);
	}

	internal static ManagementEventWatcher CreateEventWatcher(EventQuery query)
	{
		return new ManagementEventWatcher(query);
	}

	internal static void AddEventArrivedHandler(ManagementEventWatcher watcher, EventArrivedEventHandler handler)
	{
		watcher.EventArrived += handler;
	}

	internal static void StartEventWatcher(ManagementEventWatcher watcher)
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

	internal static XmlTextReader CreateXmlTextReader(Stream stream)
	{
		return new XmlTextReader(stream);
	}

	internal static HighlightingManager GetHighlightingManager()
	{
		return HighlightingManager.Instance;
	}

	internal static IHighlightingDefinition LoadHighlighting(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
	{
		return HighlightingLoader.Load(reader, resolver);
	}

	internal static void SetSyntaxHighlighting(TextEditor editor, IHighlightingDefinition definition)
	{
		editor.SyntaxHighlighting = definition;
	}

	internal static void DisposeObject(IDisposable disposable)
	{
		disposable.Dispose();
	}

	internal static void SetThreadPriority(Thread thread, ThreadPriority priority)
	{
		thread.Priority = priority;
	}

	internal static WindowInteropHelper CreateWindowInteropHelper(Window window)
	{
		return new WindowInteropHelper(window);
	}

	internal static IntPtr GetWindowHandle(WindowInteropHelper helper)
	{
		return helper.Handle;
	}

	internal static HwndSource GetHwndSource(IntPtr handle)
	{
		return HwndSource.FromHwnd(handle);
	}

	internal static void AddHwndHook(HwndSource source, HwndSourceHook hook)
	{
		source.AddHook(hook);
	}

	internal static string ConcatStrings(string first, string second)
	{
		return first + second;
	}

	internal static ManagementObjectSearcher CreateManagementObjectSearcher(string query)
	{
		return new ManagementObjectSearcher(query);
	}

	internal static ManagementObjectCollection GetManagementObjects(ManagementObjectSearcher searcher)
	{
		return searcher.Get();
	}
}
