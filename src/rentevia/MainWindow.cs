/*
 * Drives the main window's work around a serial port and its logs: opening, reconfiguring and
 * closing the port, saving packet groups and log text to files, and keeping two real-time log
 * files. AppendLog, QueueReceivedBytes and FlushPendingText reach the UI through
 * Dispatcher.Invoke, so a caller on any thread blocks until the UI thread has run the work. The
 * text and binary real-time logs each pair a toggle, which opens or closes a writer, with a flush
 * callback. That callback drains a shared buffer under its lock and re-arms a 5000 ms one-shot
 * timer while the matching State flag stays set. State holds the port settings and flags that
 * these handlers share.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace RenteVia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rewrites the box with its parsed integer, so "0250" becomes "250" and "0" becomes
        /// "1000", and a zero interval is never kept. Text that is not an Int32, such as "abc", an
        /// empty box or a value past 2147483647, throws inside the try and the box gets a
        /// replacement value instead. Negative numbers pass through unchanged.
        /// </summary>
        private void ResetIntervalBox(object b, RoutedEventArgs e)
        {
            TextBox textBox = b as TextBox;
            int d;
            try
            {
                d = Convert.ToInt32(textBox.Text);
                if (d == 0)
                {
                    d = 1000;
                }

                textBox.Text = d.ToString();
            }
            catch (Exception)
            {
                textBox.Text = Module.dq<string>(-1483485994);
            }
        }

        /// <summary>
        /// Only the exact Ctrl+S chord triggers a save. Ctrl+Shift+S fails the equality test on
        /// Modifiers, and the key passes through unhandled.
        /// </summary>
        private void OnSaveShortcut(object b, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                try
                {
                    // packetGroups is written as JSON into a folder built from an environment
                    // variable, and the folder is created if absent. FileMode.Create overwrites
                    // any earlier save. Any exception on the way is reported through AppendLog
                    // rather than thrown.
                    string data = JsonConvert.SerializeObject(packetGroups);
                    string text = ConcatStrings(Environment.GetEnvironmentVariable(Module.dm<string>(1906740115)), Module.dn<string>(1897325662));
                    string file = ConcatStrings(text, Module.dn<string>(826251050));
                    if (!Directory.Exists(text))
                    {
                        Directory.CreateDirectory(text);
                    }

                    FileStream fileStream = new FileStream(file, FileMode.Create);
                    StreamWriter streamWriter = new StreamWriter(fileStream);
                    streamWriter.Write(data);
                    streamWriter.Flush();
                    streamWriter.Close();
                    fileStream.Close();
                    AppendLog(Module.dn<string>(349392408));
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }

                // The key is marked handled whether or not the save succeeded.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Can be called from worker threads. The message is wrapped in a LogLine and run on the UI
        /// thread with Dispatcher.Invoke, which blocks the caller until Notify has finished.
        /// </summary>
        public void AppendLog(string mes)
        {
            LogLine logLine = new LogLine();
            logLine.Owner = this;
            logLine.Message = mes;
            Dispatcher.Invoke(new Action(logLine.Notify));
        }

        /// <summary>
        /// Has the object-parameter shape of a timer callback. It dispatches FlushReceiveBuffer to
        /// the UI thread only when ReceiveBuffer holds text, so an idle tick makes no dispatcher
        /// call.
        /// </summary>
        private void FlushPendingText(object b)
        {
            if (ReceiveBuffer.Length != 0)
            {
                Dispatcher.Invoke(new Action(FlushReceiveBuffer));
            }
        }

        /// <summary>
        /// isReceive goes to IsBinaryMode and isDisplay goes to IsLogEnabled. Data with isReceive
        /// true is always dispatched. Otherwise it is dropped unless both State.isLogMode and
        /// State.isSendLogMode are set, so with only isLogMode on nothing is written.
        /// </summary>
        public void QueueReceivedBytes(byte[] data, bool isReceive, bool isDisplay)
        {
            LogWriter2 logWriter = new LogWriter2();
            logWriter.Data = data;
            logWriter.Owner = this;
            logWriter.IsLogEnabled = isDisplay;
            logWriter.IsBinaryMode = isReceive;
            if (!logWriter.IsBinaryMode)
            {
                if (!State.isLogMode)
                {
                    return;
                }

                if (!State.isSendLogMode)
                {
                    return;
                }
            }

            Dispatcher.Invoke(new Action(logWriter.WriteLog));
        }

        private void SaveLogToFile(object b, RoutedEventArgs e)
        {
            // Cancelling or closing the dialog gives false or null, and either one returns without
            // writing. The chosen file is overwritten with the whole current editor text, and
            // write errors go to AppendLog.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Module.dq<string>(1814029900);
            saveFileDialog.FileName = Module.dp<string>(-1933929708);
            bool? flag = saveFileDialog.ShowDialog();
            if (flag != true)
            {
                return;
            }

            try
            {
                using (StreamWriter streamWriter = new StreamWriter(saveFileDialog.FileName))
                {
                    streamWriter.Write(logEditor.Text);
                    streamWriter.Flush();
                }
            }
            catch (Exception ex)
            {
                AppendLog(ex.Message);
            }
        }

        private void ToggleRealTimeLog(object b, RoutedEventArgs e)
        {
            State.RTLogSave = !State.RTLogSave;
            if (State.RTLogSave)
            {
                // The text log folder sits under the process's current directory, which can differ
                // from the executable's folder, and it is created on first use.
                string text = ConcatStrings(Directory.GetCurrentDirectory(), Module.dr<string>(-861608663));
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }

                // Arms the flush timer as a one-shot; FlushRealTimeLog re-arms it on each tick for
                // as long as RTLogSave stays set.
                ChangeTimer(RealTimeLogTimer, 5000, 0);
                // Each enable opens a writer on a file name that includes the current time as
                // text. A StreamWriter opened on a path truncates an existing file of that name.
                DateTime now = DateTime.Now;
                string text2 = now.ToString(Module.dn<string>(848063893));
                LogWriter = new StreamWriter(string.Concat(text, Module.dm<string>(-679279458), text2, Module.dr<string>(-2091244994)));
                // With AutoFlush set, every write from FlushRealTimeLog goes straight to disk, so
                // the text log needs no explicit Flush.
                LogWriter.AutoFlush = true;
                return;
            }

            // The pending buffer is written before the timer is stopped and the writer closed, so
            // text still queued reaches the file. FlushRealTimeLog does not re-arm here because
            // RTLogSave was already cleared above; a timed pass already running is kept off the
            // closed writer by BufferLock.
            FlushRealTimeLog(null);
            ChangeTimer(RealTimeLogTimer, -1, 0);
            lock (BufferLock)
            {
                LogWriter.Close();
                LogWriter = null;
            }
        }

        private void FlushRealTimeLog(object o)
        {
            // BufferLock keeps producers from adding to LogBuffer while it is written and cleared,
            // so no text falls between Write and Clear; the writer is closed under it too.
            lock (BufferLock)
            {
                if (LogWriter != null)
                {
                    if (LogBuffer.Length != 0)
                    {
                        LogWriter.Write(LogBuffer);
                        LogBuffer.Clear();
                    }
                }
            }

            // The timer is re-armed only after BufferLock is released, so it is never changed
            // while the lock is held.
            if (State.RTLogSave)
            {
                ChangeTimer(RealTimeLogTimer, 5000, 0);
            }
        }

        private void ToggleBinaryLog(object b, RoutedEventArgs e)
        {
            State.RTLogBinSave = !State.RTLogBinSave;
            if (State.RTLogBinSave)
            {
                // Unlike the text log, this file opens with FileMode.Append, so a reused name
                // keeps its earlier bytes. FileShare.Read lets other readers open the file while
                // it is being written.
                string text = ConcatStrings(Directory.GetCurrentDirectory(), Module.dq<string>(1838408690));
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }

                DateTime now = DateTime.Now;
                string text2 = now.ToString(Module.dp<string>(-478608682));
                FileStream fileStream = new FileStream(string.Concat(text, Module.dn<string>(630497121), text2, Module.dn<string>(-711013356)), FileMode.Append, FileAccess.Write, FileShare.Read);
                // This BinaryWriter has no AutoFlush, which is why FlushBinaryLog calls Flush on
                // every pass.
                BinaryLogWriter = new BinaryWriter(fileStream);
                ChangeTimer(FlushTimer, 5000, 0);
                return;
            }

            // Disabling follows the text log's order: drain RawBytes, stop FlushTimer, then close
            // the writer under RawLock. This keeps a timed flush already running from writing
            // after the close.
            FlushBinaryLog(null);
            ChangeTimer(FlushTimer, -1, 0);
            lock (RawLock)
            {
                BinaryLogWriter.Close();
                BinaryLogWriter = null;
            }
        }

        private void FlushBinaryLog(object o)
        {
            // RawLock keeps producers out while RawBytes is copied and cleared, so no byte is lost
            // between ToArray and Clear; the writer is flushed and closed under it too.
            lock (RawLock)
            {
                if (BinaryLogWriter != null)
                {
                    if (RawBytes.Count != 0)
                    {
                        BinaryLogWriter.Write(RawBytes.ToArray());
                        RawBytes.Clear();
                    }

                    BinaryLogWriter.Flush();
                }
            }

            if (State.RTLogBinSave)
            {
                ChangeTimer(FlushTimer, 5000, 0);
            }
        }

        /// <summary>
        /// Returns true only when the dialog result is true. Both false and null (closed without a
        /// result) map to false.
        /// </summary>
        public bool ShowMessage(string title, string content)
        {
            MessageDialog messageDialog = new MessageDialog(title, content, true);
            messageDialog.Owner = this;
            bool? value = messageDialog.ShowDialog();
            if (value == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Settings reach the port only when the dialog is accepted and State.OpenStatus is set.
        /// When the port is closed, TogglePortConnection applies the same State fields on the next
        /// open.
        /// </summary>
        private void OpenPortSettings(object sender, RoutedEventArgs e)
        {
            SerialPortSettingsWindow settingsWindow = new SerialPortSettingsWindow(State);
            settingsWindow.Owner = this;
            bool? value = settingsWindow.ShowDialog();
            if (value == true)
            {
                if (State.OpenStatus)
                {
                    try
                    {
                        serialPort.DataBits = State.Data;
                        // StopBits values are None=0, One=1, Two=2 and OnePointFive=3. Anything
                        // outside 1 to 3, such as None, is rewritten to One in State, since
                        // SerialPort rejects StopBits.None.
                        if ((int)State.Stop < 1)
                        {
                            State.Stop = StopBits.One;
                        }
                        else if ((int)State.Stop > 3)
                        {
                            State.Stop = StopBits.One;
                        }

                        serialPort.StopBits = State.Stop;
                        serialPort.Parity = State.Parity;
                        serialPort.RtsEnable = State.RTS;
                        serialPort.DtrEnable = State.DTR;
                        AppendLog(Module.dn<string>(1160700003));
                    }
                    catch (Exception ex)
                    {
                        // A rejected setting shows a dialog. Properties assigned before the
                        // failing one keep their new values.
                        ShowMessage(Module.dm<string>(-697719892), ex.Message.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// A change applies live only while the port is open. With the port closed, the selection
        /// is read on the next open from BaudComboBox.Text.
        /// </summary>
        private void OnBaudRateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (State.OpenStatus)
            {
                try
                {
                    serialPort.BaudRate = (int)BaudComboBox.SelectedItem;
                    AppendLog(Module.dp<string>(579444545));
                }
                catch (Exception ex)
                {
                    // On failure the combo box is set back to the rate the port still uses, and
                    // State.Baud takes that entry's index.
                    ShowMessage(Module.dr<string>(1866110241), ex.Message.Trim());
                    BaudComboBox.SelectedItem = serialPort.BaudRate;
                    State.Baud = BaudComboBox.SelectedIndex;
                }
            }
        }

        private void TogglePortConnection(object sender, RoutedEventArgs e)
        {
            // Each failure path clears State.OpenStatus, so State does not report the port as
            // open.
            if (PortComboBox.SelectedIndex == -1)
            {
                AppendLog(Module.dm<string>(-1954401090));
                State.OpenStatus = false;
            }
            else if (BaudComboBox.SelectedIndex == -1)
            {
                AppendLog(Module.dn<string>(-2031186137));
                State.OpenStatus = false;
            }
            else
            {
                try
                {
                    // An exception while setting the port name ends the attempt without a log
                    // message.
                    serialPort.PortName = ExtractPortKey((string)PortComboBox.SelectedItem);
                }
                catch (Exception)
                {
                    State.OpenStatus = false;
                    return;
                }

                // The rate comes from the combo box text rather than SelectedItem and is parsed
                // with Convert.ToInt32.
                serialPort.BaudRate = Convert.ToInt32(BaudComboBox.Text);
                serialPort.DataBits = State.Data;
                if ((int)State.Stop < 1)
                {
                    State.Stop = StopBits.One;
                }
                else if ((int)State.Stop > 3)
                {
                    State.Stop = StopBits.One;
                }

                serialPort.StopBits = State.Stop;
                serialPort.Parity = State.Parity;
                serialPort.RtsEnable = State.RTS;
                serialPort.DtrEnable = State.DTR;
                try
                {
                    // An open failure is only logged. The IsOpen check below decides the outcome
                    // for both paths.
                    serialPort.Open();
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }

                if (serialPort.IsOpen)
                {
                    // On success the port list is locked and the stopwatch restarts from zero, so
                    // its elapsed time counts from this open.
                    PortComboBox.IsEnabled = false;
                    stopwatch.Reset();
                    stopwatch.Start();
                    if (State.AutoTerminal)
                    {
                        OnConsoleClick(null, null);
                    }

                    // FirmVersionLast records the selected port's display text with one substring
                    // removed.
                    State.FirmVersionLast = PortComboBox.Text.Replace(Module.dr<string>(920663221), "");
                    return;
                }

                State.OpenStatus = false;
            }
        }

        private void ClosePortConnection(object sender, RoutedEventArgs e)
        {
            // While the port is open, it is closed on a new thread, once no receive is running,
            // before the port list is unlocked.
            if (serialPort.IsOpen)
            {
                Thread thread = CreateThread(new ThreadStart(ClosePortWhenIdle));
                thread.Start();
            }

            // The port list is re-enabled at once, which can be before the background close has
            // finished.
            PortComboBox.IsEnabled = true;
        }
    }
}
