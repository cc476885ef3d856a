/*
 * Thin static pass-throughs that each forward one call or property access to WMI, regex, file,
 * serial port, console, dispatcher, data binding or WPF control APIs, so the rest of MainWindow
 * can reach them as single method calls. None of these wrappers catches anything, so each returns
 * exactly what the underlying member returns and lets its exceptions propagate. The nested
 * ConsoleThreadContext runs a console keyboard loop. It waits while the port is closed, then puts
 * the port's name and baud rate in the console title once the port opens, then sends keystrokes to
 * the serial port until the port closes or the console is detached. Ctrl+X in either phase calls
 * SendEscapeAndHide on the owning window.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

public partial class MainWindow : Window
{
	/// <summary>
	/// Used with MoveNextManagementObject and GetCurrentManagementObject in the usual enumerator
	/// order: MoveNext must return true before Current is read, and Current is not valid once
	/// MoveNext has returned false.
	/// </summary>
	internal static ManagementObjectCollection.ManagementObjectEnumerator GetManagementEnumerator(ManagementObjectCollection collection)
	{
		return collection.GetEnumerator();
	}

	internal static ManagementBaseObject GetCurrentManagementObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
	{
		return enumerator.Current;
	}

	internal static PropertyDataCollection GetObjectProperties(ManagementBaseObject managementObject)
	{
		return managementObject.Properties;
	}

	internal static PropertyData GetPropertyData(PropertyDataCollection properties, string name)
	{
		return properties[name];
	}

	internal static object GetPropertyValue(PropertyData property)
	{
		return property.Value;
	}

	/// <summary>
	/// The argument must not be null: the instance call throws NullReferenceException on null and
	/// does not return an empty string.
	/// </summary>
	internal static string ObjectToString(object value)
	{
		return value.ToString();
	}

	/// <summary>
	/// string.Contains(string) compares ordinally and is case-sensitive, so "COM3" does not contain
	/// "com". A null value throws ArgumentNullException.
	/// </summary>
	internal static bool StringContains(string text, string value)
	{
		return text.Contains(value);
	}

	/// <summary>
	/// Each call parses the pattern into a new Regex, and an invalid pattern throws
	/// ArgumentException. A caller that matches in a loop can build the Regex once and pass it to
	/// RegexMatch or RegexIsMatch.
	/// </summary>
	internal static Regex CreateRegex(string pattern)
	{
		return new Regex(pattern);
	}

	/// <summary>
	/// Match derives from Group, and Group derives from Capture, so the returned Match can be
	/// passed directly to IsGroupSuccess and GetCaptureValue. When nothing matches, Success is
	/// false and Value is an empty string.
	/// </summary>
	internal static Match RegexMatch(Regex regex, string input)
	{
		return regex.Match(input);
	}

	internal static bool IsGroupSuccess(Group group)
	{
		return group.Success;
	}

	internal static string GetCaptureValue(Capture capture)
	{
		return capture.Value;
	}

	/// <summary>
	/// The string == and != operators compare by value and ordinally, and they accept null on
	/// either side without throwing.
	/// </summary>
	internal static bool StringNotEquals(string left, string right)
	{
		return left != right;
	}

	internal static bool MoveNextManagementObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static void DisposeComponent(System.ComponentModel.Component component)
	{
		component.Dispose();
	}

	internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
	{
		return Type.GetTypeFromHandle(handle);
	}

	/// <summary>
	/// The pointer must address memory laid out exactly as structureType describes.
	/// GetTypeFromHandle supplies that Type from a RuntimeTypeHandle.
	/// </summary>
	internal static object PtrToStructure(IntPtr pointer, Type structureType)
	{
		return Marshal.PtrToStructure(pointer, structureType);
	}

	/// <summary>
	/// A Thread can be started only once; a second Start on the same instance throws
	/// ThreadStateException.
	/// </summary>
	internal static void StartThread2(Thread thread)
	{
		thread.Start();
	}

	internal static string[] GetSerialPortNames()
	{
		return SerialPort.GetPortNames();
	}

	internal static int GetStringLength(string text)
	{
		return text.Length;
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException when startIndex + length exceeds the string's length. For
	/// example, "COM12" with (3, 2) gives "12", but (3, 3) throws.
	/// </summary>
	internal static string GetSubstring(string text, int startIndex, int length)
	{
		return text.Substring(startIndex, length);
	}

	/// <summary>
	/// Unlike StringEquals, this calls an instance method, so a null left argument throws.
	/// </summary>
	internal static bool StringEqualsWithComparison(string left, string right, StringComparison comparison)
	{
		return left.Equals(right, comparison);
	}

	/// <summary>
	/// Removes count characters starting at startIndex. For example, "COM3 (USB)" with (4, 6)
	/// removes the last six characters and returns "COM3".
	/// </summary>
	internal static string RemoveSubstring(string text, int startIndex, int count)
	{
		return text.Remove(startIndex, count);
	}

	internal static System.Windows.Threading.Dispatcher GetDispatcher(System.Windows.Threading.DispatcherObject dispatcherObject)
	{
		return dispatcherObject.Dispatcher;
	}

	/// <summary>
	/// Dispatcher.Invoke is synchronous: the calling thread blocks until the action has run on the
	/// dispatcher's thread. On that thread itself, the action runs directly.
	/// </summary>
	internal static void InvokeOnDispatcher(System.Windows.Threading.Dispatcher dispatcher, Action action)
	{
		dispatcher.Invoke(action);
	}

	internal static bool StringEquals(string left, string right)
	{
		return left == right;
	}

	internal static string GetPortNameOf(SerialPort port)
	{
		return port.PortName;
	}

	internal static string RegexReplace(string input, string pattern, string replacement)
	{
		return Regex.Replace(input, pattern, replacement);
	}

	internal static object GetDataContext(FrameworkElement element)
	{
		return element.DataContext;
	}

	internal static void SetWindowOwner(Window window, Window owner)
	{
		window.Owner = owner;
	}

	internal static void ShowWindow(Window window)
	{
		window.Show();
	}

	/// <summary>
	/// With a bare file name the system picks the program to run. The result can be null when no
	/// new process is started.
	/// </summary>
	internal static Process StartProcess(string fileName)
	{
		return Process.Start(fileName);
	}

	internal static Application GetCurrentApplication()
	{
		return Application.Current;
	}

	internal static WindowCollection GetApplicationWindows(Application application)
	{
		return application.Windows;
	}

	/// <summary>
	/// Used with MoveNextEnumerator and GetEnumeratorCurrent. Each item is cast from object, which
	/// is why GetObjectType and AreTypesEqual exist to pick windows of one exact class.
	/// </summary>
	internal static IEnumerator GetWindowEnumerator(WindowCollection windows)
	{
		return windows.GetEnumerator();
	}

	internal static object GetEnumeratorCurrent(IEnumerator enumerator)
	{
		return enumerator.Current;
	}

	internal static Type GetObjectType(object value)
	{
		return value.GetType();
	}

	/// <summary>
	/// Type == is an exact-type test: a subclass of the compared type gives false.
	/// </summary>
	internal static bool AreTypesEqual(Type left, Type right)
	{
		return left == right;
	}

	internal static bool ActivateWindow(Window window)
	{
		return window.Activate();
	}

	internal static void SetWindowState2(Window window, WindowState state)
	{
		window.WindowState = state;
	}

	internal static bool MoveNextEnumerator(IEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	/// <summary>
	/// RestoreBounds holds the normal-state position and size even while the window is maximized or
	/// minimized. Read together with GetWindowState, it describes placement that can be restored
	/// later.
	/// </summary>
	internal static Rect GetRestoreBounds(Window window)
	{
		return window.RestoreBounds;
	}

	internal static WindowState GetWindowState(Window window)
	{
		return window.WindowState;
	}

	/// <summary>
	/// Uses Json.NET's default settings, so public properties are written and there is no
	/// indentation.
	/// </summary>
	internal static string SerializeToJson(object value)
	{
		return JsonConvert.SerializeObject(value);
	}

	/// <summary>
	/// Returns null when the variable is not defined.
	/// </summary>
	internal static string GetEnvironmentVariable(string name)
	{
		return Environment.GetEnvironmentVariable(name);
	}

	internal static bool DirectoryExists(string path)
	{
		return Directory.Exists(path);
	}

	/// <summary>
	/// Creates every missing directory on the path and does nothing if the directory already
	/// exists.
	/// </summary>
	internal static DirectoryInfo CreateDirectory(string path)
	{
		return Directory.CreateDirectory(path);
	}

	internal static FileStream OpenFileStream(string path, FileMode mode)
	{
		return new FileStream(path, mode);
	}

	/// <summary>
	/// The writer sits on top of the stream. Closing the writer also closes that stream, and
	/// calling Close again on a closed stream has no effect.
	/// </summary>
	internal static StreamWriter CreateStreamWriter(Stream stream)
	{
		return new StreamWriter(stream);
	}

	internal static void WriteText(TextWriter writer, string text)
	{
		writer.Write(text);
	}

	/// <summary>
	/// Until Flush or Close is called, text passed to WriteText may remain in the writer's buffer
	/// rather than reaching the stream.
	/// </summary>
	internal static void FlushTextWriter(TextWriter writer)
	{
		writer.Flush();
	}

	internal static void CloseTextWriter(TextWriter writer)
	{
		writer.Close();
	}

	internal static void CloseStream(Stream stream)
	{
		stream.Close();
	}

	internal static void CloseWindow(Window window)
	{
		window.Close();
	}

	internal static int GetExitCode()
	{
		return Environment.ExitCode;
	}

	/// <summary>
	/// Environment.Exit ends the process at once, without going through WPF's Application.Shutdown.
	/// </summary>
	internal static void ExitApplication(int exitCode)
	{
		Environment.Exit(exitCode);
	}

	internal static FileStream OpenFile(string path, FileMode mode)
	{
		return File.Open(path, mode);
	}

	internal static StreamReader CreateStreamReader(Stream stream)
	{
		return new StreamReader(stream);
	}

	internal static string ReadToEnd(TextReader reader)
	{
		return reader.ReadToEnd();
	}

	internal static void CloseTextReader(TextReader reader)
	{
		reader.Close();
	}

	/// <summary>
	/// Same result as GetPropertyValue(GetPropertyData(GetObjectProperties(obj), name)), done in a
	/// single indexer call.
	/// </summary>
	internal static object GetManagementProperty(ManagementBaseObject managementObject, string propertyName)
	{
		return managementObject[propertyName];
	}

	internal static string TrimString(string text)
	{
		return text.Trim();
	}

	internal static IInputElement GetFocusedElement()
	{
		return Keyboard.FocusedElement;
	}

	internal static DependencyObject GetFocusScope(DependencyObject element)
	{
		return FocusManager.GetFocusScope(element);
	}

	/// <summary>
	/// Sets logical focus within the given focus scope; ClearKeyboardFocus removes keyboard focus
	/// from whatever element holds it.
	/// </summary>
	internal static void SetFocusedElement(DependencyObject scope, IInputElement element)
	{
		FocusManager.SetFocusedElement(scope, element);
	}

	internal static void ClearKeyboardFocus()
	{
		Keyboard.ClearFocus();
	}

	internal static bool IsPortOpen(SerialPort port)
	{
		return port.IsOpen;
	}

	/// <summary>
	/// lockTaken must be false when passed in. It becomes true only if the lock was acquired, and
	/// ExitMonitor should be called only in that case and from the same thread.
	/// </summary>
	internal static void EnterMonitor(object lockObject, ref bool lockTaken)
	{
		Monitor.Enter(lockObject, ref lockTaken);
	}

	internal static void ExitMonitor(object lockObject)
	{
		Monitor.Exit(lockObject);
	}

	internal static void WriteBytes(SerialPort port, byte[] buffer, int offset, int count)
	{
		port.Write(buffer, offset, count);
	}

	internal static Encoding GetPortEncoding(SerialPort port)
	{
		return port.Encoding;
	}

	/// <summary>
	/// The bytes come from the same Encoding that WriteToPort uses, so for the same text the bytes
	/// and GetByteCount agree with what WriteToPort sends.
	/// </summary>
	internal static byte[] GetEncodedBytes(Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static void WriteToPort(SerialPort port, string text)
	{
		port.Write(text);
	}

	internal static int GetByteCount(Encoding encoding, string text)
	{
		return encoding.GetByteCount(text);
	}

	internal static string GetExceptionMessage(Exception exception)
	{
		return exception.Message;
	}

	internal static object GetTag(FrameworkElement element)
	{
		return element.Tag;
	}

	/// <summary>
	/// In a PreviewTextInput handler, testing this text with RegexIsMatch and then setting Handled
	/// to true with SetHandled stops the text from reaching the control.
	/// </summary>
	internal static string GetCompositionText(TextCompositionEventArgs args)
	{
		return args.Text;
	}

	internal static bool RegexIsMatch(Regex regex, string input)
	{
		return regex.IsMatch(input);
	}

	internal static void SetHandled(RoutedEventArgs args, bool handled)
	{
		args.Handled = handled;
	}

	/// <summary>
	/// Comparing this against GetPasteCommand lets a handler tell a paste apart from other executed
	/// commands.
	/// </summary>
	internal static ICommand GetCommand(ExecutedRoutedEventArgs args)
	{
		return args.Command;
	}

	internal static RoutedUICommand GetPasteCommand()
	{
		return ApplicationCommands.Paste;
	}

	/// <summary>
	/// Returns an empty string when the clipboard holds no text.
	/// </summary>
	internal static string GetClipboardText()
	{
		return Clipboard.GetText();
	}

	/// <summary>
	/// Replaces every occurrence. An empty oldValue throws ArgumentException, and a null newValue
	/// removes the matches.
	/// </summary>
	internal static string ReplaceText(string text, string oldValue, string newValue)
	{
		return text.Replace(oldValue, newValue);
	}

	internal static void SetClipboardData(object data)
	{
		Clipboard.SetDataObject(data);
	}

	internal static Key GetKey(KeyEventArgs args)
	{
		return args.Key;
	}

	internal static string GetTextBoxText(TextBox textBox)
	{
		return textBox.Text;
	}

	/// <summary>
	/// Convert.ToInt32 returns 0 for null, throws FormatException for non-numeric text and throws
	/// OverflowException outside the int range. For example, "115200" gives 115200, but "115200.5"
	/// throws.
	/// </summary>
	internal static int ParseInt(string text)
	{
		return Convert.ToInt32(text);
	}

	internal static void SetTextBoxText(TextBox textBox, string text)
	{
		textBox.Text = text;
	}

	internal static KeyboardDevice GetKeyboardDevice(KeyboardEventArgs args)
	{
		return args.KeyboardDevice;
	}

	/// <summary>
	/// ModifierKeys is a flags value, so Ctrl+Shift appears as both bits set; an equality test
	/// against Control alone is false in that case.
	/// </summary>
	internal static ModifierKeys GetModifiers(KeyboardDevice device)
	{
		return device.Modifiers;
	}

	internal static int GetBuilderLength(StringBuilder builder)
	{
		return builder.Length;
	}

	internal static SaveFileDialog CreateSaveFileDialog()
	{
		return new SaveFileDialog();
	}

	internal static void SetDialogFileName(FileDialog dialog, string fileName)
	{
		dialog.FileName = fileName;
	}

	internal static void SetDialogFilter(FileDialog dialog, string filter)
	{
		dialog.Filter = filter;
	}

	/// <summary>
	/// Returns true when the user confirms, false when the user cancels, and blocks until the
	/// dialog closes.
	/// </summary>
	internal static bool? ShowCommonDialog(CommonDialog dialog)
	{
		return dialog.ShowDialog();
	}

	internal static string GetDialogFileName(FileDialog dialog)
	{
		return dialog.FileName;
	}

	/// <summary>
	/// Creates the file or truncates an existing one. AppendTextFile keeps existing content and
	/// creates the file if it is missing.
	/// </summary>
	internal static StreamWriter CreateTextFile(string path)
	{
		return File.CreateText(path);
	}

	internal static string GetEditorText(ICSharpCode.AvalonEdit.TextEditor editor)
	{
		return editor.Text;
	}

	internal static string GetCurrentDirectory()
	{
		return Directory.GetCurrentDirectory();
	}

	/// <summary>
	/// Null operands of + on strings act as empty strings, so the result is never null.
	/// </summary>
	internal static string ConcatFour(string first, string second, string third, string fourth)
	{
		return first + second + third + fourth;
	}

	internal static StreamWriter AppendTextFile(string path)
	{
		return File.AppendText(path);
	}

	/// <summary>
	/// With AutoFlush set to true, every Write goes through to the file immediately, at the cost of
	/// more frequent disk writes.
	/// </summary>
	internal static void SetAutoFlush(StreamWriter writer, bool autoFlush)
	{
		writer.AutoFlush = autoFlush;
	}

	internal static void WriteObject(TextWriter writer, object value)
	{
		writer.Write(value);
	}

	internal static StringBuilder ClearStringBuilder(StringBuilder builder)
	{
		return builder.Clear();
	}

	/// <summary>
	/// The FileShare value decides whether other handles, including ones in this process, may open
	/// the same file while this stream is open.
	/// </summary>
	internal static FileStream OpenFileWithAccess(string path, FileMode mode, FileAccess access, FileShare share)
	{
		return File.Open(path, mode, access, share);
	}

	internal static BinaryWriter CreateBinaryWriter(Stream stream)
	{
		return new BinaryWriter(stream);
	}

	internal static void CloseBinaryWriter(BinaryWriter writer)
	{
		writer.Close();
	}

	/// <summary>
	/// Writes the raw bytes only, with no length prefix.
	/// </summary>
	internal static void WriteBinaryBytes(BinaryWriter writer, byte[] buffer)
	{
		writer.Write(buffer);
	}

	internal static void FlushBinaryWriter(BinaryWriter writer)
	{
		writer.Flush();
	}

	/// <summary>
	/// Modal: blocks until the window closes. Throws if the window is already shown.
	/// </summary>
	internal static bool? ShowWindowDialog(Window window)
	{
		return window.ShowDialog();
	}

	internal static void SetDataBits(SerialPort port, int dataBits)
	{
		port.DataBits = dataBits;
	}

	internal static void SetStopBits(SerialPort port, StopBits stopBits)
	{
		port.StopBits = stopBits;
	}

	internal static void SetParity(SerialPort port, Parity parity)
	{
		port.Parity = parity;
	}

	internal static void SetRtsEnable(SerialPort port, bool enabled)
	{
		port.RtsEnable = enabled;
	}

	internal static void SetDtrEnable(SerialPort port, bool enabled)
	{
		port.DtrEnable = enabled;
	}

	internal static object GetSelectedValue(Selector selector)
	{
		return selector.SelectedValue;
	}

	/// <summary>
	/// BaudRate must be a rate the driver accepts; otherwise opening the port, or setting the rate
	/// on an open port, throws.
	/// </summary>
	internal static void SetBaudRate(SerialPort port, int baudRate)
	{
		port.BaudRate = baudRate;
	}

	internal static int GetBaudRateOf(SerialPort port)
	{
		return port.BaudRate;
	}

	internal static void SetSelectedValue(Selector selector, object value)
	{
		selector.SelectedValue = value;
	}

	internal static int GetSelectedIndex(Selector selector)
	{
		return selector.SelectedIndex;
	}

	/// <summary>
	/// Setting PortName on a port that is open throws InvalidOperationException, so the port must
	/// be closed before it is renamed.
	/// </summary>
	internal static void SetPortName(SerialPort port, string portName)
	{
		port.PortName = portName;
	}

	internal static string GetComboBoxText(ComboBox comboBox)
	{
		return comboBox.Text;
	}

	/// <summary>
	/// Throws when the port is in use elsewhere or does not exist, for example
	/// UnauthorizedAccessException or IOException.
	/// </summary>
	internal static void OpenPort(SerialPort port)
	{
		port.Open();
	}

	internal static void SetIsEnabled(UIElement element, bool enabled)
	{
		element.IsEnabled = enabled;
	}

	/// <summary>
	/// Reset stops the stopwatch and sets the count to zero; StartStopwatch then counts from zero,
	/// and GetElapsedMilliseconds can be read while it runs.
	/// </summary>
	internal static void ResetStopwatch(System.Diagnostics.Stopwatch stopwatch)
	{
		stopwatch.Reset();
	}

	internal static void StartStopwatch(System.Diagnostics.Stopwatch stopwatch)
	{
		stopwatch.Start();
	}

	internal static void StopStopwatch(System.Diagnostics.Stopwatch stopwatch)
	{
		stopwatch.Stop();
	}

	internal static long GetElapsedMilliseconds(System.Diagnostics.Stopwatch stopwatch)
	{
		return stopwatch.ElapsedMilliseconds;
	}

	/// <summary>
	/// Returns immediately with whatever bytes are buffered, decoded through the port's Encoding,
	/// or an empty string when none are.
	/// </summary>
	internal static string ReadExistingData(SerialPort port)
	{
		return port.ReadExisting();
	}

	internal static int GetBytesToRead(SerialPort port)
	{
		return port.BytesToRead;
	}

	/// <summary>
	/// May return fewer bytes than count. GetBytesToRead tells how many are waiting, so a read can
	/// be sized to avoid blocking.
	/// </summary>
	internal static int ReadPortBytes(SerialPort port, byte[] buffer, int offset, int count)
	{
		return port.Read(buffer, offset, count);
	}

	internal static bool SignalEvent(EventWaitHandle waitHandle)
	{
		return waitHandle.Set();
	}

	internal static void SleepThread(int milliseconds)
	{
		Thread.Sleep(milliseconds);
	}

	/// <summary>
	/// Drops bytes already received by the driver but not yet read.
	/// </summary>
	internal static void DiscardInputBuffer(SerialPort port)
	{
		port.DiscardInBuffer();
	}

	/// <summary>
	/// Blocks with no timeout until the handle is signalled. A manual-reset handle stays signalled
	/// until ResetEvent, while an auto-reset handle clears itself on release.
	/// </summary>
	internal static bool WaitForSignal(WaitHandle waitHandle)
	{
		return waitHandle.WaitOne();
	}

	internal static bool ResetEvent(EventWaitHandle waitHandle)
	{
		return waitHandle.Reset();
	}

	internal static void WriteConsole(string text)
	{
		Console.Write(text);
	}

	internal static Window GetMainWindow(Application application)
	{
		return application.MainWindow;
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
	/// When true, Ctrl+C arrives as an ordinary key through Console.ReadKey instead of interrupting
	/// the process.
	/// </summary>
	internal static void SetTreatControlCAsInput(bool value)
	{
		Console.TreatControlCAsInput = value;
	}

	internal static void WriteConsoleLine(string text)
	{
		Console.WriteLine(text);
	}

	internal static void SetConsoleTitle(string title)
	{
		Console.Title = title;
	}

	internal static void ClearConsole()
	{
		Console.Clear();
	}

	internal static void ClearTextBox(TextBox textBox)
	{
		textBox.Clear();
	}

	/// <summary>
	/// Returns null if the property has no binding. UpdateBindingSource then pushes the current
	/// target value to the source, which a binding that does not update on every change needs.
	/// </summary>
	internal static System.Windows.Data.BindingExpression GetBindingExpression(FrameworkElement element, DependencyProperty property)
	{
		return element.GetBindingExpression(property);
	}

	internal static void UpdateBindingSource(System.Windows.Data.BindingExpressionBase expression)
	{
		expression.UpdateSource();
	}

	internal static void ClearEditor(ICSharpCode.AvalonEdit.TextEditor editor)
	{
		editor.Clear();
	}

	internal static void SetListBoxItemSelected(ListBoxItem item, bool selected)
	{
		item.IsSelected = selected;
	}

	internal static ColumnDefinitionCollection GetColumnDefinitions(Grid grid)
	{
		return grid.ColumnDefinitions;
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException if index is not below the grid's column count.
	/// </summary>
	internal static ColumnDefinition GetColumnDefinition(ColumnDefinitionCollection columns, int index)
	{
		return columns[index];
	}

	internal static void SetColumnWidth(ColumnDefinition column, GridLength width)
	{
		column.Width = width;
	}

	internal static System.Windows.Forms.OpenFileDialog CreateOpenFileDialog()
	{
		return new System.Windows.Forms.OpenFileDialog();
	}

	internal static void SetWinFormsDialogFilter(System.Windows.Forms.FileDialog dialog, string filter)
	{
		dialog.Filter = filter;
	}

	/// <summary>
	/// The WinForms dialog reports the user's choice as DialogResult.OK or Cancel, not as a bool?.
	/// </summary>
	internal static System.Windows.Forms.DialogResult ShowWinFormsDialog(System.Windows.Forms.CommonDialog dialog)
	{
		return dialog.ShowDialog();
	}

	internal static string GetWinFormsFileName(System.Windows.Forms.FileDialog dialog)
	{
		return dialog.FileName;
	}

	internal static ItemCollection GetItems(ItemsControl itemsControl)
	{
		return itemsControl.Items;
	}

	internal static int GetItemCount(System.Windows.Data.CollectionView view)
	{
		return view.Count;
	}

	internal static void SetSelectedItem(Selector selector, object item)
	{
		selector.SelectedItem = item;
	}

	internal static UIElementCollection GetChildren(Panel panel)
	{
		return panel.Children;
	}

	internal static void ClearChildren(UIElementCollection children)
	{
		children.Clear();
	}

	/// <summary>
	/// Sets length elements from index to their default value, for example zero for a byte array.
	/// </summary>
	internal static void ClearArray(Array array, int index, int length)
	{
		Array.Clear(array, index, length);
	}

	/// <summary>
	/// Rebuilds the view, so filter and sort are applied again to the current items.
	/// </summary>
	internal static void RefreshView(System.Windows.Data.CollectionView view)
	{
		view.Refresh();
	}

	internal static void ScrollItemIntoView(ListBox listBox, object item)
	{
		listBox.ScrollIntoView(item);
	}

	internal static void SetSelectedIndex(Selector selector, int index)
	{
		selector.SelectedIndex = index;
	}

	/// <summary>
	/// Removes the handler only if an equal delegate (same method and target) was added; removing
	/// one that is absent does nothing.
	/// </summary>
	internal static void RemoveClickHandler(System.Windows.Controls.Primitives.ButtonBase button, RoutedEventHandler handler)
	{
		button.Click -= handler;
	}

	internal static string ConcatThree(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static string GetElementName(FrameworkElement element)
	{
		return element.Name;
	}

	/// <summary>
	/// Throws ArgumentException for a name the runtime does not recognise.
	/// </summary>
	internal static Encoding GetEncodingByName(string name)
	{
		return Encoding.GetEncoding(name);
	}

	internal static void SetPortEncoding(SerialPort port, Encoding encoding)
	{
		port.Encoding = encoding;
	}

	/// <summary>
	/// ASCII encodes characters above 127 as '?', so text with such characters loses them when sent
	/// through it.
	/// </summary>
	internal static Encoding GetAsciiEncoding()
	{
		return Encoding.ASCII;
	}

	internal static bool IsMenuItemChecked(MenuItem menuItem)
	{
		return menuItem.IsChecked;
	}

	internal static System.Windows.Controls.ItemContainerGenerator GetItemContainerGenerator(ItemsControl itemsControl)
	{
		return itemsControl.ItemContainerGenerator;
	}

	/// <summary>
	/// Returns null when no container exists for the item, for example when a virtualizing list has
	/// not generated it.
	/// </summary>
	internal static DependencyObject GetContainerFromItem(System.Windows.Controls.ItemContainerGenerator generator, object item)
	{
		return generator.ContainerFromItem(item);
	}

	internal static void ClearBinding(DependencyObject target, DependencyProperty property)
	{
		BindingOperations.ClearBinding(target, property);
	}

	/// <summary>
	/// A Binding is filled in with source, path, mode, converter and trigger before
	/// SetElementBinding; once applied, changing it throws InvalidOperationException.
	/// </summary>
	internal static Binding CreateBinding()
	{
		return new Binding();
	}

	internal static void SetBindingSource(Binding binding, object source)
	{
		binding.Source = source;
	}
	/// <summary>
	/// The path text can refer to pathParameters by index in parentheses, for example "(0)" for the
	/// first parameter.
	/// </summary>
	internal static PropertyPath CreatePropertyPath(string path, object[] pathParameters)
	{
		return new PropertyPath(path, pathParameters);
	}

	internal static void SetBindingPath(Binding binding, PropertyPath path)
	{
		binding.Path = path;
	}

	internal static void SetBindingMode(Binding binding, BindingMode mode)
	{
		binding.Mode = mode;
	}

	internal static void SetBindingConverter(Binding binding, System.Windows.Data.IValueConverter converter)
	{
		binding.Converter = converter;
	}

	internal static System.Windows.Data.BindingExpressionBase SetElementBinding(FrameworkElement element, DependencyProperty property, System.Windows.Data.BindingBase binding)
	{
		return element.SetBinding(property, binding);
	}

	internal static void SetUpdateSourceTrigger(Binding binding, UpdateSourceTrigger trigger)
	{
		binding.UpdateSourceTrigger = trigger;
	}

	internal static WrapPanel CreateWrapPanel()
	{
		return new WrapPanel();
	}

	internal static IEnumerator GetChildrenEnumerator(UIElementCollection children)
	{
		return children.GetEnumerator();
	}

	internal static void ClearAllBindings(DependencyObject target)
	{
		BindingOperations.ClearAllBindings(target);
	}

	internal static BrushConverter CreateBrushConverter()
	{
		return new BrushConverter();
	}

	/// <summary>
	/// Parses text such as "#FF0000" or "Red" into a brush, and throws for text it cannot parse.
	/// </summary>
	internal static object ConvertFromString(System.ComponentModel.TypeConverter converter, string text)
	{
		return converter.ConvertFromString(text);
	}

	internal static void SetBorderBackground(Border border, Brush brush)
	{
		border.Background = brush;
	}

	internal static int AddChild(UIElementCollection children, UIElement element)
	{
		return children.Add(element);
	}

	internal static void SetConverterParameter(Binding binding, object parameter)
	{
		binding.ConverterParameter = parameter;
	}

	/// <summary>
	/// Delay is in milliseconds: the source is updated only after the target has stopped changing
	/// for that long.
	/// </summary>
	internal static void SetBindingDelay(System.Windows.Data.BindingBase binding, int delay)
	{
		binding.Delay = delay;
	}

	/// <summary>
	/// Child bindings are added to the collection that GetMultiBindings returns. A converter
	/// combines their values into one result.
	/// </summary>
	internal static System.Windows.Data.MultiBinding CreateMultiBinding()
	{
		return new System.Windows.Data.MultiBinding();
	}

	internal static void SetMultiBindingConverter(System.Windows.Data.MultiBinding binding, System.Windows.Data.IMultiValueConverter converter)
	{
		binding.Converter = converter;
	}

	internal static System.Collections.ObjectModel.Collection<System.Windows.Data.BindingBase> GetMultiBindings(System.Windows.Data.MultiBinding binding)
	{
		return binding.Bindings;
	}

	internal static Border CreateBorder()
	{
		return new Border();
	}

	internal static void SetElementWidth(FrameworkElement element, double width)
	{
		element.Width = width;
	}

	internal static void SetElementHeight(FrameworkElement element, double height)
	{
		element.Height = height;
	}

	internal static void SetBorderCornerRadius(Border border, CornerRadius radius)
	{
		border.CornerRadius = radius;
	}

	internal static Uri CreateUri(string uriString, UriKind kind)
	{
		return new Uri(uriString, kind);
	}

	/// <summary>
	/// The Uri must be relative and must name the compiled XAML resource for the component; an
	/// absolute Uri throws.
	/// </summary>
	internal static void LoadComponent(object component, Uri resourceLocator)
	{
		Application.LoadComponent(component, resourceLocator);
	}

	/// <summary>
	/// Binds the named instance method on target. Throws ArgumentException if the method does not
	/// exist or its signature does not fit delegateType.
	/// </summary>
	internal static Delegate CreateDelegate(Type delegateType, object target, string methodName)
	{
		return Delegate.CreateDelegate(delegateType, target, methodName);
	}

	/// <summary>
	/// Each of these += wrappers adds one more subscription, so attaching the same handler twice
	/// makes it run twice per event.
	/// </summary>
	internal static void AddWindowClosedHandler(Window window, EventHandler handler)
	{
		window.Closed += handler;
	}

	internal static void AddLoadedHandler(FrameworkElement element, RoutedEventHandler handler)
	{
		element.Loaded += handler;
	}

	internal static void AddPreviewKeyDownHandler(UIElement element, KeyEventHandler handler)
	{
		element.PreviewKeyDown += handler;
	}

	internal static void AddMouseDownHandler(UIElement element, MouseButtonEventHandler handler)
	{
		element.MouseDown += handler;
	}

	internal static void AddClosingHandler(Window window, System.ComponentModel.CancelEventHandler handler)
	{
		window.Closing += handler;
	}

	internal static void AddMenuItemClickHandler(MenuItem menuItem, RoutedEventHandler handler)
	{
		menuItem.Click += handler;
	}

	internal static void AddMenuItemCheckedHandler(MenuItem menuItem, RoutedEventHandler handler)
	{
		menuItem.Checked += handler;
	}

	internal static void AddMenuItemUncheckedHandler(MenuItem menuItem, RoutedEventHandler handler)
	{
		menuItem.Unchecked += handler;
	}

	internal static void AddSelectionChangedHandler(Selector selector, SelectionChangedEventHandler handler)
	{
		selector.SelectionChanged += handler;
	}

	internal static void AddButtonClickHandler(System.Windows.Controls.Primitives.ButtonBase button, RoutedEventHandler handler)
	{
		button.Click += handler;
	}

	internal static void AddToggleCheckedHandler(System.Windows.Controls.Primitives.ToggleButton button, RoutedEventHandler handler)
	{
		button.Checked += handler;
	}

	internal static void AddToggleUncheckedHandler(System.Windows.Controls.Primitives.ToggleButton button, RoutedEventHandler handler)
	{
		button.Unchecked += handler;
	}

	internal static void AddRoutedHandler(UIElement element, RoutedEvent routedEvent, Delegate handler)
	{
		element.AddHandler(routedEvent, handler);
	}

	internal static void AddPreviewTextInputHandler(UIElement element, TextCompositionEventHandler handler)
	{
		element.PreviewTextInput += handler;
	}

	internal static void AddLostFocusHandler(UIElement element, RoutedEventHandler handler)
	{
		element.LostFocus += handler;
	}

	internal static void AddMouseRightButtonUpHandler(UIElement element, MouseButtonEventHandler handler)
	{
		element.MouseRightButtonUp += handler;
	}

	internal static EventSetter CreateEventSetter()
	{
		return new EventSetter();
	}

	/// <summary>
	/// The EventSetter gets its event and handler before it is added to GetStyleSetters. A style
	/// cannot be changed once it is in use.
	/// </summary>
	internal static void SetEventSetterEvent(EventSetter setter, RoutedEvent routedEvent)
	{
		setter.Event = routedEvent;
	}

	internal static void SetEventSetterHandler(EventSetter setter, Delegate handler)
	{
		setter.Handler = handler;
	}

	internal static SetterBaseCollection GetStyleSetters(Style style)
	{
		return style.Setters;
	}

	/// <summary>
	/// Convert.ToDecimal follows the current culture, so "1.5" and "1,5" may parse differently or
	/// throw depending on the system locale.
	/// </summary>
	internal static decimal ParseDecimal(string text)
	{
		return Convert.ToDecimal(text);
	}

	internal static double GetVerticalOffset(ICSharpCode.AvalonEdit.TextEditor editor)
	{
		return editor.VerticalOffset;
	}

	/// <summary>
	/// Text is added at the end of the document. ScrollEditorToEnd moves the view there, and
	/// reading GetVerticalOffset first tells where the view was before.
	/// </summary>
	internal static void AppendEditorText(ICSharpCode.AvalonEdit.TextEditor editor, string text)
	{
		editor.AppendText(text);
	}

	internal static void ScrollEditorToEnd(ICSharpCode.AvalonEdit.TextEditor editor)
	{
		editor.ScrollToEnd();
	}

	/// <summary>
	/// Closing a port that is already closed does nothing.
	/// </summary>
	internal static void ClosePort(SerialPort port)
	{
		port.Close();
	}

	private sealed partial class ConsoleThreadContext
	{
		/// <summary>
		/// The window whose serialPort, State.OpenStatus and IsConsoleAttached drive the loop; it
		/// must be set before RunInputLoop starts.
		/// </summary>
		public MainWindow Terminal;
		
		/// <summary>
		/// Kept as a field so that the Ctrl+X check after the write sees the key that ended the
		/// drain.
		/// </summary>
		public ConsoleKeyInfo KeyInfo;

		public ConsoleThreadContext()
		{
		}

		/// <summary>
		/// Outer loop runs while the console is attached. It first polls every 100 ms while the
		/// port is closed, then sets the title if the port is open, then polls every 1 ms
		/// forwarding keys while it stays open, and pauses 100 ms before repeating. The title is
		/// therefore refreshed only after each wait for an open port.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RunInputLoop()
		{
			while (Terminal.IsConsoleAttached)
			{
				// Keys pressed while the port is closed are read and dropped, except Ctrl+X.
				while (!Terminal.State.OpenStatus && Terminal.IsConsoleAttached)
				{
					if (IsKeyAvailable())
					{
						KeyInfo = ReadKeyInfo(true);
						if (KeyInfo.Key == ConsoleKey.X && KeyInfo.Modifiers == ConsoleModifiers.Control)
						{
							Terminal.SendEscapeAndHide();
							// Leaves only the waiting loop. If the port is still closed, the title
							// and sending steps are skipped and the outer loop waits 100 ms before
							// polling again.
							break;
						}
					}
					PauseThread(100);
				}

				if (Terminal.State.OpenStatus)
				{
					// The title is made of fixed text around the port name and the baud rate,
					// joined with no separators.
					string[] titleParts = new string[5]
					{
						Module.dq<string>(1166413217),
						GetPortName(Terminal.serialPort),
						Module.dm<string>(-1338686532),
						GetBaudRate(Terminal.serialPort).ToString(),
						Module.dq<string>(1022710530)
					};
					SetConsoleTitle(JoinStrings(titleParts));
				}

				while (Terminal.State.OpenStatus && Terminal.IsConsoleAttached)
				{
					if (IsKeyAvailable())
					{
						KeyInfo = ReadKeyInfo(true);
						if (KeyInfo.Key == ConsoleKey.X && KeyInfo.Modifiers == ConsoleModifiers.Control)
						{
							Terminal.SendEscapeAndHide();
							// Goes back to the loop condition, so nothing is written for this key.
							continue;
						}
						// Any exception from the lookup or the port write is discarded and the
						// loop keeps running. Text drained for a failed write is not sent again.
						try
						{
							// A key found in keyLabels sends its mapped string alone, with no
							// drain, so keys typed after it go out in later writes.
							if (MainWindow.keyLabels.ContainsKey(KeyInfo.Key))
							{
								WriteToPort(Terminal.serialPort, MainWindow.keyLabels[KeyInfo.Key]);
							}
							else
							{
								string text = CharToString(KeyInfo.KeyChar);
								// One specific character is replaced by a fixed string before
								// sending; the drain below applies the same replacement.
								if (AreEqual(text, Module.dp<string>(575323848)))
								{
									text = Module.dr<string>(1772120744);
								}
								// Keys already waiting are drained into the same string, so a
								// burst of input goes out in one write. They are mapped as above,
								// and a Ctrl+X among them ends the drain and is handled after the
								// write.
								while (IsKeyAvailable())
								{
									KeyInfo = ReadKeyInfo(true);
									if (KeyInfo.Key == ConsoleKey.X && KeyInfo.Modifiers == ConsoleModifiers.Control)
									{
										break;
									}
									if (MainWindow.keyLabels.ContainsKey(KeyInfo.Key))
									{
										text = ConcatStrings(text, MainWindow.keyLabels[KeyInfo.Key]);
									}
									else if (AreEqual(CharToString(KeyInfo.KeyChar), Module.dp<string>(575323848)))
									{
										text = ConcatStrings(text, Module.dr<string>(1772120744));
									}
									else
									{
										text = ConcatStrings(text, CharToString(KeyInfo.KeyChar));
									}
								}
								// Sends the first key and everything drained with it in a single
								// write through the port's Encoding.
								WriteToPort(Terminal.serialPort, text);
							}
						}
						catch
						{
						}
						// Checked outside the try, so a Ctrl+X that stopped the drain is still
						// handled even if the write failed.
						if (KeyInfo.Key == ConsoleKey.X && KeyInfo.Modifiers == ConsoleModifiers.Control)
						{
							Terminal.SendEscapeAndHide();
						}
					}
					PauseThread(1);
				}
				PauseThread(100);
			}
		}

		/// <summary>
		/// Console.KeyAvailable throws InvalidOperationException when the console input is
		/// redirected.
		/// </summary>
		internal static bool IsKeyAvailable()
		{
			return Console.KeyAvailable;
		}

		/// <summary>
		/// Passing true keeps the key from being echoed to the console.
		/// </summary>
		internal static ConsoleKeyInfo ReadKeyInfo(bool intercept)
		{
			return Console.ReadKey(intercept);
		}

		internal static void PauseThread(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		internal static string GetPortName(SerialPort port)
		{
			return port.PortName;
		}

		internal static int GetBaudRate(SerialPort port)
		{
			return port.BaudRate;
		}

		internal static string JoinStrings(string[] parts)
		{
			return string.Concat(parts);
		}
	}
}
