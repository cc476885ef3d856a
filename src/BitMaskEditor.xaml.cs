/*
 * A bit editor that shows one check box per bit, highest bit first, beside a hex text box, and
 * keeps the two in step. Ticking a box rebuilds the value from every box, writes it to the text
 * box as padded uppercase hex, and raises PacketSent with whatever Packet holds. Editing the text
 * parses it as hex and ticks or clears each box to match. Writing the text from a tick also fires
 * TextChanged, which sets the boxes again to the same value.
 */
using Dragablz;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class BitMaskEditor : UserControl
{
    public delegate void PacketSentHandler(publicType.PacketSendL1 packet);

    public publicType.PacketSendL1 Packet;
    private int _byteCount = 1;  // 字节数（默认1字节=8位）
    /// <summary>
    /// Updated only on focus loss, so ticking leaves it stale and the next focus loss rewrites the
    /// ticked text.
    /// </summary>
    private string _lastData = "";

    public event PacketSentHandler PacketSent;

    public BitMaskEditor(int byteCount = 1)
    {
        InitializeComponent();
        _byteCount = byteCount;

        // 根据字节数生成复选框
        for(int i = 0; i < byteCount * 8; i++)
        {
            // Boxes are added from the top bit down, so for one byte i=0 becomes bit 7 and i=7
            // becomes bit 0.
            CheckBox box = new CheckBox
            {
                Content = (byteCount * 8 - 1 - i).ToString(),  // 从高位到低位 (63→0 或 7→0)
                Padding = new Thickness(0, 2, 6, 2),
                VerticalContentAlignment = VerticalAlignment.Center,
                Width = 36,
                Tag = byteCount * 8 - 1 - i  // 实际位索引
            };

            box.Style = (this.Resources["AwesomeCheckButtonStyle"] as Style);
            this.CheckBoxPanel.Children.Add(box);

            box.Click += new RoutedEventHandler(this.CheckBox_Click);
        }
    }

    private void ValueBox_KeyDown(object sender, KeyEventArgs e)
    {
        if(e.Key == Key.Enter)
        {
            // 失去输入框的焦点，以触发Lost事件
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Text matching this pattern is blocked by marking the event handled, so it never reaches
        // the box.
        if(new Regex("HEX_INPUT_PATTERN").IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        ulong value = 0;
        IEnumerator enumerator = this.CheckBoxPanel.Children.GetEnumerator();
        try
        {
            while(enumerator.MoveNext())
            {
                CheckBox current = (CheckBox)enumerator.Current;
                if(current.IsChecked == true)
                {
                    // Each box's Tag is its bit index; ticking bits 0 and 3 gives 1|8 = 9.
                    value |= (ulong)1 << (int)current.Tag;
                }
            }
        }
        finally
        {
            if(enumerator is IDisposable)
            {
                (enumerator as IDisposable).Dispose();
            }
        }
        // Two hex digits per byte, so 9 shows as "09" for one byte and "0009" for two.
        this.ValueBox.Text = value.ToString("X" + (_byteCount * 2));
        // A null sender only refreshes the text without raising the event.
        if(this.PacketSent != null && sender != null)
        {
            this.PacketSent(this.Packet);
        }
    }

    private void ValueBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if(string.Compare(this.ValueBox.Text, this._lastData) != 0)
        {
            // Rewrites the text in lowercase without padding, unlike the uppercase padded form
            // produced by ticking. Empty, non-hex or over-long text is left as typed.
            string value;
            try
            {
                // For example, "00FF" becomes "ff".
                value = Convert.ToUInt64(this.ValueBox.Text, 16).ToString("x");
            }
            catch
            {
                return;
            }
            this.ValueBox.Text = value;
            this._lastData = this.ValueBox.Text;
            return;
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // An empty box leaves the check boxes as they are.
        if(!(this.ValueBox.Text == ""))
        {
            ulong value;
            try
            {
                value = Convert.ToUInt64(this.ValueBox.Text, 16);
            }
            catch
            {
                // Text that won't parse as hex also leaves the boxes unchanged.
                return;
            }
            IEnumerator enumerator = this.CheckBoxPanel.Children.GetEnumerator();
            try
            {
                while(enumerator.MoveNext())
                {
                    CheckBox checkBox = (CheckBox)enumerator.Current;
                    // Every box is set both ways, so bits missing from the value are cleared; "ff"
                    // ticks bits 0 to 7.
                    if((value & ((ulong)1 << (int)checkBox.Tag)) != 0)
                    {
                        checkBox.IsChecked = true;
                    }
                    else
                    {
                        checkBox.IsChecked = false;
                    }
                }
                return;
            }
            finally
            {
                if(enumerator is IDisposable)
                {
                    (enumerator as IDisposable).Dispose();
                }
            }
        }
    }
}
