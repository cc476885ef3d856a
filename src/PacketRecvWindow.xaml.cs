/*
 * Edits the field list of one received-packet text definition in a WPF window. The window is bound
 * to the passed PacketRecvTxtL1 and the list view to its TxtFieldContent collection. The toolbar
 * handlers add, copy, delete and reorder entries in that collection, then refresh the list and
 * reselect the affected entry. The model's IsWinShow flag is true while the window is open.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using publicType;

public partial class PacketRecvWindow : Window
{
	private PacketRecvTxtL1 packetRecv;

	public PacketRecvWindow(PacketRecvTxtL1 packetRecvTxt)
	{
		packetRecv = packetRecvTxt;
		InitializeComponent();
		DataContext = packetRecv;
		PacketListView.DataContext = packetRecv.TxtFieldContent;
		// Marks the shared model as shown; Window_Closing sets it back to false.
		packetRecv.IsWinShow = true;
	}

	private void Window_Closing(object sender, CancelEventArgs e)
	{
		packetRecv.IsWinShow = false;
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		Window owner = Owner;
		if (owner != null)
		{
			// Gives activation back to the owner window once this one has closed.
			owner.Activate();
		}
	}

	private void ItemTextBox_OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Return)
		{
			return;
		}
		// Pressing Enter takes focus off the text box, so a binding that updates on lost focus
		// writes the typed value back.
		FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
		Keyboard.ClearFocus();
	}

	private void Button_AddTxtTypeL2_Click(object sender, RoutedEventArgs e)
	{
		RecvTxtFieldContentL2 field = new RecvTxtFieldContentL2();
		((PacketRecvTxtL1)DataContext).TxtFieldContent.Add(field);
		// Refresh makes the list re-read the collection before the new entry is selected and
		// scrolled to.
		PacketListView.Items.Refresh();
		PacketListView.SelectedItem = field;
		PacketListView.ScrollIntoView(field);
	}

	private void Button_CopyTxtTypeL2_Click(object sender, RoutedEventArgs e)
	{
		int selectedIndex = PacketListView.SelectedIndex;
		if (selectedIndex == -1)
		{
			SendText("");
			return;
		}
		// Serializing the selected entry to JSON and reading it back gives a separate object, not
		// a second reference to the original.
		RecvTxtFieldContentL2 field = (RecvTxtFieldContentL2)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(((PacketRecvTxtL1)DataContext).TxtFieldContent[selectedIndex]), typeof(RecvTxtFieldContentL2));
		((PacketRecvTxtL1)DataContext).TxtFieldContent.Add(field);
		PacketListView.Items.Refresh();
		PacketListView.SelectedItem = field;
		PacketListView.ScrollIntoView(field);
	}

	private void Button_DelTxtTypeL2_Click(object sender, RoutedEventArgs e)
	{
		if (PacketListView.SelectedIndex == -1)
		{
			return;
		}
		((PacketRecvTxtL1)DataContext).TxtFieldContent.RemoveAt(PacketListView.SelectedIndex);
		PacketListView.Items.Refresh();
	}

	private void Button_UpTxtTypeL2_Click(object sender, RoutedEventArgs e)
	{
		if (PacketListView.SelectedIndex == -1)
		{
			SendText("");
			return;
		}
		// Index 0 has no row above it, so nothing moves.
		if (PacketListView.SelectedIndex == 0)
		{
			SendText("");
			return;
		}
		int selectedIndex = PacketListView.SelectedIndex;
		RecvTxtFieldContentL2 item = ((PacketRecvTxtL1)DataContext).TxtFieldContent[selectedIndex];
		((PacketRecvTxtL1)DataContext).TxtFieldContent.Move(selectedIndex, selectedIndex - 1);
		PacketListView.Items.Refresh();
		PacketListView.SelectedItem = item;
		PacketListView.ScrollIntoView(item);
	}

	private void Button_DownTxtTypeL2_Click(object sender, RoutedEventArgs e)
	{
		if (PacketListView.SelectedIndex == -1)
		{
			SendText("");
			return;
		}
		// The last row cannot move further down.
		if (PacketListView.SelectedIndex == PacketListView.Items.Count - 1)
		{
			SendText("");
			return;
		}
		int selectedIndex = PacketListView.SelectedIndex;
		RecvTxtFieldContentL2 item = ((PacketRecvTxtL1)DataContext).TxtFieldContent[selectedIndex];
		((PacketRecvTxtL1)DataContext).TxtFieldContent.Move(selectedIndex, selectedIndex + 1);
		PacketListView.Items.Refresh();
		PacketListView.SelectedItem = item;
		PacketListView.ScrollIntoView(item);
	}

	public void SendText(string text)
	{
		// Invoke runs the label update on the window's UI thread, so callers on other threads can
		// use this method.
		Dispatcher.Invoke(delegate
		{
			if (StatusLabel != null)
			{
				StatusLabel.AnimateLabelText(text, 2000u, 2u, 0u, false, "");
			}
		});
	}

	/// <summary>
	/// Focusing a control inside a row selects that row, so the toolbar buttons act on the row
	/// being edited.
	/// </summary>
	private void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
	{
		((ListViewItem)sender).IsSelected = true;
	}

	private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
	{
		((ListBoxItem)sender).IsSelected = true;
	}

	private void TextBox_OnKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Return)
		{
			return;
		}
		// Handles Enter the same way as ItemTextBox_OnKeyDown.
		FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
		Keyboard.ClearFocus();
	}
}
