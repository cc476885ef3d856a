/*
 * A dialog that edits the SerialPortSettings object its caller passes in, writing into that same
 * object. The constructor copies the current values into the combo boxes and check boxes. OK first
 * checks an optional custom baud, then sets DialogResult to true if anything differs from the
 * open-time values, then writes the control values back. Cancel closes without writing anything.
 * The input handlers filter what can reach the custom baud box, and closing brings the owner
 * window back to the front.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class SerialPortSettingsWindow : Window
{
	private SerialPortSettings settings;
	private List<int> dataBitsList = new List<int> { 5, 6, 7, 8 };
	/// <summary>
	/// The display order is 1, 1.5, 2. Each index equals the numeric StopBits value (One 1, Two 2,
	/// OnePointFive 3), so the int cast in the constructor and the cast back in BtnOk_Click refer
	/// to these entries.
	/// </summary>
	private ObservableCollection<NamedOption> _stopBitsList = new ObservableCollection<NamedOption>
	{
		new NamedOption
		{
			Name = "1",
			index = 1
		},
		new NamedOption
		{
			Name = "1.5",
			index = 3
		},
		new NamedOption
		{
			Name = "2",
			index = 2
		}
	};

	public SerialPortSettingsWindow(SerialPortSettings settings)
	{
		InitializeComponent();
		this.settings = settings;
		DataBitsComboBox.ItemsSource = dataBitsList;
		// Data is boxed here, and the combo box matches it against the list entries by value
		// equality.
		DataBitsComboBox.SelectedItem = this.settings.Data;
		StopBitsComboBox.ItemsSource = _stopBitsList;
		StopBitsComboBox.SelectedValue = (int)this.settings.Stop;
		ParityComboBox.SelectedItem = this.settings.Parity;
		RtsCheckBox.IsChecked = this.settings.RtsEnabled;
		DtrCheckBox.IsChecked = this.settings.DtrEnabled;
	}

	private void BtnOk_Click(object sender, RoutedEventArgs e)
	{
		int result;
		int baud = this.settings.Baud;
		// Every non-digit is stripped, so "9 600" becomes "9600". An empty result leaves the baud
		// as it is.
		string text = Regex.Replace(CustomBaudBox.Text, "[^0-9]+", "");
		if (text != "")
		{
			// Parsing still fails on a digit string too large for int, such as eleven digits.
			if (!int.TryParse(text, out result))
			{
				ShowMessageBox(Strings.warning, Strings.NotSupportMachineError);
				return;
			}
			// Values under 110 show a warning and return, so the dialog stays open and nothing is
			// written.
			if (result < 110)
			{
				ShowMessageBox(Strings.warning, Strings.ReOpenToApplyMassage);
				return;
			}
			this.settings.CustomBaud = result;
		}
		// Compare before assigning below. Once the fields are overwritten, this test could never
		// be true. A new custom baud has already moved Baud.
		if (this.settings.Baud != baud
			|| this.settings.Data != (int)DataBitsComboBox.SelectedItem
			|| this.settings.Stop != (StopBits)StopBitsComboBox.SelectedValue
			|| this.settings.Parity != (Parity)ParityComboBox.SelectedItem
			|| this.settings.RtsEnabled != RtsCheckBox.IsChecked.Value
			|| this.settings.DtrEnabled != DtrCheckBox.IsChecked.Value)
		{
			// The caller's ShowDialog returns true only in this case, and returns false when
			// nothing changed.
			DialogResult = true;
		}
		this.settings.Data = (int)DataBitsComboBox.SelectedItem;
		this.settings.Stop = (StopBits)StopBitsComboBox.SelectedValue;
		this.settings.Parity = (Parity)ParityComboBox.SelectedItem;
		this.settings.RtsEnabled = RtsCheckBox.IsChecked.Value;
		this.settings.DtrEnabled = DtrCheckBox.IsChecked.Value;
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Returns true only if the message dialog itself returned true. Callers in this window ignore
	/// the result.
	/// </summary>
	private bool ShowMessageBox(string title, string sreEvent)
	{
		MessageDialog messageDialog = new MessageDialog(title, sreEvent, true);
		messageDialog.Owner = this;
		bool? dialogResult = messageDialog.ShowDialog();
		return dialogResult == true;
	}

	/// <summary>
	/// Setting Handled discards typed text that matches the pattern before it reaches the box.
	/// </summary>
	private void PreviewTextInput_TextBox(object sender, TextCompositionEventArgs e)
	{
		if (Regex.IsMatch(e.Text, Strings.CustomBuadRgularEx))
		{
			e.Handled = true;
		}
	}

	/// <summary>
	/// Pasted text does not pass through PreviewTextInput, so clipboard text gets the same check
	/// here.
	/// </summary>
	private void PreviewExecuted_TextBox(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string input = Clipboard.GetText();
			if (Regex.IsMatch(input, Strings.CustomBuadRgularEx))
			{
				e.Handled = true;
			}
		}
	}

	private void TextBox_KeyDown(object sender, KeyEventArgs e)
	{
		// Pressing Enter removes both logical and keyboard focus from the box.
		if (e.Key == Key.Return)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
		}
		// A TextBox does not raise PreviewTextInput for the space key, so spaces are blocked here.
		if (e.Key == Key.Space)
		{
			e.Handled = true;
		}
	}

	private void Window_Closed(object sender, EventArgs e)
	{
		Window window = this.Owner;
		if (window != null)
		{
			window.Activate();
		}
	}
}
