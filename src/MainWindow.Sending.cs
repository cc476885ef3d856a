/*
 * Sends data over the serial port for the main window: once per button click, repeatedly for the
 * selected packet, or in turn through the checked entries of the selected packet group. Every send
 * goes through SendPacket, which checks that the port is open and the packet is not empty before
 * handing a PacketSender to a StepRunner. WriteFrame writes one frame, queues the same bytes
 * through QueueReceivedBytes, adds to State.TxCnt, and rearms any timer it is given. The State
 * flags CycleSend and CycleComboSend gate both repeat loops and are cleared on failure. The file
 * also applies stored server info, reports usage, and filters typing and pasting in text boxes.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ApplyServerInfo()
	{
		var updater = new SoftInfoUpdater();
		updater.Owner = this;
		var info = ConfigStore.Fetch(Module.dp<string>(2143185268), "");
		var state = new publicType.HttpSoftInfo();
		// If parsing throws, the newly built object stays in place; a null result is caught by the
		// next check.
		try {
			state = Newtonsoft.Json.JsonConvert.DeserializeObject<publicType.HttpSoftInfo>(info);
		} catch {
		}
		// Only a reply with code 1, exactly one row, and a matching title is applied; anything
		// else returns quietly.
		if (state == null) { return; }
		if (state.code != 1) { return; }
		if (state.data.rows.Count != 1) { return; }
		if (state.data.rows[0].title != Module.dn<string>(25612303)) { return; }
		updater.SoftInfo = state.data.rows[0];
		// Invoke runs Update on the window's dispatcher thread and blocks until it finishes.
		Dispatcher.Invoke(new Action(updater.Update));
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ReportUsage()
	{
		string path = Module.dn<string>(662503665);
		bool en = false;
		// holdtim is the whole minutes since State.baw, clamped to 0 when baw lies in the future;
		// e.g. 90.7 minutes gives 90.
		string json = Newtonsoft.Json.JsonConvert.SerializeObject(new publicType.HttpSoftUseDef(){title = Module.dn<string>(25612303), actived = Module.dn<string>(1733578277), softversion = State.SoftVersion, firmversion = State.FirmVersionLast, holdtim = (int)(DateTime.UtcNow - State.baw).TotalMinutes >= 0 ? (int)(DateTime.UtcNow - State.baw).TotalMinutes : 0, osversion = MainWindow.GetOsVersion(), eventtrackjson = "", ut = State.UT});
		// en is passed by reference, but its value is not read here afterwards.
		ConfigStore.Submit(path, json, ref en);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetOsVersion()
	{
		string result;
		try
		{
			var mos = new ManagementObjectSearcher(Module.dp<string>(1742472056));
			string text = "";
			// If the query returns several objects, only the last one's property is kept.
			foreach (var o in mos.Get())
			{
				var obj = (ManagementObject)o;
				text = Convert.ToString(obj[Module.dm<string>(-1010287005)]).Trim();
			}
			// A value shorter than 20 characters, or no result at all, throws here and ends in the
			// empty string.
			result = text.Substring(10, 10);
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}

	private void HandleTextBoxMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		// Clicking elsewhere takes keyboard focus away from whichever TextBox holds it.
		var o = Keyboard.FocusedElement as TextBox;
		if (o != null)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(o), null);
			Keyboard.ClearFocus();
		}
	}

	private void ShowCheckWindow(object sender, System.Windows.RoutedEventArgs e)
	{
		Window t = null;
		bool isFindMain = false;
		// An already open ContentCheckWindow is restored and brought forward instead of opening a
		// second one.
		foreach (var o in Application.Current.Windows)
		{
			t = (Window)o;
			if (t.GetType() == typeof(ContentCheckWindow))
			{
				t.Activate();
				t.WindowState = WindowState.Normal;
				isFindMain = true;
				break;
			}
		}
		if (!isFindMain)
		{
			// CheckInfo is created on first use and lives in State, so every new window opens on
			// the same object.
			if (State.CheckInfo == null)
			{
				State.CheckInfo = new publicType.ContentCheckL3();
			}
			ActiveSession = new ContentCheckWindow(State.CheckInfo){Owner = this}; ActiveSession.Show();
		}
	}

	private void SendDefaultPacket(object sender, System.Windows.RoutedEventArgs e)
	{
		SendPacket(serialPort, State.packet);
	}

	private void SendButtonPacket(object sender, System.Windows.RoutedEventArgs e)
	{
		// The clicked button's DataContext must be a PacketSendL1; any other context makes the
		// cast throw.
		var p = (publicType.PacketSendL1)(sender as Button).DataContext;
		SendPacket(serialPort, p);
	}

	private void OnCycleSendClick(object sender, System.Windows.RoutedEventArgs e)
	{
		RunCycleSend(null);
	}

	private void StopCycleSendTimer(object sender, System.Windows.RoutedEventArgs e)
	{
		// Change(-1, -1) disarms the timer but leaves State.CycleSend unchanged.
		CycleSendTimer.Change(-1, -1);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RunCycleSend(object state)
	{
		// The timer is disarmed first so no tick fires while this one is still deciding.
		CycleSendTimer.Change(-1, -1);
		if (!State.CycleSend) { return; }
		// Each failure clears CycleSend, so the loop does not resume. In text mode, a packet with
		// no text but with a tail still counts as sendable.
		if (!serialPort.IsOpen) { AppendLog(Module.dm<string>(-763258666)); State.CycleSend = false; }
		else if (State.packet.HexByteData.Length == 0 && State.packet.HexMode) { AppendLog(Module.dp<string>(-426796824)); State.CycleSend = false; }
		else if (State.packet.TxtData == "" && State.packet.TailType == 0 && !State.packet.HexMode) { AppendLog(Module.dp<string>(-426796824)); State.CycleSend = false; }
		else
		{
			// The loop continues only because this timer is handed on with the packet's Delay.
			SendPacket(serialPort, State.packet, CycleSendTimer, State.packet.Delay);
		}
	}

	private void OnComboSendClick(object sender, System.Windows.RoutedEventArgs e)
	{
		// A ComboIndex past the end, which a shorter list can cause, stops the run and resets the
		// index rather than indexing out of range.
		if (ComboIndex >= packetGroups[State.GroupSelectIndex].CycleSendList.Count)
		{
			StopComboSend(null, null);
			return;
		}
		if (packetGroups[State.GroupSelectIndex].CycleSendList.Count == 0) { return; }
		if (State.CycleLimit)
		{
			// The remaining-cycles counter is reloaded at the start of every run.
			State.CycleRemainTimes = State.CycleTimes;
		}
		RunComboSend(null);
	}

	private void StopComboSend(object sender, System.Windows.RoutedEventArgs e)
	{
		ComboSendTimer.Change(-1, -1); ComboIndex = 0;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void RunComboSend(object state)
	{
		ComboSendTimer.Change(-1, -1);
		if (!State.CycleComboSend) { return; }
		if (!serialPort.IsOpen) { AppendLog(Module.dq<string>(1470092535)); State.CycleComboSend = false; return; }
		int scanned = 0;
		// Walks forward from ComboIndex to the next checked entry, wrapping to 0 at the end of the
		// list. Each wrap counts as one finished cycle when CycleLimit is set; e.g. with
		// CycleTimes 3 the third wrap stops sending.
		while (true)
		{
			if (ComboIndex >= packetGroups[State.GroupSelectIndex].CycleSendList.Count)
			{
				ComboIndex = 0;
				if (State.CycleLimit)
				{
					State.CycleRemainTimes--;
					if (State.CycleRemainTimes <= 0) { State.CycleComboSend = false; return; }
				}
			}
			// scanned counts unchecked entries. Once it reaches the list length, nothing is
			// checked; e.g. three unchecked entries stop the run after three steps.
			if (packetGroups[State.GroupSelectIndex].CycleSendList[ComboIndex].Checked) { break; }
			scanned++;
			if (scanned >= packetGroups[State.GroupSelectIndex].CycleSendList.Count) { AppendLog(Module.dn<string>(132300783)); State.CycleComboSend = false; return; }
			ComboIndex++;
		}
		var p = packetGroups[State.GroupSelectIndex].CycleSendList[ComboIndex];

		// These are the same emptiness checks as in SendPacket, but here they stop the loop
		// without a log line.
		if (p.HexMode)
		{
			if (p.HexByteData.Length == 0) { State.CycleComboSend = false; return; }
		}
		else
		{
			if (p.TxtData == "" && p.TailType == 0) { State.CycleComboSend = false; return; }
		}

		SendPacket(serialPort, p, ComboSendTimer, p.Delay);
		// The index moves past the sent entry so the next tick starts at the following one.
		ComboIndex++;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SendPacket(System.IO.Ports.SerialPort port, publicType.PacketSendL1 packet, System.Threading.Timer timer = null, int delay = 0)
	{
		var sender = new PacketSender();
		sender.Sender = packet;
		sender.Owner = this;
		sender.Port = port;
		sender.Timer = timer;
		// Counter receives the delay in milliseconds; the PacketSender is built before the port
		// check.
		sender.Counter = delay;
		if (!serialPort.IsOpen)
		{
			AppendLog(Module.dn<string>(-1479645559));
			return;
		}
		if (packet.HexMode)
		{
			if (packet.HexByteData.Length == 0)
			{
				AppendLog(Module.dn<string>(132300783));
				return;
			}
		}
		else if (packet.TxtData == "" && packet.TailType == 0)
		{
			AppendLog(Module.dn<string>(132300783));
			return;
		}
		// The actual write is left to sender.SendPackets, run through StepRunner.
		new StepRunner(new Action<int>(sender.SendPackets)).Start();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void WriteFrame(System.IO.Ports.SerialPort port, bool hexMode, byte[] data, string text, publicType.TailTypeDef tailType, System.Threading.Timer timer = null, int delay = 0)
	{
		try
		{
			if (hexMode)
			{
				// sendLock covers only the queueing of the outgoing bytes; port.Write happens
				// outside it.
				lock (sendLock)
				{
					QueueReceivedBytes(data, false, true);
				}
				port.Write(data, 0, data.Length);
				// TxCnt counts bytes, not frames.
				State.TxCnt += (uint)data.Length;
			}
			else
			{
				string tt = "";
				// Any TailTypeDef other than the three listed adds no tail.
				switch (tailType)
				{
				case publicType.TailTypeDef.CRLF:
					tt = Module.dm<string>(-2031967552);
					break;
				case publicType.TailTypeDef.CR:
					tt = Module.dr<string>(962118296);
					break;
				case publicType.TailTypeDef.LF:
					tt = Module.dn<string>(712608387);
					break;
				}
				// Escapes are processed before the tail is added, so the tail itself is never
				// escape-processed.
				text = AppHelper.ProcessEscapes(text);
				lock (sendLock)
				{
					QueueReceivedBytes(port.Encoding.GetBytes(text + tt), false, true);
				}
				port.Write(text + tt);
				// The count uses the encoded byte length, so a multibyte character adds more than
				// one.
				State.TxCnt += (uint)port.Encoding.GetBytes(text + tt).Length;
			}
			// A delay of 0 leaves the timer disarmed, which ends a repeat loop after this frame.
			if (timer != null && delay > 0)
			{
				timer.Change(delay, -1);
			}
		}
		catch (Exception exc)
		{
			// Any failure logs the message and stops both repeat loops; the timer is not rearmed.
			AppendLog(exc.Message);
			State.CycleSend = false;
			State.CycleComboSend = false;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
	{
		// Tag must hold a bool that switches this filter on; a non-bool Tag makes the cast throw.
		if ((bool)(sender as System.Windows.Controls.TextBox).Tag)
		{
			// Typed text matching the pattern is rejected and logged.
			if (new Regex(Module.dn<string>(-1208734547)).IsMatch(e.Text))
			{
				AppendLog(Module.dm<string>(-943643672));
				e.Handled = true;
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnPasteCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
	{
		if ((bool)(sender as System.Windows.Controls.TextBox).Tag)
		{
			if (e.Command == ApplicationCommands.Paste)
			{
				string data = Clipboard.GetText();
				if (new Regex(Module.dq<string>(-550308868)).IsMatch(data))
				{
					AppendLog(Module.dn<string>(964946074));
					e.Handled = true;
				}
				else
				{
					// Otherwise the clipboard itself is rewritten without the strings used for the
					// CR and LF tails, and the paste then proceeds with that text.
					Clipboard.SetText(data.Replace(Module.dr<string>(962118296), "").Replace(Module.dn<string>(712608387), ""));
				}
			}
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnHexTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
	{
		// Typed text matching this pattern never reaches the hex box.
		if (new Regex(Module.dm<string>(-1709980771)).IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}

	private void OnTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	{
		// Enter ends editing by dropping focus. Space is swallowed and never inserted.
		if (e.Key == System.Windows.Input.Key.Return)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((System.Windows.Controls.TextBox)sender), null);
			Keyboard.ClearFocus();
			e.Handled = true;
		}
		else if (e.Key == System.Windows.Input.Key.Space)
		{
			e.Handled = true;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string data = Clipboard.GetText();
			// A matching clipboard text blocks the paste; otherwise the default paste runs.
			if (new Regex(Module.dp<string>(1206926755)).IsMatch(data))
			{
				e.Handled = true;
			}
		}
	}
}
