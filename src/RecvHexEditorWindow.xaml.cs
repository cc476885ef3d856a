using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using publicType;



public partial class RecvHexEditorWindow : Window
{
    public struct FieldTemplate
    {
        public string Label;
        public string ToolTipText;
        public RecvHexFieldTypeDef FieldType;

        public FieldTemplate(string label, string toolTipText, RecvHexFieldTypeDef fieldType)
        {
            this.Label = label;
            this.ToolTipText = toolTipText;
            this.FieldType = fieldType;
        }
    }

    NotifyingObservableCollection<ValueNameClass> valueNames = new NotifyingObservableCollection<ValueNameClass>();  //枚举
    NotifyingObservableCollection<RecvFifoClass> fifoItems = new NotifyingObservableCollection<RecvFifoClass>();

    FieldTemplate[] fieldTemplates =
        {
                  new FieldTemplate(Module.dm<string>(-601761314),
                  Module.dl<string>(266049887),
                RecvHexFieldTypeDef.Head),
          new FieldTemplate(Module.dl<string>(-1702179985),
              Module.dq<string>(-1988127215),
            RecvHexFieldTypeDef.Nummber),
          new FieldTemplate(Module.dp<string>(-94280658),
              Module.dm<string>(-1713131810),
            RecvHexFieldTypeDef.Msgid),
          new FieldTemplate(Module.dn<string>(-141776714),
              Module.dq<string>(503088600),
            RecvHexFieldTypeDef.Msglen),
          new FieldTemplate(Module.dm<string>(-1144963016),
              Module.dp<string>(-1663985197),
            RecvHexFieldTypeDef.CustomByte1),

          new FieldTemplate(Module.dm<string>(-1568146759),
              Module.dn<string>(1258523655),
            RecvHexFieldTypeDef.CustomByte2),

          new FieldTemplate(Module.dm<string>(-1991330502),
              Module.dn<string>(1250137422),
            RecvHexFieldTypeDef.CustomByte3),

          new FieldTemplate(Module.dn<string>(601163313),
              Module.dq<string>(-598262933),
            RecvHexFieldTypeDef.CustomByte4),

          new FieldTemplate(Module.dn<string>(1719766470),
              Module.dn<string>(1625800552),
            RecvHexFieldTypeDef.CustomByte8),
          new FieldTemplate(Module.dm<string>(-1796411267),
              Module.dp<string>(-1965495744),
            RecvHexFieldTypeDef.CustomArray),

          new FieldTemplate(Module.dq<string>(881155577),
              Module.dl<string>(1420277827),
            RecvHexFieldTypeDef.CustomArrayAny),


              new FieldTemplate(Module.dm<string>(427753997),
              Module.dl<string>(1007183013),
            RecvHexFieldTypeDef.Check),
              new FieldTemplate(Module.dp<string>(-395791205),
              Module.dp<string>(851486480),
            RecvHexFieldTypeDef.Tail)
        };



  
    PacketRecvL1 recvPacket;  //这个是通讯协议配置文件，存储界面填入的各种值



    #region set
  

    public RecvHexEditorWindow(PacketRecvL1 packet)
    {
        this.recvPacket = packet;
        this.InitializeComponent();

        this.HexFieldList.DataContext = this.recvPacket.hexFieldContent;

        this.recvPacket.IsWinShow = true;
        foreach (FieldTemplate template in this.fieldTemplates)
        {
            Button button = new Button();
            button.Content = template.Label;
            if (template.ToolTipText != Module.dp<string>(-805674125))
            {
                button.ToolTip = template.ToolTipText;
            }
            
            button.Style = this.Resources[Module.dp<string>(715515038)] as Style;
            button.Tag = template.FieldType;
            this.ButtonPanel.Children.Add(button);
            button.Click += new RoutedEventHandler(this.FieldButton_Click);
        }

        this.DetailPanel.Visibility = Visibility.Collapsed;
    }

    void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        this.recvPacket.IsWinShow = false;
    }

    void Window_Closed(object sender, EventArgs e)
    {
        Window owner = this.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }

    void ItemTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        //监测按键是不是Enter
        if (e.Key != Key.Return) return;
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
        Keyboard.ClearFocus();
    }

    void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        //监测按键是不是Enter
        if (e.Key != Key.Return) return;
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
        Keyboard.ClearFocus();
    }

    #endregion

    void FieldButton_Click(object sender, RoutedEventArgs e)
    {
        var fieldType =
            (RecvHexFieldTypeDef)(sender as Button).Tag;

        var field = new RecvHexFieldContentL2();

        field.HexType = fieldType;

        if (field.IsOnlyOne)
        {
            foreach (var item in this.recvPacket.hexFieldContent)
            {
                if (item.HexType == fieldType)
                {
                    this.ShowStatus(field.FieldName + Module.dq<string>(-1724840870));
                    return;
                }
            }
        }

        var append = true;

        for (int i = 0; i < this.recvPacket.hexFieldContent.Count; i++)
        {
            var existing = this.recvPacket.hexFieldContent[i];
            if (field.FieldWeight < existing.FieldWeight)
            {
                this.recvPacket.hexFieldContent.Insert(i, field);
                append = false;
                break;

            }
        }
        if (append) this.recvPacket.hexFieldContent.Add(field);

        this.HexFieldList.Items.Refresh();
        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void CopyField_Click(object sender, RoutedEventArgs e)
    {
        var index = this.HexFieldList.SelectedIndex;

        if (index == -1)
        {
            this.ShowStatus(Module.dp<string>(2095946726));
            return;
        }

        var field = JsonConvert.DeserializeObject<RecvHexFieldContentL2>(JsonConvert.SerializeObject(this.recvPacket.hexFieldContent[index]));

        if (field.IsOnlyOne)
        {
            foreach (var item in this.recvPacket.hexFieldContent)
            {
                if (item.HexType == field.HexType)
                {
                    this.ShowStatus(field.FieldName + Module.dq<string>(-1724840870));
                    return;
                }
            }
        }

        var append = true;

        for (int i = 0; i < this.recvPacket.hexFieldContent.Count; i++)
        {
            var existing = this.recvPacket.hexFieldContent[i];
            if (field.FieldWeight < existing.FieldWeight)
            {
                this.recvPacket.hexFieldContent.Insert(i, field);
                append = false;
                break;

            }
        }
        if (append) this.recvPacket.hexFieldContent.Add(field);

        this.HexFieldList.Items.Refresh();
        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void DeleteField_Click(object sender, RoutedEventArgs e)
    {
        this.recvPacket.hexFieldContent.RemoveAt(this.HexFieldList.SelectedIndex);
        this.HexFieldList.Items.Refresh();

    }

    void MoveUp_Click(object sender, RoutedEventArgs e)
    {

        if (this.HexFieldList.SelectedIndex == -1)
        {
            ShowStatus(Module.dn<string>(-1149741758));
            return;
        }

        if (this.HexFieldList.SelectedIndex == 0)
        {
            ShowStatus(Module.dp<string>(1959975284));
            return;
        }

        var index = this.HexFieldList.SelectedIndex;

        if (this.recvPacket.hexFieldContent[index].FieldWeight >
            this.recvPacket.hexFieldContent[index - 1].FieldWeight)
        {
            string currentName = this.recvPacket.hexFieldContent[index].FieldName;
            string previousName = this.recvPacket.hexFieldContent[index - 1].FieldName;
            ShowStatus(currentName + Module.dq<string>(1643550238) + previousName + Module.dn<string>(2068553546));
            return;
        }

        var field = this.recvPacket.hexFieldContent[index];

        this.recvPacket.hexFieldContent.Move(index, index - 1);

        this.HexFieldList.Items.Refresh();
        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void MoveDown_Click(object sender, RoutedEventArgs e)
    {

        if (this.HexFieldList.SelectedIndex == -1)
        {
            ShowStatus(Module.dn<string>(-1149741758));
            return;
        }

        if (this.HexFieldList.SelectedIndex == this.HexFieldList.Items.Count - 1)
        {
            ShowStatus(Module.dn<string>(148306731));
            return;
        }

        var index = this.HexFieldList.SelectedIndex;

        if (this.recvPacket.hexFieldContent[index].FieldWeight <
            this.recvPacket.hexFieldContent[index + 1].FieldWeight)
        {
            string currentName = this.recvPacket.hexFieldContent[index].FieldName;
            string nextName = this.recvPacket.hexFieldContent[index + 1].FieldName;
            ShowStatus(currentName + Module.dm<string>(-146656570) + nextName + Module.dq<string>(153386396));
            return;
        }

        var field = this.recvPacket.hexFieldContent[index];
        this.recvPacket.hexFieldContent.Move(index, index + 1);

        this.HexFieldList.Items.Refresh();
        this.HexFieldList.SelectedItem = field;
        this.HexFieldList.ScrollIntoView(field);
    }

    void HexFieldList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.HexFieldList.SelectedItem == null)
        {
            this.DetailPanel.Visibility = Visibility.Collapsed;
            this.BindField(null);
        }
        else
        {
            this.DetailPanel.Visibility = Visibility.Visible;
            this.BindField((RecvHexFieldContentL2)this.HexFieldList.SelectedItem);
        }
    }

    void BindField(RecvHexFieldContentL2 field)
    {
        this.FillIndexCombos(this.recvPacket.hexFieldContent);
        this.FillCrcWidthCombo();

        this.DetailGrid.DataContext = field;
        this.TypeComboBox.DataContext = field;
        this.NameTextBox.DataContext = field;
        this.ExtraPanel.DataContext = field;
        this.BigEndianCheckBox.DataContext = field;
        this.ShowCurveCheckBox.DataContext = field;
        this.ByteCountPanel.DataContext = field;
        this.LengthComboBox.DataContext = field;
        this.IndicateGrid.DataContext = field;
        this.IndicateTextBox.DataContext = field;

        if (field == null)
        {
            this.valueNames = null;
            this.fifoItems = null;
        }
        else if (field.DataConvert == null)
        {
            this.valueNames = null;
            this.fifoItems = null;
        }
        else
        {
            this.valueNames = JsonConvert.DeserializeObject<NotifyingObservableCollection<ValueNameClass>>(JsonConvert.SerializeObject(field.DataConvert.VNEnum));
            if (this.valueNames == null)
            {
                this.valueNames = new NotifyingObservableCollection<ValueNameClass>();
            }

            this.fifoItems = JsonConvert.DeserializeObject<NotifyingObservableCollection<RecvFifoClass>>(JsonConvert.SerializeObject(field.DataConvert.FifoList));
            if (this.fifoItems == null)
            {
                this.fifoItems = new NotifyingObservableCollection<RecvFifoClass>();
            }
        }

        this.ValueNameList.DataContext = this.valueNames;
        this.FifoList.DataContext = this.fifoItems;
        this.CheckPanel.DataContext = field;
        this.CheckTypeComboBox.DataContext = field;
        this.CrcWidthComboBox.DataContext = field;
        this.PolyTextBox.DataContext = field;
        this.CheckByteCountTextBox.DataContext = field;
        this.InitTextBox.DataContext = field;
        this.XorOutTextBox.DataContext = field;
        this.RefInCheckBox.DataContext = field;
        this.RefOutCheckBox.DataContext = field;

        if (field != null)
        {
            this.RangeStartComboBox.DataContext = field.MsgLen;
            this.RangeEndComboBox.DataContext = field.MsgLen;
            if (field.MsgLen != null)
            {
                this.RangeLabel.Content = Module.dn<string>(1137781954);
                this.RangeStartComboBox.DataContext = field.MsgLen;
                this.RangeEndComboBox.DataContext = field.MsgLen;
            }
            else if (field.Check != null)
            {
                this.RangeLabel.Content = Module.dl<string>(144558982);
                this.RangeStartComboBox.DataContext = field.Check;
                this.RangeEndComboBox.DataContext = field.Check;
            }
        }

        this.RangeGrid.DataContext = field;
    }

    public void FillIndexCombos(NotifyingObservableCollection<RecvHexFieldContentL2> fields)
    {
        int i;

        int count = fields.Count;

        this.RangeStartComboBox.Items.Clear();

        this.RangeEndComboBox.Items.Clear();

        i = 0;
        while (true)
        {
            if (i >= count) { break; }
            this.RangeStartComboBox.Items.Add(i);
            this.RangeEndComboBox.Items.Add(i);
            i++;
        }
    }

    public void FillCrcWidthCombo()
    {
        this.CrcWidthComboBox.Items.Clear();
        this.CrcWidthComboBox.Items.Add((byte)4);
        this.CrcWidthComboBox.Items.Add((byte)5);
        this.CrcWidthComboBox.Items.Add((byte)6);
        this.CrcWidthComboBox.Items.Add((byte)7);
        this.CrcWidthComboBox.Items.Add((byte)8);
        this.CrcWidthComboBox.Items.Add((byte)16);
        this.CrcWidthComboBox.Items.Add((byte)32);
    }

    public void ShowStatus(string message)
    {
        this.Dispatcher.Invoke(new Action(() =>
        {
            if (this.StatusLabel != null) this.StatusLabel.AnimateLabelText(message, 2000u, 2u, 0u, false, "");
        }));
    }

    void ListViewItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListViewItem)sender).IsSelected = true;
    }

    void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
    {
        ((ListBoxItem)sender).IsSelected = true;
    }

    void NameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (new Regex(Module.dm<string>(219639080)).IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    void NameTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            e.Handled = true;
        }
    }

    void ItemTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string text = Clipboard.GetText();
            if (new Regex(Module.dn<string>(-118335370)).IsMatch(text))
            {
                e.Handled = true;
            }
        }
    }

    void HexTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (new Regex(Module.dp<string>(715714077)).IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    void HexTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string text = Clipboard.GetText();
            if (new Regex(Module.dl<string>(1177424702)).IsMatch(text))
            {
                e.Handled = true;
            }
        }
    }

    void ValueNameUp_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;

        if (this.ValueNameList.SelectedIndex == -1)
        {
            this.ShowStatus(Module.dp<string>(-1072830976));
            return;
        }

        if (this.ValueNameList.SelectedIndex == 0)
        {
            this.ShowStatus(Module.dm<string>(1741709773));
            return;
        }

        int index = this.ValueNameList.SelectedIndex;
        ValueNameClass item = this.valueNames[index];
        this.valueNames.Move(index, index - 1);
        this.ValueNameList.Items.Refresh();
        this.ValueNameList.SelectedItem = item;
        this.ValueNameList.ScrollIntoView(item);
    }

    void ValueNameDown_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;

        if (this.ValueNameList.SelectedIndex == -1)
        {
            this.ShowStatus(Module.dq<string>(654286825));
            return;
        }

        if (this.ValueNameList.SelectedIndex == this.ValueNameList.Items.Count - 1)
        {
            this.ShowStatus(Module.dp<string>(-236285056));
            return;
        }

        int index = this.ValueNameList.SelectedIndex;
        ValueNameClass item = this.valueNames[index];
        this.valueNames.Move(index, index + 1);
        this.ValueNameList.Items.Refresh();
        this.ValueNameList.SelectedItem = item;
        this.ValueNameList.ScrollIntoView(item);
    }

    void ValueNameAdd_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;

        ulong value = 0ul;
        if (this.valueNames.Count != 0)
        {
            value = this.valueNames.Last().Value + 1ul;
        }

        ValueNameClass item = new ValueNameClass();
        item.Value = value;
        this.valueNames.Add(item);
        this.ValueNameList.SelectedItem = item;
        this.ValueNameList.ScrollIntoView(item);
    }

    void ValueNameClear_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;
        this.valueNames.Clear();
    }

    void ValueNameDelete_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;

        int index = this.ValueNameList.SelectedIndex;
        if (index == -1) return;

        this.valueNames.RemoveAt(index);
        if (this.valueNames.Count == 0) return;

        if (index < this.valueNames.Count)
        {
            this.ValueNameList.SelectedIndex = index;
        }
        else
        {
            this.ValueNameList.SelectedIndex = this.valueNames.Count - 1;
        }
        this.ValueNameList.ScrollIntoView(this.ValueNameList.SelectedItem);
    }

    void ValueNameSave_Click(object sender, RoutedEventArgs e)
    {
        if (this.valueNames == null) return;

        if (this.valueNames.GroupBy(item => item.Value).Any(group => group.Count() > 1))
        {
            TextUtil.ShowModalDialog(Module.dn<string>(-663340244), Module.dq<string>(165923841), this);
            return;
        }

        if (this.valueNames.Any(item => string.IsNullOrEmpty(item.Name)))
        {
            TextUtil.ShowModalDialog(Module.dn<string>(-663340244), Module.dm<string>(-152898343), this);
            return;
        }

        var field = this.HexFieldList.SelectedItem as RecvHexFieldContentL2;
        if (field == null) return;
        if (field.DataConvert == null) return;

        field.DataConvert.VNEnum = JsonConvert.DeserializeObject<NotifyingObservableCollection<ValueNameClass>>(JsonConvert.SerializeObject(this.valueNames));
        this.ShowStatus(Module.dm<string>(-2028781140));
    }

    void FifoUp_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;

        if (this.FifoList.SelectedIndex == -1)
        {
            this.ShowStatus(Module.dl<string>(-1544254677));
            return;
        }

        if (this.FifoList.SelectedIndex == 0)
        {
            this.ShowStatus(Module.dn<string>(-31138601));
            return;
        }

        int index = this.FifoList.SelectedIndex;
        RecvFifoClass item = this.fifoItems[index];
        this.fifoItems.Move(index, index - 1);
        this.FifoList.Items.Refresh();
        this.FifoList.SelectedItem = item;
        this.FifoList.ScrollIntoView(item);
    }

    void FifoDown_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;

        if (this.FifoList.SelectedIndex == -1)
        {
            this.ShowStatus(Module.dq<string>(2044151107));
            return;
        }

        if (this.FifoList.SelectedIndex == this.FifoList.Items.Count - 1)
        {
            this.ShowStatus(Module.dn<string>(148306731));
            return;
        }

        int index = this.FifoList.SelectedIndex;
        RecvFifoClass item = this.fifoItems[index];
        this.fifoItems.Move(index, index + 1);
        this.FifoList.Items.Refresh();
        this.FifoList.SelectedItem = item;
        this.FifoList.ScrollIntoView(item);
    }

    void FifoAdd_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;

        string name = Module.dl<string>(1025593242);
        if (this.fifoItems.Count != 0)
        {
            name = TextUtil.IncrementTrailingNumber(this.fifoItems.Last().name);
        }

        RecvFifoClass item = new RecvFifoClass();
        item.name = name;
        this.fifoItems.Add(item);
        this.FifoList.SelectedItem = item;
        this.FifoList.ScrollIntoView(item);
    }

    void FifoClear_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;
        this.fifoItems.Clear();
    }

    void FifoDelete_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;

        int index = this.FifoList.SelectedIndex;
        if (index == -1) return;

        this.fifoItems.RemoveAt(index);
        if (this.fifoItems.Count == 0) return;

        if (index < this.fifoItems.Count)
        {
            this.FifoList.SelectedIndex = index;
        }
        else
        {
            this.FifoList.SelectedIndex = this.fifoItems.Count - 1;
        }
        this.FifoList.ScrollIntoView(this.FifoList.SelectedItem);
    }

    void FocusFifoExpression(RecvFifoClass item)
    {
        TextBox textBox = ImageTreeFinder.FindNamedElement<TextBox>((ListViewItem)this.FifoList.ItemContainerGenerator.ContainerFromItem(item), Module.dq<string>(1555788123));
        if (textBox != null)
        {
            textBox.Focus();
            textBox.SelectAll();
        }
    }

    void FifoSave_Click(object sender, RoutedEventArgs e)
    {
        if (this.fifoItems == null) return;

        foreach (RecvFifoClass item in this.fifoItems)
        {
            ExpErrType error = TextUtil.ValidateExpression(item.expression);
            if (error == ExpErrType.ErrNull)
            {
                item.expression = "";
            }
            else if (error == ExpErrType.ErrWithOutX)
            {
                TextUtil.ShowModalDialog(Module.dp<string>(-590897973), Module.dp<string>(-53045161) + item.expression + Module.dl<string>(-1599099309), this);
                this.FocusFifoExpression(item);
                return;
            }
            else if (error == ExpErrType.ErrHasError)
            {
                TextUtil.ShowModalDialog(Module.dl<string>(1402124968), Module.dl<string>(836941324) + item.expression + Module.dm<string>(-1895567499), this);
                this.FocusFifoExpression(item);
                return;
            }
        }

        var field = this.HexFieldList.SelectedItem as RecvHexFieldContentL2;
        if (field != null && field.DataConvert != null)
        {
            field.DataConvert.FifoList = JsonConvert.DeserializeObject<NotifyingObservableCollection<RecvFifoClass>>(JsonConvert.SerializeObject(this.fifoItems));
            this.ShowStatus(Module.dm<string>(-2028781140));
        }
    }
}
