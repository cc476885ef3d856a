using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using TextBox = System.Windows.Controls.TextBox;


/// <summary>
/// ContentCheckWindow.xaml 的交互逻辑
/// </summary>
public partial class ContentCheckWindow : Window
{
    /// <summary>
    /// Checksum settings handed in by the caller; bound as DataContext and passed to
    /// CrcCalculator.ComputeChecksum on every OK click.
    /// </summary>
    publicType.ContentCheckL3 check;

    /// <summary>
    /// Whole content of the last loaded .bin file; used instead of the typed text when the File box
    /// is checked. Empty until a file loads.
    /// </summary>
    private byte[] SendDataList = new byte[0];
    string binFileName = "";
    string hexS = "";
    /// <summary>
    /// Set by every edit of sourceTextBox so the next OK rewrites the text in spaced pairs once;
    /// rewriting fires TextChanged again, which sets it back to true.
    /// </summary>
    bool ChangeSendText = false;
    /// <summary>
    /// 这个list的大小设置为0
    /// </summary>
    List<byte> SendDataBuffList = new List<byte>();

    public ContentCheckWindow(publicType.ContentCheckL3 check)
    {
        InitializeComponent();
        this.check = check;

        firstComboBox.DataContext = check;
        firstPanel.DataContext = check;

        PopulateWidths();
    }

    public void PopulateWidths()
    {
        widthComboBox.Items.Add((byte)4);
        widthComboBox.Items.Add((byte)5);
        widthComboBox.Items.Add((byte)6);
        widthComboBox.Items.Add((byte)7);
        widthComboBox.Items.Add((byte)8);
        widthComboBox.Items.Add((byte)16);
        widthComboBox.Items.Add((byte)32);
    }

    private void BrowseBtn_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = "*.bin|*.bin";

        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            try
            {
                binFileName = dialog.FileName;
                fileNameTextBox.Text = binFileName;

                // The stream is closed only on success; if ReadBytes throws, the catch clears the
                // name and the bytes of any earlier file but leaves the file handle open.
                FileStream fs = File.Open(binFileName, FileMode.Open);
                BinaryReader br = new BinaryReader(fs);

                //读文件的起始位置，相对于文件的
                br.BaseStream.Seek(0, SeekOrigin.Begin);
                //读入二进制文件中的所有内容作为当前value  
                SendDataList = br.ReadBytes((int)br.BaseStream.Length);

                fs.Close();  //关闭文件流 
                br.Close(); //关闭二进制读取
            }
            catch (Exception)
            {
                fileNameTextBox.Clear();
                SendDataList = new byte[0];
            }
        }

        // Runs whether or not a file was picked, so a stale result never stays beside new input.
        outputTextBox.Clear();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        Window winOwner = this.Owner;
        if (winOwner != null)
            winOwner.Activate();
    }

    private void InputNumOnly(object sender, TextCompositionEventArgs e)
    {
        // Only hex digits pass typing.
        Regex re = new Regex("[^0-9a-fA-F]+");  //[^0-9a-fA-F] 非十六进制
        if (re.IsMatch(e.Text))
            e.Handled = true;
    }

    /// <summary>
    /// textbox进行粘贴的时候进行判断
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Pase_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // 当 Ctrl + V 时过滤非法输入
        if (e.Command == ApplicationCommands.Paste)
        {
            //检验粘贴是否正确
            var sPaste = (String)Clipboard.GetText();

            // A paste holding anything but hex digits, spaces and commas is marked handled and so
            // dropped; anything else goes through after spaces and commas are stripped from the
            // clipboard.
            Regex r = new Regex(@"[^0-9a-fA-F ,]");
            if (r.IsMatch(sPaste))
                e.Handled = true;

            //当粘贴时替换字符，空格和逗号删除
            sPaste = sPaste.Replace(" ", "").Replace(",", "");

            //替换进去
            Clipboard.SetDataObject(sPaste);
        }
    }

    /// <summary>
    /// 每次textbox的回车后（一行完成后），清除焦点
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HexText_KeyDown(object sender, KeyEventArgs e)
    {
        //按下回车
        if (e.Key == Key.Return)
        {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            // 失去键盘焦点
            Keyboard.ClearFocus();
        }
    }

    private void btn_clear_Click(object sender, RoutedEventArgs e)
    {
        sourceTextBox.Clear();
        fileNameTextBox.Clear();
        SendDataBuffList.Clear();
        SendDataList = new byte[0];
        outputTextBox.Clear();
    }

    private void btn_confirm_Click(object sender, RoutedEventArgs e)
    {
        byte[] textBoxData = new byte[0];

        uint checkDataByte = 0;
        string str16 = "";

        if (fileCheckBox.IsChecked == false)
        {
            if (sourceTextBox.Text == "")
                return;

            // Spaces and commas are separators only; "0A,1B 2" becomes "0A1B2".
            hexS = Regex.Replace(sourceTextBox.Text, "[ ,]", "");

            //长度为奇数时补齐
            if (hexS.Length % 2 == 1)
                hexS = hexS + "0";

            if (ChangeSendText)
            {
                string showText = "";
                showText = Regex.Replace(hexS, "(.{2})", "$1 ");
                sourceTextBox.Text = showText;
                ChangeSendText = false;
            }

            SendDataBuffList.Clear();

            for (int j = 0; j < hexS.Length; j += 2)
            {
                //使用substring获得两个字符
                String MyStr = hexS.Substring(j, 2);
                // A non-hex pair leaves the output empty.
                try
                {
                    SendDataBuffList.Add(Convert.ToByte(MyStr, 16));
                }
                catch (Exception)
                {
                    return;
                }
            }

            textBoxData = SendDataBuffList.ToArray();
        }
        else
            textBoxData = SendDataList;

        if (textBoxData.Length == 0)
            return;

        // Result is kept in 32 bits and then cut down to CheckByteCnt bytes for display.
        checkDataByte = Convert.ToUInt32(CrcCalculator.ComputeChecksum(textBoxData, check));

        //校验和
        if (check.CheckByteCnt == 1)
        {
            // Width follows the byte count: 1 gives two digits, 0x1234 with CheckByteCnt 1 shows
            // "34".
            str16 = String.Format("{0:X2}", (byte)checkDataByte);
        }
        //16校验和
        else if (check.CheckByteCnt == 2)
        {
            str16 = String.Format("{0:X4}", (ushort)checkDataByte);
        }
        //四字节校验
        else if (check.CheckByteCnt == 4)
        {
            str16 = String.Format("{0:X8}", checkDataByte);
        }
        else
        {
            // Any other byte count leaves the output box as it was.
            return;
        }

        outputTextBox.Text = str16;
    }

    private void sourceTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        outputTextBox.Clear();
        ChangeSendText = true;
    }

    private void fileCheckBox_Click(object sender, RoutedEventArgs e)
    {
        outputTextBox.Clear();
    }
}
