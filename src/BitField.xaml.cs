/*
 * A bit-per-checkbox editor for a value of byteCount bytes, where at most one bit stays set.
 * Clicking a box clears the others, recomputes the value into ValueBox and raises PacketSent.
 * Typing into ValueBox parses the text as hex, keeps only its highest set bit and then rewrites
 * the text.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using publicType;

public partial class BitmaskEditor : UserControl
{
    public delegate void PacketSentHandler(PacketSendL1 packet);
    public event PacketSentHandler PacketSent;
    public PacketSendL1 Packet;
    /// <summary>
    /// Byte count, stored so the text output can be sized at two digits per byte.
    /// </summary>
    private int bitfieldInternalWidth = 1;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public BitmaskEditor(int byteCount = 1)
    {
        InitializeComponent();
        for (int i = 0; i < byteCount * 8; i++)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.Content = (byteCount * 8 - 1 - i).ToString(Module.dm<string>(941178674));
            // Boxes are added highest bit first, so with byteCount 1 the panel order runs from 7
            // down to 0.
            checkBox.Tag = (byteCount * 8 - 1 - i);
            checkBox.Padding = new Thickness(0, 2, 6, 2);
            checkBox.VerticalContentAlignment = VerticalAlignment.Center;
            checkBox.Width = 36;
            checkBox.Style = Resources[Module.dn<string>(196313871)] as Style;
            BitPanel.Children.Add(checkBox);
            checkBox.Click += CheckBox_Changed;
        }
        bitfieldInternalWidth = byteCount;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CheckBox_Changed(object sender, RoutedEventArgs e)
    {
        CheckBox checkBox = sender as CheckBox;
        ulong value = 0;
        foreach (CheckBox cb in BitPanel.Children)
        {
            // Only a real click with a checked box clears the others; a null sender just
            // recomputes the value.
            if (checkBox != null && checkBox.IsChecked == true && checkBox != cb)
                cb.IsChecked = false;
            value |= (ulong)(cb.IsChecked == true ? 1 : 0) << (int)cb.Tag;
        }

        ValueBox.Text = value.ToString(Module.dq<string>(-1962263952) + (bitfieldInternalWidth * 2));

        // A null sender means a resync from text entry, so no packet is raised.
        if (PacketSent != null && sender != null) PacketSent(Packet);
    }
    private void BitfieldValue_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (ValueBox.Text == "") return;
        ulong value = 0;
        try
        {
            value = Convert.ToUInt64(ValueBox.Text, 16);
        }
        catch
        {
            return;
        }

        int count = 0;
        foreach (CheckBox cb in BitPanel.Children)
        {
            if (((value & (1ul << (int)cb.Tag)) != 0))
            {
                // Because the panel runs high to low, the first match is the highest set bit. For
                // example, 0x0101 keeps bit 8 and clears bit 0.
                if (count == 0)
                    cb.IsChecked = true;
                else
                    cb.IsChecked = false;
                count++;
            }
            else
            {
                cb.IsChecked = false;
            }
        }

        // Queued on a new thread, this rewrites the text to the single kept bit; that new text has
        // one bit, so it ends here.
        if (count > 1)
            new Thread((ThreadStart)(() => { Dispatcher.Invoke((System.Action)(() => CheckBox_Changed(null, null))); })).Start();
    }
}
