/*
 * Binds the window to the packet and its field list to the packet's field collection, so adding,
 * moving and deleting fields act directly on that collection. Selection changes and collection
 * changes both go through BindField, which rebuilds the detail panel's choices from the selected
 * field's kind, byte count and position. List indices are used as collection indices, which holds
 * because the list's items source is that same collection. The collection subscription and the
 * IsWinShow flag are set in the constructor and undone in Window_Closing.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using publicType;

/// <summary>
/// Modeless editor of one send packet: its name, mode, text, tail, delay and trigger, and the
/// field list with each field's bytes, byte count, byte order, length range, checksum and control.
/// All edits go straight to the packet.
/// </summary>
public partial class HexFieldEditor : Window
{
    PacketSendL1 sendPacket;

    public HexFieldEditor(ref PacketSendL1 packet)
    {
        this.sendPacket = packet;
        this.InitializeComponent();

        this.TailComboBox.ItemsSource = Enum.GetValues(typeof(TailTypeDef));
        // Enum.GetValues lists every named member, so two names sharing one value would appear
        // twice; Distinct leaves one entry per value.
        this.CheckTypeComboBox.ItemsSource = Enum.GetValues(typeof(CheckTypeDef)).Cast<CheckTypeDef>().Distinct().ToArray();

        this.DataContext = this.sendPacket;
        this.HexFieldList.ItemsSource = this.sendPacket.hexFieldContent;
        // The handler is removed in Window_Closing; otherwise the packet's collection would keep a
        // reference to this window and keep calling BindField after it closes.
        this.sendPacket.hexFieldContent.CollectionChanged += this.HexFieldContent_CollectionChanged;

        this.sendPacket.IsWinShow = true;

        // One add button per field kind.
        foreach (HexFieldTypeDef fieldType in Enum.GetValues(typeof(HexFieldTypeDef)))
        {
            Button button = new Button();
            button.Content = fieldType.ToString();
            button.Tag = fieldType;
            button.Margin = new Thickness(0, 0, 4, 4);
            button.Click += new RoutedEventHandler(this.FieldButton_Click);
            this.ButtonPanel.Children.Add(button);
        }

        // Stays hidden until BindField gets a selected field.
        this.DetailPanel.Visibility = Visibility.Collapsed;
    }

    void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        this.sendPacket.hexFieldContent.CollectionChanged -= this.HexFieldContent_CollectionChanged;
        this.sendPacket.IsWinShow = false;
    }

    void Window_Closed(object sender, EventArgs e)
    {
        if (this.Owner != null)
        {
            // Returns activation to the owner window once this editor has closed.
            this.Owner.Activate();
        }
    }

    void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Enter drops the focus, so the box writes its text to the packet.
        if (e.Key != Key.Return) return;
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
        Keyboard.ClearFocus();
    }

    /// <summary>
    /// Selects the row when any control inside it takes focus, so typing into a row makes it the
    /// field shown in the detail panel.
    /// </summary>
    void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    void FieldButton_Click(object sender, RoutedEventArgs e)
    {
        var fieldType = (HexFieldTypeDef)(sender as Button).Tag;

        var field = new HexFieldContentL2();
        field.HexType = fieldType;

        // Kinds limited to one per packet are rejected if any existing field already has that
        // kind; a status message is shown and nothing is added.
        if (field.IsOnlyOne)
        {
            foreach (var item in this.sendPacket.hexFieldContent)
            {
                if (item.HexType == fieldType)
                {
                    this.ShowStatus(field.FieldName + ": only one per packet");
                    return;
                }
            }
        }

        // Adding raises CollectionChanged, which rebinds the old selection; setting SelectedItem
        // next binds the new field.
        this.sendPacket.hexFieldContent.Add(field);

        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void DeleteField_Click(object sender, RoutedEventArgs e)
    {
        if (this.HexFieldList.SelectedIndex == -1) return;
        // Removal raises CollectionChanged, which rebinds the detail panel to whatever is selected
        // afterwards, or hides it if nothing is.
        this.sendPacket.hexFieldContent.RemoveAt(this.HexFieldList.SelectedIndex);
    }

    void MoveUp_Click(object sender, RoutedEventArgs e)
    {
        var index = this.HexFieldList.SelectedIndex;
        // Covers both no selection (-1) and the first row (0), which has nothing above it.
        if (index < 1) return;

        var field = this.sendPacket.hexFieldContent[index];
        this.sendPacket.hexFieldContent.Move(index, index - 1);

        // Reselects the moved field and scrolls to it so it stays the one being edited.
        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void MoveDown_Click(object sender, RoutedEventArgs e)
    {
        var index = this.HexFieldList.SelectedIndex;
        // No selection, or the last row, which has nothing below it.
        if (index == -1 || index >= this.sendPacket.hexFieldContent.Count - 1) return;

        var field = this.sendPacket.hexFieldContent[index];
        this.sendPacket.hexFieldContent.Move(index, index + 1);

        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void HexFieldContent_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The range lists follow the number of fields.
        this.BindField(this.HexFieldList.SelectedItem as HexFieldContentL2);
    }

    void HexFieldList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        this.BindField(this.HexFieldList.SelectedItem as HexFieldContentL2);
    }

    void BindField(HexFieldContentL2 field)
    {
        // Unbound first, so refilling the range lists writes nothing back to the field.
        this.DetailPanel.DataContext = null;

        if (field == null)
        {
            this.DetailPanel.Visibility = Visibility.Collapsed;
            return;
        }

        int count = this.sendPacket.hexFieldContent.Count;
        // Length bounds may name any field, including this one; with 5 fields both lists offer 0
        // to 4.
        this.LenStartComboBox.ItemsSource = Enumerable.Range(0, count).ToArray();
        this.LenEndComboBox.ItemsSource = Enumerable.Range(0, count).ToArray();
        // A checksum covers only the fields before it.
        int index = this.sendPacket.hexFieldContent.IndexOf(field);
        // For example, a field at index 3 offers 0, 1 and 2, and the first field offers none.
        this.CheckStartComboBox.ItemsSource = Enumerable.Range(0, index).ToArray();
        this.CheckEndComboBox.ItemsSource = Enumerable.Range(0, index).ToArray();
        // Float and Double controls need exactly 4 and 8 bytes.
        this.ControlTypeComboBox.ItemsSource = Enum.GetValues(typeof(CreateControlTypeDef)).Cast<CreateControlTypeDef>()
            .Where(t => (t != CreateControlTypeDef.Float || field.CntLimit == 4) && (t != CreateControlTypeDef.Double || field.CntLimit == 8)).ToArray();

        // Only counters and length fields choose their byte count; the other kinds have it from
        // their kind or from the checksum. The counter is a uint, so it has at most 4 bytes.
        this.CountComboBox.IsEnabled = field.HexType == HexFieldTypeDef.Nummber || field.HexType == HexFieldTypeDef.Msglen;
        this.CountComboBox.ItemsSource = field.HexType == HexFieldTypeDef.Nummber ? new int[] { 1, 2, 3, 4 } : new int[] { 1, 2, 3, 4, 8 };

        // Bound only after every list is filled, so each box finds its value among its items.
        this.DetailPanel.DataContext = field;
        this.DetailPanel.Visibility = Visibility.Visible;
    }

    void ValueNameAdd_Click(object sender, RoutedEventArgs e)
    {
        var names = this.ValueNameList.ItemsSource as NotifyingObservableCollection<ValueNameClass>;
        // Does nothing when the list's items source is not that collection type, for example when
        // it has none.
        if (names == null) return;

        ValueNameClass item = new ValueNameClass();
        if (names.Count != 0)
        {
            // Each new entry takes the next value after the last one, so a last value of 5 gives
            // 6; the first entry keeps its default value.
            item.Value = names.Last().Value + 1ul;
        }
        names.Add(item);
        this.ValueNameList.SelectedItem = item;
        this.ValueNameList.ScrollIntoView(item);
    }

    void ValueNameDelete_Click(object sender, RoutedEventArgs e)
    {
        var names = this.ValueNameList.ItemsSource as NotifyingObservableCollection<ValueNameClass>;
        if (names == null || this.ValueNameList.SelectedIndex == -1) return;
        names.RemoveAt(this.ValueNameList.SelectedIndex);
    }

    public void ShowStatus(string message)
    {
        this.StatusLabel.AnimateLabelText(message, 2000u, 2u, 0u, false, "");
    }
}
