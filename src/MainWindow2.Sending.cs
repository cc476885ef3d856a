/*
 * Sends packets over a serial port from this window, either once (button or Enter key), repeatedly
 * for the session packet through cycleTimer, or in turn through the checked entries of the
 * selected group's CycleSendList through comboTimer. Each send checks that the port is open and
 * that there is data, then hands a PacketSender to an StaActionQueue. WritePacket echoes the bytes
 * to the log, writes them, adds them to Session.TxCnt and re-arms any timer it was given. A write
 * error turns both cycle modes off. The rest filters hex and numeric text boxes, normalizes delay
 * boxes, saves packet groups on Ctrl+S and passes log output to the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.IO.Ports;
using Debug = System.Diagnostics.Debug;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using publicType;
using TextBox = System.Windows.Controls.TextBox;

public partial class MainWindow2 : Window
{
	private void OnSendClick(object sender, RoutedEventArgs e) => SendPacket(Port, Session.packet);

	private void OnSendButtonClick(object sender, RoutedEventArgs e)
	{
		var packet = (PacketSendL1)GetDataContext(sender as Button);
		SendPacket(Port, packet);
	}

	private void OnCycleSendChecked(object sender, RoutedEventArgs e) => SendCycleItem(null);

	private void OnCycleSendUnchecked(object sender, RoutedEventArgs e) => ChangeTimer(cycleTimer, -1, -1);

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SendCycleItem(object state)
	{
		// Disarming first means the cycle goes on only if this call's send re-arms the timer, so
		// every early return below ends it.
		ChangeTimer(cycleTimer, -1, -1);
		if (!Session.CycleSend)
			return;

		if (!IsPortOpen(Port))
		{
			AppendLog("COM port is not yet opened!");
			Session.CycleSend = false;
			return;
		}

		// Blank means hex mode with no bytes, or text mode with empty text and no tail; empty text
		// with a CR/LF tail still sends the tail alone.
		if (Session.packet.HexMode && Session.packet.HexByteData.Length == 0 || !Session.packet.HexMode && TextUtil.IsEqualText(Session.packet.TxtData, "") && Session.packet.TailType == TailTypeDef.NONE)
		{
			AppendLog("You should enter something to be sent!");
			Session.CycleSend = false;
			return;
		}

		// Passing the timer and the packet's delay lets WritePacket re-arm cycleTimer after a
		// successful write, which calls this method again and keeps the cycle going.
		SendPacket(Port, Session.packet, cycleTimer, Session.packet.Delay);
	}

	private void OnCycleComboClick(object sender, RoutedEventArgs e)
	{
		// An out-of-range index or an empty list stops the combo and resets comboIndex to 0.
		if (comboIndex >= PacketGroups[Session.GroupSelectIndex].CycleSendList.Count || PacketGroups[Session.GroupSelectIndex].CycleSendList.Count == 0)
		{
			OnStopComboClick(null, null);
			return;
		}

		// Each combo start restores the full repeat count before the first item goes out.
		if (Session.CycleLimit)
			Session.CycleRemainTimes = Session.CycleTimes;
		SendComboItem(null);
	}

	private void OnStopComboClick(object sender, RoutedEventArgs e)
	{
		ChangeTimer(comboTimer, -1, -1);
		comboIndex = 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SendComboItem(object state)
	{
		ChangeTimer(comboTimer, -1, -1);
		if (!Session.CycleComboSend)
		{
			comboIndex = 0;
			return;
		}

		if (!IsPortOpen(Port))
		{
			AppendLog("Com port is not yet opened!");
			Session.CycleComboSend = false;
			return;
		}

		// i counts entries skipped while looking for a checked one. Running past the end wraps to
		// 0 and, with CycleLimit on, uses up one repeat. Example: CycleTimes 2 stops at the second
		// wrap, after two passes. If i reaches Count, no entry is checked and the combo stops.
		var i = 0;
		while (true)
		{
			if (comboIndex >= PacketGroups[Session.GroupSelectIndex].CycleSendList.Count)
			{
				comboIndex = 0;
				if (Session.CycleLimit)
				{
					Session.CycleRemainTimes--;
					if (Session.CycleRemainTimes <= 0)
					{
						Session.CycleComboSend = false;
						return;
					}
				}
			}

			if (PacketGroups[Session.GroupSelectIndex].CycleSendList[comboIndex].Checked)
				break;

			i++;
			if (i >= PacketGroups[Session.GroupSelectIndex].CycleSendList.Count)
			{
				Session.CycleComboSend = false;
				return;
			}

			comboIndex++;
		}

		// The chosen entry is blank-checked here because only Checked was tested in the loop.
		var pack = PacketGroups[Session.GroupSelectIndex].CycleSendList[comboIndex];
		// if entering data to be sent is blank
		if (pack.HexMode && pack.HexByteData.Length == 0 || !pack.HexMode && TextUtil.IsEqualText(pack.TxtData, "") && pack.TailType == TailTypeDef.NONE)
		{
			AppendLog("No data to send for packet ");
			Session.CycleComboSend = false;
			return;
		}

		// comboTimer and the entry's own Delay are passed the same way the cycle path passes
		// cycleTimer, so each entry may have its own gap.
		SendPacket(Port, pack, comboTimer, pack.Delay);
		// Advancing after the send makes the next tick start its search at the following entry.
		comboIndex++;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SendPacket(SerialPort port, PacketSendL1 packet, Timer sendTimer = null, int timeout = 0, bool sendOnEnter = false)
	{
		if (!IsPortOpen(Port))
		{
			AppendLog("Com port is not yet opened!");
			return;
		}

		// if entering data to be sent is blank
		if (packet.HexMode && packet.HexByteData.Length == 0 || !packet.HexMode && TextUtil.IsEqualText(packet.TxtData, "") && packet.TailType == TailTypeDef.NONE)
		{
			AppendLog("You should enter something to be sent!");
			return;
		}

		// PacketSender carries every argument into the action, which runs later on the STA thread
		// with an int state.
		var sender = new PacketSender();
		sender.Packet = packet;
		sender.Owner = this;
		sender.Port = port;
		sender.SendTimer = sendTimer;
		sender.Timeout = timeout;
		sender.SendOnEnter = sendOnEnter;
		new StaActionQueue(new Action<int>(state =>
		{
			sender.Send(state);
			// Sends started by Enter skip the success message.
			if (!sendOnEnter)
				AppendLog("Success send!");
		})).RunOnStaThread();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void WritePacket(SerialPort port, bool hexMode, byte[] data, string text, TailTypeDef tailType, Timer timer = null, int timeout = 0)
	{
		try
		{
			if (hexMode)
			{
				// Only the display call runs under displayLock; the port write itself runs outside the
				// lock.
				lock (displayLock)
				{
					// hasPending false with isReady true shows the sent bytes only when both log
					// flags are on (see SendBytes).
					SendBytes(data, false, true);
				}

				WriteBytes(port, data, 0, data.Length);
				Session.TxCnt += (uint)data.Length;
			}
			else
			{
				// Special characters are escaped before the tail is added, so the tail itself is
				// never escaped.
				text = TextUtil.EscapeSpecialChars(text);
				string tail;
				switch (tailType)
				{
					case TailTypeDef.NONE:
						tail = "";
						break;
					case TailTypeDef.CR:
						tail = "\r";
						break;
					case TailTypeDef.LF:
						tail = "\n";
						break;
					case TailTypeDef.CRLF:
						tail = "\r\n";
						break;
					default:
						tail = "";
						break;
				}

				lock (displayLock)
				{
					// The echo and the byte count both use the port's encoding, so TxCnt counts
					// bytes, not characters: "AB" with CRLF adds 4 in a one-byte encoding.
					SendBytes(TextUtil.GetEncodedBytes(GetPortEncoding(port), TextUtil.ConcatStrings(text, tail)), false, true);
				}

				WriteToPort(port, TextUtil.ConcatStrings(text, tail));
				Session.TxCnt += (uint)GetByteCount(GetPortEncoding(port), TextUtil.ConcatStrings(text, tail));
			}

			// A period of -1 arms the timer for one tick; a timeout of 0 leaves it stopped.
			if (timer != null && timeout > 0)
				ChangeTimer(timer, timeout, -1);
		}
		catch (Exception ex)
		{
			// Any failure stops both cycle modes, and the timer is not re-armed because that step
			// is skipped.
			AppendLog(GetExceptionMessage(ex));
			Session.CycleSend = false;
			Session.CycleComboSend = false;
		}
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnTextBoxPreviewInput(object sender, TextCompositionEventArgs e)
	{
		// A Tag of true marks a hex box; each typed piece must be a hex digit or a space,
		// otherwise input is cancelled.
		if ((bool)GetTag(sender as TextBox))
		{
			if (!RegexIsMatch(TextUtil.CreateRegex("^[A-F|a-f|0-9| ]$"), GetCompositionText(e)))
			{
				AppendLog("Invalid character of Hex format!");
				SetHandled(e, true);
			}
		}
	}

	private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
	{
		// This applies only to text boxes (Tag false) with enter-send on; sendOnEnter true turns
		// off the success log for these sends.
		if (!(bool)GetTag(sender as TextBox) && Session.isEnterSend)
		{
			if (GetKey(e) == Key.Return)
			{
				SendPacket(Port, Session.packet, null, 0, true);
				SetHandled(e, true);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnTextPasted(object sender, ExecutedRoutedEventArgs e)
	{
		if ((bool)GetTag(sender as TextBox))
		{
			// A paste with any character other than hex digits and spaces is cancelled as a whole.
			if (GetCommand(e) == (object)GetPasteCommand())
			{
				var text = GetClipboardText();
				if (!RegexIsMatch(TextUtil.CreateRegex("^[A-F|a-f|0-9| ]*$"), text))
				{
					AppendLog("Found non Hex characters, have removed automatically!");
					SetHandled(e, true);
				}
				else
				{
					// Carriage returns and line feeds are stripped from accepted clipboard text, and
					// the result is written back to the clipboard.
					SetClipboardData(ReplaceText(ReplaceText(text, "\r", ""), "\n", ""));
				}
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnTextInputFilter(object sender, TextCompositionEventArgs e)
	{
		// Only digits and spaces may be typed into these boxes.
		if (!RegexIsMatch(TextUtil.CreateRegex("^[0-9| ]$"), GetCompositionText(e)))
			SetHandled(e, true);
	}

	private void OnTextBoxEnterKey(object sender, KeyEventArgs e)
	{
		if (GetKey(e) == Key.Return)
		{
			// Return moves focus out of the box's focus scope and clears keyboard focus; Space is
			// always swallowed.
			SetFocusedElement(GetFocusScope((TextBox)sender), null);
			ClearKeyboardFocus();
		}

		if (GetKey(e) == Key.Space)
			SetHandled(e, true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnClipboardCommand(object sender, ExecutedRoutedEventArgs e)
	{
		if (GetCommand(e) == (object)GetPasteCommand())
		{
			var text = GetClipboardText();
			// An empty clipboard matches the pattern, so that paste goes ahead.
			if (!RegexIsMatch(TextUtil.CreateRegex("^[0-9| ]*$"), text))
				SetHandled(e, true);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void NormalizeDelayBox(object sender, RoutedEventArgs e)
	{
		var textBox = sender as TextBox;
		try
		{
			// "0" and text that cannot be parsed both become 1000; "250" stays "250".
			var value = ParseInt(GetTextBoxText(textBox));
			if (value == 0)
				value = 1000;
			SetTextBoxText(textBox, value.ToString());
		}
		catch (Exception)
		{
			SetTextBoxText(textBox, "1000");
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SavePacketGroups(object sender, KeyEventArgs e)
	{
		// 保存数据：Ctrl + S
		if (GetModifiers(GetKeyboardDevice(e)) == ModifierKeys.Control && GetKey(e) == Key.S)
		{
			try
			{
				var json = SerializeToJson(PacketGroups);

				var folder = TextUtil.ConcatStrings(GetEnvironmentVariable("APPDATA"), "\\RenteVia");
				if (!DirectoryExists(folder))
					CreateDirectory(folder);
				var path = TextUtil.ConcatStrings(folder, "\\PacketGroups.json");

				// FileMode.Create replaces any earlier PacketGroups.json.
				var fileStream = OpenFileStream(path, FileMode.Create);
				var writer = CreateStreamWriter(fileStream);
				WriteText(writer, json);
				FlushTextWriter(writer);
				CloseTextWriter(writer);
				CloseStream(fileStream);
				AppendLog("Automatically store config file");
			}
			catch (Exception ex)
			{
				AppendLog(GetExceptionMessage(ex));
			}

			// The key is marked handled even when saving failed.
			SetHandled(e, true);
		}
	}

	public void AppendLog(string message)
	{
		var context = new LogContext();
		context.Owner = this;
		context.Target = message;
		// The message is wrapped in a LogContext and passed to the window's dispatcher, so the log
		// can be written from the send threads.
		InvokeOnDispatcher(GetDispatcher(this), context.Send);
	}

	private void RefreshLogView(object state)
	{
		// Dispatching happens only when OutputBuffer holds text.
		if (GetBuilderLength(OutputBuffer) > 0)
			InvokeOnDispatcher(GetDispatcher(this), RefreshOutput);
	}

	public void SendBytes(byte[] data, bool hasPending, bool isReady)
	{
		var writer = new LogWriter();
		writer.Data = data;
		writer.Owner = this;
		writer.IsReady = isReady;
		writer.HasPending = hasPending;
		// When nothing is pending, the echo is dropped unless both log mode and send-log mode are
		// on.
		if (!hasPending && (!Session.isLogMode || !Session.isSendLogMode))
			return;

		InvokeOnDispatcher(GetDispatcher(this), writer.WriteLog);
	}
}
