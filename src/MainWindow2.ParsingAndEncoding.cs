/*
 * Handles the window's receive-parsing, encoding and send-text binding actions. The parse handlers
 * walk the selected packet group's checked hex or text receive definitions and validate each one.
 * Valid ones are copied into HexRecvBuffer or TxtRecvBuffer under a lock on that buffer, and the
 * first invalid one stops the parse with a message; the clear handlers empty the same buffers
 * under the same lock. The encoding handlers keep the menu items, Session.EncodeSel, the port
 * encoding and TextUtil.DefaultEncoding in step. The rest rebind a send TextBox's Text to a
 * PacketSendL1 according to its HexMode, open modal field editors, or send a packet while the port
 * is open.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

public partial class MainWindow2 : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
{
	/// <summary>
	/// Validates every checked receive definition of the selected group in list order. A valid one
	/// (NoTailAndCheck, or any code not listed) is wrapped, appended to HexRecvBuffer, and the loop
	/// goes on. The first listed error shows a message, clears Session.RecvHexParse and returns,
	/// and entries already appended stay in the buffer. Example: entries 1 and 2 checked, 1 valid
	/// and 2 NoHead, leaves entry 1 in the buffer and shows a NoHead message for 2.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ParseHexRecv(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.RecvHexErroTypeDef recvHexErroTypeDef;
		// An empty list skips straight to clearing RecvHexParse, with no message.
		if (this.PacketGroups[this.Session.GroupSelectIndex].RecvHexList.Count != 0)
		{
			// flag records whether any entry was checked; after the loop it decides between a
			// silent return and the nothing-selected message.
			bool flag = false;
			using (System.Collections.Generic.IEnumerator<publicType.PacketRecvL1> enumerator = this.PacketGroups[this.Session.GroupSelectIndex].RecvHexList.GetEnumerator())
			{
				while (TextUtil.MoveNextItem(enumerator))
				{
					publicType.PacketRecvL1 packetRecvL1 = enumerator.Current;
					if (packetRecvL1.Checked)
					{
						flag = true;
						// The returned code picks one of the messages below; only the default path
						// keeps the loop going.
						recvHexErroTypeDef = TextUtil.ValidateHexPacket(packetRecvL1);
						switch (recvHexErroTypeDef)
						{
						case publicType.RecvHexErroTypeDef.NoContent:
							// Each error message is built by ConcatThree from a fixed prefix, the
							// entry's Number and a fixed suffix.
							this.ShowMessage(Module.dn<string>(-663340244), ConcatThree(Module.dl<string>(-487528305), packetRecvL1.Number.ToString(), Module.dp<string>(967138732)));
							break;
						case publicType.RecvHexErroTypeDef.NoHead:
							this.ShowMessage(Module.dm<string>(-551114994), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dn<string>(-1096089921)));
							break;
						case publicType.RecvHexErroTypeDef.HeadMore:
							this.ShowMessage(Module.dq<string>(-771995050), ConcatThree(Module.dl<string>(-487528305), packetRecvL1.Number.ToString(), Module.dl<string>(-1927266306)));
							break;
						case publicType.RecvHexErroTypeDef.NumberMore:
							this.ShowMessage(Module.dq<string>(-771995050), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dl<string>(302226920)));
							break;
						case publicType.RecvHexErroTypeDef.IdMore:
							this.ShowMessage(Module.dq<string>(-771995050), ConcatThree(Module.dq<string>(-801251537), packetRecvL1.Number.ToString(), Module.dm<string>(568633683)));
							break;
						case publicType.RecvHexErroTypeDef.LenMore:
							this.ShowMessage(Module.dm<string>(-551114994), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dq<string>(-1502153715)));
							break;
						case publicType.RecvHexErroTypeDef.AnyMore:
							this.ShowMessage(Module.dm<string>(-551114994), ConcatThree(Module.dm<string>(998059199), packetRecvL1.Number.ToString(), Module.dl<string>(-517868860)));
							break;
						case publicType.RecvHexErroTypeDef.TailMore:
							this.ShowMessage(Module.dl<string>(1402124968), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dn<string>(185186102)));
							break;
						case publicType.RecvHexErroTypeDef.AnyButNoLen:
							this.ShowMessage(Module.dp<string>(-590897973), ConcatThree(Module.dl<string>(-487528305), packetRecvL1.Number.ToString(), Module.dp<string>(704046243)));
							break;
						case publicType.RecvHexErroTypeDef.MsgLenSBigE:
							this.ShowMessage(Module.dm<string>(-551114994), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dl<string>(2039662678)));
							break;
						case publicType.RecvHexErroTypeDef.CheckSBigE:
							this.ShowMessage(Module.dn<string>(-663340244), ConcatThree(Module.dn<string>(-249180659), packetRecvL1.Number.ToString(), Module.dl<string>(1438173316)));
							break;
						case publicType.RecvHexErroTypeDef.CheckRangeBeforeId:
							this.ShowMessage(Module.dp<string>(-590897973), ConcatThree(Module.dm<string>(998059199), packetRecvL1.Number.ToString(), Module.dp<string>(-469411804)));
							break;
						case publicType.RecvHexErroTypeDef.AnyOutLen:
							this.ShowMessage(Module.dq<string>(-771995050), ConcatThree(Module.dl<string>(-487528305), packetRecvL1.Number.ToString(), Module.dl<string>(-1125452070)));
							break;
						case publicType.RecvHexErroTypeDef.NoTailAndCheck:
						// NoTailAndCheck shares the default path, so it is accepted rather than
						// reported.
						default:
						{
							// The list is held in a local so the object released in finally is the
							// same one that was locked, even if the field were reassigned
							// meanwhile.
							System.Collections.Generic.List<publicType.PacketRecvL1Wrapper> list = this.HexRecvBuffer;
							bool flag2 = false;
							try
							{
								EnterMonitor(list, ref flag2);
								this.HexRecvBuffer.Add(new publicType.PacketRecvL1Wrapper(packetRecvL1));
							}
							finally
							{
								// The release runs only when EnterMonitor set flag2.
								if (flag2)
								{
									ExitMonitor(list);
								}
							}
							// continue skips the shared reset-and-return below, which only the
							// error cases reach.
							continue;
						}
						}
						// Any error ends the whole parse; later checked entries are not validated.
						this.Session.RecvHexParse = false;
						return;
					}
				}
			}
			// When at least one entry was checked and all of them passed, RecvHexParse is left as
			// it was, unlike every other exit.
			if (flag)
			{
				return;
			}
			this.ShowMessage(Module.dn<string>(-663340244), Module.dm<string>(1333145984));
		}
		this.Session.RecvHexParse = false;
	}

	/// <summary>
	/// Empties HexRecvBuffer under the same lock the parse handler takes for appending, so a clear
	/// cannot interleave with an Add.
	/// </summary>
	private void ClearHexRecv(object b, System.Windows.RoutedEventArgs e)
	{
		System.Collections.Generic.List<publicType.PacketRecvL1Wrapper> list = this.HexRecvBuffer;
		bool flag = false;
		try
		{
			EnterMonitor(list, ref flag);
			this.HexRecvBuffer.Clear();
		}
		finally
		{
			if (flag)
			{
				ExitMonitor(list);
			}
		}
	}

	/// <summary>
	/// Text counterpart of ParseHexRecv: checked entries that pass TextUtil.ValidateTxtPacket go
	/// into TxtRecvBuffer, and the first of the four listed errors shows a message, clears
	/// Session.RecvTxtParse and ends the parse, keeping entries already added.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void ParseTxtRecv(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.RecvTxtErroTypeDef recvTxtErroTypeDef;
		// As in the hex parse, an empty list only clears RecvTxtParse.
		if (this.PacketGroups[this.Session.GroupSelectIndex].RecvTxtList.Count != 0)
		{
			bool flag = false;
			using (System.Collections.Generic.IEnumerator<publicType.PacketRecvTxtL1> enumerator = this.PacketGroups[this.Session.GroupSelectIndex].RecvTxtList.GetEnumerator())
			{
				while (TextUtil.MoveNextItem(enumerator))
				{
					publicType.PacketRecvTxtL1 packetRecvTxtL = enumerator.Current;
					if (packetRecvTxtL.Checked)
					{
						flag = true;
						recvTxtErroTypeDef = TextUtil.ValidateTxtPacket(packetRecvTxtL);
						switch (recvTxtErroTypeDef)
						{
						case publicType.RecvTxtErroTypeDef.NoContent:
							this.ShowMessage(Module.dl<string>(1402124968), ConcatThree(Module.dm<string>(998059199), packetRecvTxtL.Number.ToString(), Module.dn<string>(230451706)));
							break;
						case publicType.RecvTxtErroTypeDef.NoHeadAndTail:
							this.ShowMessage(Module.dp<string>(-590897973), ConcatThree(Module.dm<string>(998059199), packetRecvTxtL.Number.ToString(), Module.dl<string>(-1988076101)));
							break;
						case publicType.RecvTxtErroTypeDef.NoSplit:
							this.ShowMessage(Module.dm<string>(-551114994), ConcatThree(Module.dp<string>(-1637035934), packetRecvTxtL.Number.ToString(), Module.dl<string>(-997867317)));
							break;
						case publicType.RecvTxtErroTypeDef.NoMatchText:
							this.ShowMessage(Module.dq<string>(-771995050), ConcatThree(Module.dp<string>(-1637035934), packetRecvTxtL.Number.ToString(), Module.dq<string>(-149304397)));
							break;
						// Any code other than the four listed errors counts as valid.
						default:
						{
							// Captured in a local for the same lock-and-release pairing as the hex
							// buffer.
							System.Collections.Generic.List<publicType.PacketRecvTxtL1Wrapper> list = this.TxtRecvBuffer;
							bool flag2 = false;
							try
							{
								EnterMonitor(list, ref flag2);
								this.TxtRecvBuffer.Add(new publicType.PacketRecvTxtL1Wrapper(packetRecvTxtL));
							}
							finally
							{
								if (flag2)
								{
									ExitMonitor(list);
								}
							}
							continue;
						}
						}
						this.Session.RecvTxtParse = false;
						return;
					}
				}
			}
			// All checked entries passed, so RecvTxtParse is not cleared here.
			if (flag)
			{
				return;
			}
			this.ShowMessage(Module.dl<string>(1402124968), Module.dm<string>(1333145984));
		}
		this.Session.RecvTxtParse = false;
	}

	/// <summary>
	/// Text counterpart of ClearHexRecv, locking TxtRecvBuffer.
	/// </summary>
	private void ClearTxtRecv(object b, System.Windows.RoutedEventArgs e)
	{
		System.Collections.Generic.List<publicType.PacketRecvTxtL1Wrapper> list = this.TxtRecvBuffer;
		bool flag = false;
		try
		{
			EnterMonitor(list, ref flag);
			this.TxtRecvBuffer.Clear();
		}
		finally
		{
			if (flag)
			{
				ExitMonitor(list);
			}
		}
	}

	/// <summary>
	/// Opens a modal MainWindow for the clicked button's hex field, owned by this window. Nothing
	/// opens when the sender is not a Button, its DataContext is not a RecvHexFieldContentL2, or
	/// DataConvert is null.
	/// </summary>
	private void OpenHexFieldEditor(object b, System.Windows.RoutedEventArgs e)
	{
		System.Windows.Controls.Button button = b as System.Windows.Controls.Button;
		if (button != null)
		{
			publicType.RecvHexFieldContentL2 recvHexFieldContentL = GetDataContext(button) as publicType.RecvHexFieldContentL2;
			if (recvHexFieldContentL != null && recvHexFieldContentL.DataConvert != null)
			{
				MainWindow mainWindow = new MainWindow(recvHexFieldContentL.DataConvert);
				TextUtil.SetOwner(mainWindow, this);
				TextUtil.ShowDialogWindow(mainWindow);
			}
		}
	}

	/// <summary>
	/// Unlike the hex editor, only the row object itself is checked, and the whole
	/// RecvTxtFieldContentL2 is handed to ExpressionDialog.
	/// </summary>
	private void OpenTxtFieldEditor(object b, System.Windows.RoutedEventArgs e)
	{
		System.Windows.Controls.Button button = b as System.Windows.Controls.Button;
		if (button != null)
		{
			publicType.RecvTxtFieldContentL2 recvTxtFieldContentL = GetDataContext(button) as publicType.RecvTxtFieldContentL2;
			if (recvTxtFieldContentL != null)
			{
				ExpressionDialog expressionDialog = new ExpressionDialog(recvTxtFieldContentL);
				TextUtil.SetOwner(expressionDialog, this);
				TextUtil.ShowDialogWindow(expressionDialog);
			}
		}
	}

	/// <summary>
	/// Picks a branch by the clicked item's name. Each branch unchecks two of the three encoding
	/// items and then stores the same choice in Session.EncodeSel, the port's encoding and
	/// TextUtil.DefaultEncoding. The GB2312 branch leaves AsciiMenuItem untouched, the UTF8 branch
	/// leaves Utf8MenuItem, and the ASCII branch leaves OtherEncodingMenuItem. A name matching none
	/// of the three changes nothing.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void SetEncoding(object b, System.Windows.RoutedEventArgs e)
	{
		System.Windows.Controls.MenuItem menuItem = b as System.Windows.Controls.MenuItem;
		if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dq<string>(-1088418030)))
		{
			SetChecked(this.Utf8MenuItem, false);
			SetChecked(this.OtherEncodingMenuItem, false);
			this.Session.EncodeSel = publicType.EncodeSet.GB2312;
			SetPortEncoding(this.Port, TextUtil.GetEncodingByName(Module.dp<string>(142260646)));
			TextUtil.DefaultEncoding = publicType.EncodeSet.GB2312;
			return;
		}
		if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dm<string>(663684550)))
		{
			SetChecked(this.AsciiMenuItem, false);
			SetChecked(this.OtherEncodingMenuItem, false);
			this.Session.EncodeSel = publicType.EncodeSet.UTF8;
			SetPortEncoding(this.Port, TextUtil.GetEncodingByName(Module.dl<string>(1007311698)));
			TextUtil.DefaultEncoding = publicType.EncodeSet.UTF8;
			return;
		}
		if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dm<string>(-1332216206)))
		{
			SetChecked(this.Utf8MenuItem, false);
			SetChecked(this.AsciiMenuItem, false);
			this.Session.EncodeSel = publicType.EncodeSet.ASCII;
			SetPortEncoding(this.Port, TextUtil.GetAsciiEncoding());
			TextUtil.DefaultEncoding = publicType.EncodeSet.ASCII;
		}
	}

	/// <summary>
	/// Empty handler; events wired to it have no effect.
	/// </summary>
	private void DoNothing(object b, System.Windows.RoutedEventArgs e)
	{
	}

	/// <summary>
	/// When the sender's name matches one of three names, the paired menu item is set checked if it
	/// is not already. A name matching none changes nothing.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void UpdateEncodingMenus(object b, System.Windows.RoutedEventArgs e)
	{
		System.Windows.Controls.MenuItem menuItem = b as System.Windows.Controls.MenuItem;
		if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dp<string>(1366202663)))
		{
			if (!IsMenuItemChecked(this.AsciiMenuItem))
			{
				SetChecked(this.AsciiMenuItem, true);
			}
		}
		else if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dq<string>(814884126)))
		{
			if (!IsMenuItemChecked(this.Utf8MenuItem))
			{
				SetChecked(this.Utf8MenuItem, true);
			}
		}
		else if (TextUtil.IsEqualText(GetElementName(menuItem), Module.dl<string>(-1198320876)) && !IsMenuItemChecked(this.OtherEncodingMenuItem))
		{
			SetChecked(this.OtherEncodingMenuItem, true);
		}
	}

	/// <summary>
	/// The CheckBox's DataContext is the row's PacketSendL1. Its ListViewItem comes from
	/// CycleSendView's container generator, and the named TextBox inside that row is rebound for
	/// the packet's current HexMode.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnCycleRowHexChecked(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.PacketSendL1 packetSendL = (publicType.PacketSendL1)GetDataContext(b as System.Windows.Controls.CheckBox);
		System.Windows.Controls.TextBox textBox = ImageTreeFinder.FindNamedElement<System.Windows.Controls.TextBox>((System.Windows.Controls.ListViewItem)GetContainerFromItem(GetItemContainerGenerator(this.CycleSendView), packetSendL), Module.dp<string>(1638145547));
		this.BindPacketSend(textBox, packetSendL);
	}

	/// <summary>
	/// Same steps as the checked handler, so toggling either way rebinds to whatever HexMode now
	/// holds.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnCycleRowHexUnchecked(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.PacketSendL1 packetSendL = (publicType.PacketSendL1)GetDataContext(b as System.Windows.Controls.CheckBox);
		System.Windows.Controls.TextBox textBox = ImageTreeFinder.FindNamedElement<System.Windows.Controls.TextBox>((System.Windows.Controls.ListViewItem)GetContainerFromItem(GetItemContainerGenerator(this.CycleSendView), packetSendL), Module.dp<string>(1638145547));
		this.BindPacketSend(textBox, packetSendL);
	}

	/// <summary>
	/// Same rebinding as OnCycleRowHexChecked, for the init list.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnInitRowHexChecked(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.PacketSendL1 packetSendL = (publicType.PacketSendL1)GetDataContext(b as System.Windows.Controls.CheckBox);
		System.Windows.Controls.TextBox textBox = ImageTreeFinder.FindNamedElement<System.Windows.Controls.TextBox>((System.Windows.Controls.ListViewItem)GetContainerFromItem(GetItemContainerGenerator(this.InitSendView), packetSendL), Module.dl<string>(-1034301720));
		this.BindPacketSend(textBox, packetSendL);
	}

	/// <summary>
	/// Identical steps to OnInitRowHexChecked, using InitSendView and the same element name.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnInitRowHexUnchecked(object b, System.Windows.RoutedEventArgs e)
	{
		publicType.PacketSendL1 packetSendL = (publicType.PacketSendL1)GetDataContext(b as System.Windows.Controls.CheckBox);
		System.Windows.Controls.TextBox textBox = ImageTreeFinder.FindNamedElement<System.Windows.Controls.TextBox>((System.Windows.Controls.ListViewItem)GetContainerFromItem(GetItemContainerGenerator(this.InitSendView), packetSendL), Module.dl<string>(-1034301720));
		this.BindPacketSend(textBox, packetSendL);
	}

	/// <summary>
	/// Rebinds SendTextBox to Session.packet; RefreshPacketTextAlt does exactly the same.
	/// </summary>
	private void RefreshPacketText(object b, System.Windows.RoutedEventArgs e)
	{
		this.BindPacketSend(this.SendTextBox, this.Session.packet);
	}

	private void RefreshPacketTextAlt(object b, System.Windows.RoutedEventArgs e)
	{
		this.BindPacketSend(this.SendTextBox, this.Session.packet);
	}

	/// <summary>
	/// Binds a packet TextBox from its own DataContext when it loads, so newly created rows get the
	/// mode-specific binding without a checkbox event.
	/// </summary>
	private void OnPacketTextBoxLoaded(object b, System.Windows.RoutedEventArgs e)
	{
		System.Windows.Controls.TextBox textBox = b as System.Windows.Controls.TextBox;
		publicType.PacketSendL1 packetSendL = (publicType.PacketSendL1)GetDataContext(textBox);
		this.BindPacketSend(textBox, packetSendL);
	}

	/// <summary>
	/// Replaces the Text binding of b with one for packet e. The old binding is cleared first so
	/// only one binding drives Text. Hex mode binds TwoWay through HexStringConverter with
	/// TextBox.Text's default trigger, which writes back when focus is lost. Text mode binds a
	/// different path TwoWay and writes back on every change through PropertyChanged. e must not be
	/// null, because HexMode is read without a check.
	/// </summary>
	[method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void BindPacketSend(System.Windows.Controls.TextBox b, publicType.PacketSendL1 e)
	{
		ClearBinding(b, System.Windows.Controls.TextBox.TextProperty);
		if (e.HexMode)
		{
			System.Windows.Data.Binding binding = CreateBinding();
			SetBindingSource(binding, e);
			SetBindingPath(binding, CreatePropertyPath(Module.dn<string>(-492281145), new object[0]));
			SetBindingMode(binding, System.Windows.Data.BindingMode.TwoWay);
			SetBindingConverter(binding, new HexStringConverter());
			SetElementBinding(b, System.Windows.Controls.TextBox.TextProperty, binding);
			return;
		}
		System.Windows.Data.Binding binding2 = CreateBinding();
		SetBindingSource(binding2, e);
		SetBindingPath(binding2, CreatePropertyPath(Module.dn<string>(1744925169), new object[0]));
		SetBindingMode(binding2, System.Windows.Data.BindingMode.TwoWay);
		SetUpdateSourceTrigger(binding2, System.Windows.Data.UpdateSourceTrigger.PropertyChanged);
		SetElementBinding(b, System.Windows.Controls.TextBox.TextProperty, binding2);
	}

	private void ShowBasicPanel()
	{
		this.BuildPanel(publicType.ControlPannel.Basic);
	}

	/// <summary>
	/// Sends b only when b is not null, Session.OpenStatus is true and b.Trigger is set; otherwise
	/// it returns without any message. The remaining arguments of the overload are passed as null,
	/// 0 and false.
	/// </summary>
	private void SendPacket(publicType.PacketSendL1 b)
	{
		if (b != null)
		{
			if (this.Session.OpenStatus)
			{
				if (b.Trigger)
				{
					this.SendPacket(this.Port, b, null, 0, false);
				}
			}
		}
	}
}
