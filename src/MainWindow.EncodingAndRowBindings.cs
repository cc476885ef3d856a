/*
 * Handles the encoding menu and rebinds packet text boxes inside list rows. Choosing an encoding
 * writes the same choice to State.EncodeSel, serialPort.Encoding and AppHelper.EncodeSel, so the
 * three stay in step, while a second handler manages the menu checkmarks. Row handlers start from
 * a checkbox's packet, find that packet's ListViewItem container and a named TextBox in it, then
 * pass both to BindPacketTextBox, which picks a hex or a text binding from the packet's HexMode
 * flag.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

public partial class MainWindow : Window
{
	/// <summary>
	/// Expects a MenuItem whose Header is exactly "UTF-8", "GB2312" or "ASCII"; any other header
	/// changes nothing, so the port and the stored choice stay as they were.
	/// </summary>
	private void SetEncodingFromMenu(object sender, RoutedEventArgs e)
	{

		MenuItem radioButton = sender as MenuItem;
		if (radioButton.Header as string == "UTF-8")
		{
			// Unticks the two items that RefreshEncodingMenus pairs with GB2312 and ASCII.
			SetIsChecked(AsciiMenuItem, false);
			SetIsChecked(ClearMenuItem, false);
			State.EncodeSel = publicType.EncodeSet.UTF8;

			serialPort.Encoding = Encoding.GetEncoding("UTF-8");
			AppHelper.EncodeSel = publicType.EncodeSet.UTF8;
		}
		else if (radioButton.Header as string == "GB2312")
		{
			SetIsChecked(Utf8MenuItem, false);
			SetIsChecked(ClearMenuItem, false);
			State.EncodeSel = publicType.EncodeSet.GB2312;

			serialPort.Encoding = Encoding.GetEncoding("GB2312");
			AppHelper.EncodeSel = publicType.EncodeSet.GB2312;
		}
		else if (radioButton.Header as string == "ASCII")
		{
			SetIsChecked(Utf8MenuItem, false);
			SetIsChecked(AsciiMenuItem, false);
			State.EncodeSel = publicType.EncodeSet.ASCII;

			serialPort.Encoding = Encoding.ASCII;
			AppHelper.EncodeSel = publicType.EncodeSet.ASCII;
		}
	}

	private void OnMenuPlaceholder(object sender, RoutedEventArgs e)
	{
	}

	/// <summary>
	/// Ticks only the item paired with the clicked header, and only when it is unticked; it never
	/// unticks anything, which is left to SetEncodingFromMenu.
	/// </summary>
	private void RefreshEncodingMenus(object sender, RoutedEventArgs e)
	{
		MenuItem radioButton = sender as MenuItem;
		if (radioButton.Header as string == "GB2312")
		{
			if (!AsciiMenuItem.IsChecked)
			{
				SetIsChecked(AsciiMenuItem, true);
			}
		}
		else if (radioButton.Header as string == "UTF-8")
		{
			if (!Utf8MenuItem.IsChecked)
			{
				SetIsChecked(Utf8MenuItem, true);
			}
		}
		else if (radioButton.Header as string == "ASCII")
		{
			if (!ClearMenuItem.IsChecked)
			{
				SetIsChecked(ClearMenuItem, true);
			}
		}
	}

	/// <summary>
	/// The four row handlers differ only in the list they search (CycleSendListView or
	/// InitSendListView) and the TextBox name they look for ("TextBoxExtern" or "TextBoxCmd"); the
	/// packet comes from the checkbox's DataContext.
	/// </summary>
	private void BindPacketToCycleSendAll(object sender, RoutedEventArgs e)
	{
		CheckBox checkbox = sender as CheckBox;
		publicType.PacketSendL1 pktSendL1 = (publicType.PacketSendL1)checkbox.DataContext;

		ListViewItem listViewItem = (ListViewItem)CycleSendListView.ItemContainerGenerator.ContainerFromItem(pktSendL1);
		TextBox textBoxExtern = ControlFinder.FindVisualChild<TextBox>(listViewItem, "TextBoxExtern");

		BindPacketTextBox(textBoxExtern, pktSendL1);
	}

	private void BindPacketToCycleSendRow(object sender, RoutedEventArgs e)
	{
		CheckBox checkbox = sender as CheckBox;
		publicType.PacketSendL1 pktSendL1 = (publicType.PacketSendL1)checkbox.DataContext;

		ListViewItem listViewItem = (ListViewItem)CycleSendListView.ItemContainerGenerator.ContainerFromItem(pktSendL1);
		TextBox textBoxExtern = ControlFinder.FindVisualChild<TextBox>(listViewItem, "TextBoxCmd");

		BindPacketTextBox(textBoxExtern, pktSendL1);
	}

	private void BindPacketToSendRow(object sender, RoutedEventArgs e)
	{
		CheckBox checkbox = sender as CheckBox;
		publicType.PacketSendL1 pktSendL1 = (publicType.PacketSendL1)checkbox.DataContext;

		ListViewItem listViewItem = (ListViewItem)InitSendListView.ItemContainerGenerator.ContainerFromItem(pktSendL1);
		TextBox textBoxExtern = ControlFinder.FindVisualChild<TextBox>(listViewItem, "TextBoxCmd");

		BindPacketTextBox(textBoxExtern, pktSendL1);
	}

	private void BindPacketToSendAll(object sender, RoutedEventArgs e)
	{
		CheckBox checkbox = sender as CheckBox;
		publicType.PacketSendL1 pktSendL1 = (publicType.PacketSendL1)checkbox.DataContext;

		ListViewItem listViewItem = (ListViewItem)InitSendListView.ItemContainerGenerator.ContainerFromItem(pktSendL1);
		TextBox textBoxExtern = ControlFinder.FindVisualChild<TextBox>(listViewItem, "TextBoxExtern");

		BindPacketTextBox(textBoxExtern, pktSendL1);
	}

	/// <summary>
	/// Rebinds FilterBox to State.packet so that a change to its HexMode flag changes which
	/// property the box edits.
	/// </summary>
	private void RefreshPacketPreview(object sender, RoutedEventArgs e)
	{
		BindPacketTextBox(FilterBox, State.packet);
	}

	private void RefreshPacketPreviewOnChange(object sender, RoutedEventArgs e)
	{
		BindPacketTextBox(FilterBox, State.packet);
	}

	/// <summary>
	/// Rebinds the box to the packet in its own DataContext, which swaps the binding if HexMode has
	/// changed.
	/// </summary>
	private void ApplyPacketFromText(object sender, RoutedEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		publicType.PacketSendL1 pktSendL1 = (publicType.PacketSendL1)textBox.DataContext;
		BindPacketTextBox(textBox, pktSendL1);
	}

	/// <summary>
	/// Rebinding is needed whenever HexMode changes, because each mode edits a different property.
	/// </summary>
	private void BindPacketTextBox(TextBox textbox, publicType.PacketSendL1 pktSendL1)
	{
		Binding BindExe, BindExtern;
		// Clears the old binding first so that both modes never write to the packet through this
		// box at once.
		BindingOperations.ClearBinding(textbox, TextBox.TextProperty);

		if (pktSendL1.HexMode)
		{
			BindExe = new Binding();
			BindExe.Source = pktSendL1;
			BindExe.Mode = BindingMode.TwoWay;
			BindExe.Converter = new ByteArrayToHexConverter();
			// In hex mode the box edits the InputRaw bytes through ByteArrayToHexConverter, with
			// the TextBox default update trigger.
			BindExe.Path = new PropertyPath("InputRaw");

			textbox.SetBinding(TextBox.TextProperty, BindExe);
		}
		else
		{
			BindExtern = new Binding();
			BindExtern.Mode = BindingMode.TwoWay;
			// Text mode writes UidStr back on every keystroke, not only when the box loses focus.
			BindExtern.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			BindExtern.Source = pktSendL1;
			BindExtern.Path = new PropertyPath("UidStr");

			textbox.SetBinding(TextBox.TextProperty, BindExtern);
		}
	}

	private void ShowBasicPanel()
	{
		ShowControlPanel(publicType.ControlPannel.Basic);
	}

	/// <summary>
	/// Sends only when a packet is given, State.OpenStatus is set and the packet's Trigger flag is
	/// true; otherwise nothing is sent.
	/// </summary>
	private void SendTriggeredPacket(publicType.PacketSendL1 pktSendL1)
	{
		if (pktSendL1 != null)
		{
			if (State.OpenStatus && pktSendL1.Trigger)
			{
				SendPacket(serialPort, pktSendL1, null, 0);
			}
		}
	}
}
