/*
 * A modal WPF window that edits the serial-port fields of the AppSettings object passed in. The
 * constructor shows that object's current values. OK checks the custom baud text and writes the
 * choices back into the same object. It sets DialogResult true only when data bits, stop bits,
 * parity, RTS or DTR changed. The input handlers keep the custom baud box to digits and '+'.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// SerialPortSettingsWindow.xaml 的交互逻辑
/// </summary>
public partial class SerialPortSettingsWindow : Window
{
    AppSettings command;
    List<int> Counts = new List<int> { 5, 6, 7, 8 };
    /// <summary>
    /// Each index equals the StopBits enum number (One=1, Two=2, OnePointFive=3), so casting the
    /// selected value to StopBits works.
    /// </summary>
    System.Collections.ObjectModel.ObservableCollection<OptionItem> Bits = new System.Collections.ObjectModel.ObservableCollection<OptionItem>
        {
            new OptionItem {name="一位", index=1},
            new OptionItem{name="1.5位", index=3},
            new OptionItem{name="二位", index=2 },
        };
    public SerialPortSettingsWindow(AppSettings command)
    {
        InitializeComponent();
        this.command = command;
        this.DataBitsBox.ItemsSource = Counts;
        this.StopBitsBox.ItemsSource = Bits;
        // Cast to int so the value can match an item's index field.
        this.StopBitsBox.SelectedValue = (int)command.Stop;
        this.ParityBox.SelectedItem = command.Parity;
        this.DataBitsBox.SelectedItem = command.Data;
        RtsCheckBox.IsChecked = command.RTS;
        DtrCheckBox.IsChecked = command.DTR;
    }

    /// <summary>
    /// 确定按钮事件
    /// </summary>
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // Digits and '+' survive: "12a3" becomes "123", while "1+2" stays and then fails TryParse.
        string strVal = Regex.Replace(this.CustomBaudBox.Text, @"[^0-9+]", ""); //通过正则表达式匹配所有非数字字符串并剔除掉
        int value = -1;

        // An empty box leaves CustomBaud as it was.
        if (strVal != "")
        {
            if (int.TryParse(strVal, out value))
            {
                // For example, "100" shows the prompt and returns before any setting is written.
                if (value < 110)
                {
                    OpenPrompDialog("", "认真学两年英语吧,小于110的波特率就别用来折磨正常人了");
                    return;
                }
                command.CustomBaud = value;
            }
            else
            {
                OpenPrompDialog("提示", "波特率数值无效");
                return;
            }
        }

        // A change to CustomBaud alone does not set DialogResult true.
        if (command.Data != (int)DataBitsBox.SelectedItem
                || command.Stop != (StopBits)StopBitsBox.SelectedValue
                || command.Parity != (Parity)ParityBox.SelectedItem
                || command.RTS != RtsCheckBox.IsChecked.Value
                || command.DTR != DtrCheckBox.IsChecked.Value)
        {
            this.DialogResult = true;
        }
        // All five fields are written back, whether or not they changed.
        command.Data = (int)DataBitsBox.SelectedItem;
        command.Stop = (StopBits)StopBitsBox.SelectedValue;
        command.Parity = (Parity)ParityBox.SelectedItem;
        command.RTS = RtsCheckBox.IsChecked.Value;
        command.DTR = DtrCheckBox.IsChecked.Value;
        this.Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// 弹出提示对话框
    /// </summary>
    /// <param name="message">要显示的消息。</param>
    /// <param name="title">标题。</param>
    /// <returns>成功/失败，用户是否点击了确认</returns>
    private bool OpenPrompDialog(string title, string message)
    {
        var dialogWindow = new MessageDialog(title, message, true);
        dialogWindow.Owner = this;
        var result = dialogWindow.ShowDialog();
        //返回结果
        if (result == true)
        {
            return true;
        }
        // Any close other than confirming gives false.
        return false;
    }

    private void tbxCustomBaud_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Drops any typed text that holds a character other than a digit or '+'.
        if (new Regex(@"[^0-9+]").IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    private void tbxCustomBaud_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        string text;
        // Only Paste is checked; other commands pass through.
        if (e.Command == ApplicationCommands.Paste)
        {
            text = Clipboard.GetText();
            if (new Regex(@"[^0-9+]").IsMatch(text))
            {
                e.Handled = true;
            }
        }
    }

    private void tbxCustomBaud_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Return moves focus out of the box instead of entering a newline.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
            e.Handled = true;
        }
        else if (e.Key == Key.Space)
        {
            // Spaces are swallowed here at the key level.
            e.Handled = true;
        }
    }

    /// <summary>
    /// 当窗口关闭后触发的事件
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
        // Owner is null if none was set, so the check avoids a null call.
        Window window = Owner;
        if (window != null)
        {
            window.Activate();
        }
    }
}
