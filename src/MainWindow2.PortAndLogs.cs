/*
 * Saves the on-screen log, keeps real-time text and binary log files, and opens, configures and
 * reads a serial port for the window. Each log toggle flips a Session flag, opens a timestamped
 * file in a Log folder under the current directory, and arms a 5-second one-shot timer whose flush
 * writes buffered data and re-arms itself while the flag stays on. Turning a log off stops its
 * timer, flushes once and closes the writer under the same lock. Received serial data is stamped
 * with the gap since the previous arrival, queued and passed to parser buffers. A signal then
 * wakes ProcessReceiveQueue, which drains the queue into the hex display or the console.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

public partial class MainWindow2 : Window
{
	/// <summary>
	/// Writes the whole current LogEditor text to the chosen file; File.CreateText replaces an
	/// existing file, and any I/O error goes into the log rather than a dialog.
	/// </summary>
	private void SaveTextLogClick(object sender, RoutedEventArgs e)
	{
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.FileName = "기록파일";
        dialog.Filter = "Text (*.txt)|*.txt";
		if (dialog.ShowDialog() == true)
		{
			try
			{
				using (StreamWriter streamWriter = File.CreateText(dialog.FileName))
				{
					streamWriter.Write(this.LogEditor.Text);
					streamWriter.Flush();
				}
			}
			catch (Exception ex)
			{
				this.AppendLog(ex.Message);
			}
		}
	}

	private void ToggleTextLog(object sender, RoutedEventArgs e)
	{
		// The flag is flipped first, so the branch below handles the new state: on opens a file,
		// off closes it.
		this.Session.RTLogSave = !this.Session.RTLogSave;
		if (this.Session.RTLogSave)
		{
			// One-shot timer: a period of 0 means FlushTextLog re-arms it each time while logging
			// stays on.
			this.textLogTimer.Change(5000, 0);
			DateTime now = DateTime.Now;
			// A second-resolution stamp such as 240105_142530 names each session's file, so a new
			// file starts every time logging is turned on.
			string text = now.ToString("yyMMdd_HHmmss");
			string folder = Directory.GetCurrentDirectory() + "\\Log";
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			string text2 = folder + "\\RT_LOG_" + text + ".txt";
			// AppendText adds to the file if one with the same name already exists.
			this.logWriter = File.AppendText(text2);
			this.logWriter.AutoFlush = true;
			return;
		}
		// The timer is stopped before the final flush; a timed flush already running is kept off
		// the closed writer by textLogLock, which the close below takes too.
		this.textLogTimer.Change(-1, 0);
		// This final flush runs while the writer is still open, so text buffered since the last
		// timed flush is kept.
		this.FlushTextLog(null);
		lock (this.textLogLock)
		{
			if (this.logWriter != null)
			{
				this.logWriter.Close();
				this.logWriter = null;
			}
		}
	}

	/// <summary>
	/// Runs both as the timer callback and directly from ToggleTextLog; the state argument is not
	/// used.
	/// </summary>
	private void FlushTextLog(object state)
	{
		lock (this.textLogLock)
		{
			// The writer is checked under the lock that its close takes, and the shared log text
			// is written and cleared under it, so no text is written twice or dropped.
			if (this.logWriter != null)
			{
				if (this.logText.Length != 0)
				{
					this.logWriter.Write(this.logText.ToString());
					this.logText.Clear();
				}
			}
		}
		// The flag is read outside the lock, so a flush finishing after logging is turned off does
		// not restart the timer.
		if (this.Session.RTLogSave)
		{
			this.textLogTimer.Change(5000, 0);
		}
	}

	private void ToggleBinLog(object sender, RoutedEventArgs e)
	{
		this.Session.RTLogBinSave = !this.Session.RTLogBinSave;
		if (this.Session.RTLogBinSave)
		{
			DateTime now = DateTime.Now;
			string text = now.ToString("yyMMdd_HHmmss");
			string folder = Directory.GetCurrentDirectory() + "\\Log";
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			string text2 = folder + "\\RT_Packet_LOG_" + text + ".dat";
			// FileShare.Read lets other programs read the packet file while it is being appended
			// to.
			FileStream file = File.Open(text2, FileMode.Append, FileAccess.Write, FileShare.Read);
			this.binLogWriter = new BinaryWriter(file);
			this.binLogTimer.Change(5000, 0);
		}
		else
		{
			this.binLogTimer.Change(-1, 0);
			// Writes any bytes still buffered before the writer is closed.
			this.FlushBinLog(null);
			lock (this.binLogLock)
			{
				if (this.binLogWriter != null)
				{
					this.binLogWriter.Close();
					this.binLogWriter = null;
				}
			}
		}
	}

	private void FlushBinLog(object state)
	{
		lock (this.binLogLock)
		{
			// Checked and flushed under the lock that its close takes.
			if (this.binLogWriter != null)
			{
				if (this.binLogBuffer.Count != 0)
				{
					this.binLogWriter.Write(this.binLogBuffer.ToArray());
					this.binLogBuffer.Clear();
				}
				// Flushes on every timed call, even when no new bytes were buffered.
				this.binLogWriter.Flush();
			}
		}
		if (this.Session.RTLogBinSave)
		{
			this.binLogTimer.Change(5000, 0);
		}
	}

	/// <summary>
	/// Shows a modal dialog owned by this window; the result is true only when the dialog returns
	/// true, so closing it any other way gives false.
	/// </summary>
	public bool ShowMessage(string title, string msg)
	{
		MessageDialog messageOkWindow = new MessageDialog(title, msg, true);
		messageOkWindow.Owner = this;
		return messageOkWindow.ShowDialog() == true;
	}

	private void ShowPortSettings(object sender, RoutedEventArgs e)
	{
		SerialPortSettingsWindow serialPortSettingsWindow = new SerialPortSettingsWindow(this.Session);
		serialPortSettingsWindow.Owner = this;
		if (serialPortSettingsWindow.ShowDialog() == true && this.Session.OpenStatus)
		{
			try
			{
				this.Port.DataBits = this.Session.Data;
				// StopBits values run None=0, One=1, Two=2, OnePointFive=3, so None or any value
				// above 3 falls back to One before it reaches the port.
				if ((int)this.Session.Stop < 1)
				{
					this.Session.Stop = StopBits.One;
				}
				else
				{
					if ((int)this.Session.Stop > 3)
					{
						this.Session.Stop = StopBits.One;
					}
				}
				this.Port.StopBits = this.Session.Stop;
				this.Port.Parity = this.Session.Parity;
				this.Port.RtsEnable = this.Session.RtsEnabled;
				this.Port.DtrEnable = this.Session.DtrEnabled;
				this.AppendLog("포트 설정을 변경했어요.");
			}
			catch (Exception ex)
			{
				this.ShowMessage("에러메시지", ex.Message.Trim());
			}
		}
	}

	/// <summary>
	/// Changes apply to an open port at once; when the port is closed nothing happens here.
	/// </summary>
	private void BaudRateChanged(object sender, SelectionChangedEventArgs e)
	{
		if (this.Session.OpenStatus)
		{
			try
			{
				this.Port.BaudRate = (int)this.BaudComboBox.SelectedValue;
				this.AppendLog("보레이트를 변경했어요.");
			}
			catch (Exception ex)
			{
				this.ShowMessage("에러메시지", ex.Message.Trim());
				// On failure the combo box goes back to the port's actual rate and Session.Baud is
				// synced to that index, so the UI and session match the port.
				this.BaudComboBox.SelectedValue = this.Port.BaudRate;
				this.Session.Baud = this.BaudComboBox.SelectedIndex;
			}
		}
	}

	/// <summary>
	/// Any early exit sets Session.OpenStatus to false, so the session never reports a port that
	/// did not open.
	/// </summary>
	private void OpenPort(object sender, RoutedEventArgs e)
	{
		if (this.PortComboBox.SelectedIndex == -1)
		{
			this.AppendLog("포트가 선택되지 않았어요.");
			this.Session.OpenStatus = false;
		}
		else
		{
			if (this.BaudComboBox.SelectedIndex == -1)
			{
				this.AppendLog("보레이트가 선택되지 않았어요.");
				this.Session.OpenStatus = false;
			}
			else
			{
				try
				{
					// A port name that cannot be set ends the method silently, with no log entry.
					this.Port.PortName = this.ExtractFirstMatch((string)this.PortComboBox.SelectedValue);
				}
				catch (Exception)
				{
					this.Session.OpenStatus = false;
					return;
				}
				// Parsing the combo text can throw for non-numeric text, and that exception is not
				// caught here.
				this.Port.BaudRate = int.Parse(this.BaudComboBox.Text);
				this.Port.DataBits = this.Session.Data;
				if ((int)this.Session.Stop < 1)
				{
					this.Session.Stop = StopBits.One;
				}
				else
				{
					if ((int)this.Session.Stop > 3)
					{
						this.Session.Stop = StopBits.One;
					}
				}
				this.Port.StopBits = this.Session.Stop;
				this.Port.Parity = this.Session.Parity;
				this.Port.RtsEnable = this.Session.RtsEnabled;
				this.Port.DtrEnable = this.Session.DtrEnabled;
				try
				{
					this.Port.Open();
				}
				catch (Exception ex)
				{
					this.AppendLog(ex.Message);
				}
				// An Open failure is only logged, so success is judged by IsOpen rather than by
				// the try block.
				if (this.Port.IsOpen)
				{
					this.PortComboBox.IsEnabled = false;
					if (this.Session.AutoTerminal)
					{
						this.OpenConsole(null, null);
					}
					this.Session.FirmVersionLast = TextUtil.RegexReplace(this.PortComboBox.Text, "\\s*\\(.*\\)", "");
					// Restarting the watch at open makes the first chunk's timestamp the time
					// since opening.
					this.receiveWatch.Reset();
					this.receiveWatch.Start();
				}
				else
				{
					this.Session.OpenStatus = false;
				}
			}
		}
	}

	private void StartClosingPort(object sender, RoutedEventArgs e)
	{
		if (this.Port.IsOpen)
		{
            // The close runs on a separate thread, and the combo box below is re-enabled without
            // waiting for it.
            Thread thread = new Thread(new ThreadStart(this.ClosePortWhenIdle));
            thread.Start();
		}
		this.PortComboBox.IsEnabled = true;
	}

	private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
	{
		// While the port is being closed, this handler reads nothing, so no read runs into the
		// close.
		if (this.IsPortClosing)
		{
			this.isReadingPort = false;
			return;
		}
		this.isReadingPort = true;
		// The stopwatch gives the milliseconds since the previous arrival, and that gap becomes
		// the chunk's Timestamp.
		this.receiveWatch.Stop();
		double elapsedMilliseconds = this.receiveWatch.ElapsedMilliseconds;
		this.receiveWatch.Reset();
		this.receiveWatch.Start();
		byte[] array = null;
		bool received;
		if (!this.Session.isHexReveive)
		{
			string str2 = this.Port.ReadExisting();
			array = TextUtil.EncodeText(str2);
			this.Session.RxCntFast += (uint)array.Length;
			// Each text arrival pushes the one-shot drain timer back to 1000 ms, so DrainSerialPort
			// runs only after a second with no text.
			this.drainTimer.Change(-1, -1);
			this.drainTimer.Change(1000, -1);
			// In text mode an empty read means nothing arrived.
			received = !(str2 == "");
		}
		else
		{
			// Hex mode reads exactly the bytes buffered at this moment; zero bytes counts as
			// nothing received.
			array = new byte[this.Port.BytesToRead];
			this.Port.Read(array, 0, array.Length);
			this.Session.RxCntFast += (uint)array.Length;
			received = array.Length != 0;
		}
		if (received && array != null)
		{
			// The chunk pairs the raw bytes with the gap before them, for ProcessReceiveQueue to
			// use later.
			ReceivedChunk item = default(ReceivedChunk);
			item.Bytes = array;
			item.Timestamp = elapsedMilliseconds;
			lock (this.receiveQueue)
			{
				this.receiveQueue.Enqueue(item);
			}
			lock (this.HexRecvBuffer)
			{
				if (this.Session.RecvHexParse)
				{
					foreach (var packetHexViewItem1 in this.HexRecvBuffer)
					{
						packetHexViewItem1.DataIn(array);
					}
				}
			}
			lock (this.TxtRecvBuffer)
			{
				if (this.Session.RecvTxtParse)
				{
					foreach (var packetHexViewItem2 in this.TxtRecvBuffer)
					{
						packetHexViewItem2.DataIn(TextUtil.DecodeText(array));
					}
				}
			}
			// Signalled only after the queue and parser buffers are updated, so the consumer never
			// wakes to an empty handoff.
			this.dataAvailable.Set();
		}
		this.isReadingPort = false;
		if ((int)TextUtil.RefreshMode != 0)
		{
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// Timer callback that stops itself first, then counts every byte still unread into RxCnt and
	/// discards them; any exception is swallowed.
	/// </summary>
	private void DrainSerialPort(object state)
	{
		this.drainTimer.Change(-1, -1);
		try
		{
			if (this.Port.IsOpen)
			{
				this.Session.RxCnt += (uint)this.Port.BytesToRead;
				this.Port.DiscardInBuffer();
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Endless consumer loop that waits on dataAvailable and then empties receiveQueue.
	/// </summary>
	private void ProcessReceiveQueue()
	{
		for (;;)
		{
			this.dataAvailable.WaitOne();
			// Reset comes before draining, so a Set during the drain wakes the next wait and no
			// chunk is left waiting.
			this.dataAvailable.Reset();
			while (this.receiveQueue.Count != 0)
			{
				ReceivedChunk chunk;
				lock (this.receiveQueue)
				{
					chunk = this.receiveQueue.Dequeue();
				}
				if (chunk.Bytes == null)
				{
					continue;
				}
				if (!this.IsConsoleMode)
				{
					lock (this.displayLock)
					{
						// The last argument is true when the silence before this chunk was longer
						// than the time the previous chunk took on the line.
						this.SendBytes(chunk.Bytes, true, chunk.Timestamp > this.lastChunkTransmitMs);
					}
				}
				else
				{
					WriteConsole(TextUtil.DecodeText(chunk.Bytes));
				}
				// Estimates transmit time at 10 bits per byte: at 9600 baud, 9600/10=960 bytes per
				// second, so 96 bytes give 1000*96/960=100 ms.
				this.lastChunkTransmitMs = (double)(1000 * chunk.Bytes.Length) / (double)(this.Port.BaudRate / 10);
			}
		}
	}

	private void CloseConsoleOnHexDisplay(object sender, RoutedEventArgs e)
	{
		if (this.IsConsoleMode)
		{
			this.CloseConsole();
		}
	}
}
