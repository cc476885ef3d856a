/*
 * Computes a check value over bytes that are either typed as hex into InputBox or loaded from a
 * file, using the ContentCheckL3 passed to the constructor. That object is the data context of the
 * type and options panels, so edits made there change the same instance that
 * CrcCalculator.ComputeChecksum reads when Check_Content_Click runs. BrowseButton_Click fills
 * Script_Bin, while typed text is cleaned into HexText and parsed pair by pair into
 * List_mem_write. Editing the input, picking a file or toggling FileCheck clears ResultBox until
 * the next check is run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class ByteEditorWindow : System.Windows.Window
{

    #region 初始化
    /// <summary>
    /// Shared by the bound panels and the checksum call; its CheckByteCnt also selects how many
    /// bytes of the result are shown.
    /// </summary>
    private publicType.ContentCheckL3 CurrentCheck;

    public ByteEditorWindow(publicType.ContentCheckL3 Check)
    {
        InitializeComponent();

        CurrentCheck = Check;

        CheckTypePanel.DataContext = CurrentCheck;
        CheckTypeCombo.DataContext = CurrentCheck;
        // Distinct drops repeated values, so enum names that share a value appear once in the
        // list.
        CheckTypeCombo.ItemsSource = Enum.GetValues(typeof(publicType.CheckTypeDef)).Cast<publicType.CheckTypeDef>().Distinct();
        OptionsPanel.DataContext = CurrentCheck;

        PopulateWidths();
    }

    public void PopulateWidths()
    {
        WidthCombo.Items.Add((byte)4);
        WidthCombo.Items.Add((byte)5);
        WidthCombo.Items.Add((byte)6);
        WidthCombo.Items.Add((byte)7);
        WidthCombo.Items.Add((byte)8);
        WidthCombo.Items.Add((byte)16);
        WidthCombo.Items.Add((byte)32);
    }
    #endregion


    #region 脚本内容自定义区域
    /// <summary>
    /// Set by every edit of InputBox and cleared only after the box has been rewritten in
    /// Check_Content_Click.
    /// </summary>
    private bool IsContentChanged = false;
    /// <summary>
    /// Holds the whole content of the chosen file; an empty array means no file data, and the check
    /// then shows nothing.
    /// </summary>
    private byte[] Script_Bin = new byte[0];
    /// <summary>
    /// 选择脚本文件
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
        System.IO.BinaryReader Reader=null;

        System.Windows.Forms.OpenFileDialog Dialog = new System.Windows.Forms.OpenFileDialog();
        Dialog.Filter = Module.dp<string>(180479665);

        if (Dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            try
            {
                FilePath = Dialog.FileName;

                //根据选择的文件更新上方显示的文本信息
                FileNameBox.Text = FilePath;

                System.IO.FileStream fs = System.IO.File.Open(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Reader = new System.IO.BinaryReader(fs);
                Reader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                // The entire file is read in one call, with its length cast to int.
                Script_Bin = Reader.ReadBytes((int)Reader.BaseStream.Length);
                Reader.BaseStream.Close();
                Reader.Close();

            }
            catch (Exception)
            {
                // A failed open or read clears both the shown name and the data, so a later check
                // in file mode returns without a result.
                FileNameBox.Clear();
                Script_Bin = new byte[0];
            }
        // Runs whether or not the dialog was confirmed.
        ResultBox.Clear();
    }

    private void Window_Closed(object sender, EventArgs e)
    {
        System.Windows.Window owner = Owner;
        if (owner != null)
            owner.Activate();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Number_Filter(object sender, TextCompositionEventArgs e)
    {
        // Typed text that matches this pattern is rejected before it reaches the box.
        Regex re = new Regex(Module.dm<string>(-1524454348));
        if (re.IsMatch(e.Text))
        {
            e.Handled = true;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Paste_Filter(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string s = Clipboard.GetText();

            // A matching clipboard text cancels the paste; otherwise the clipboard itself is
            // overwritten with two substrings removed, and the paste then goes ahead with that
            // text.
            if (new Regex(Module.dl<string>(138336449)).IsMatch(s))
                e.Handled = true;
            else
                Clipboard.SetDataObject(s.Replace(Module.dq<string>(-1511106934), "").Replace(Module.dm<string>(-1006219738), ""));
        }
    }

    private void HexBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Enter takes focus away from the box instead of being handled as typed input.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
            Keyboard.ClearFocus();
        }
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        InputBox.Clear();
        FileNameBox.Clear();
        ResultBox.Clear();
        List_mem_write.Clear();
        // Resets both input sources, so neither mode can reuse old data.
        Script_Bin = new byte[0];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Check_Content_Click(object sender, RoutedEventArgs e)
    {
        string content = "";
        uint byt = 0;
        byte[] script_bin = new byte[0];

        // IsChecked is nullable, so only an explicit false uses the typed text; true or null uses
        // the file bytes.
        if (FileCheck.IsChecked == false)
        {
            if (InputBox.Text == "")
                return;

            HexText = Regex.Replace(InputBox.Text, Module.dn<string>(1268627243), "");

            // An odd character count gets a further string appended before the text is split into
            // two-character pairs.
            if ((HexText.Length % 2) == 1)
                HexText += Module.dp<string>(-1043064274);

            // The box is rewritten only after an edit. Setting Text fires
            // InputBox_TextChanged, which sets IsContentChanged back to true, so resetting
            // the flag has to come after the assignment.
            if (IsContentChanged)
            {
                InputBox.Text = Regex.Replace(HexText, Module.dn<string>(-514105405), Module.dl<string>(-1258615931));
                IsContentChanged = false;
            }

            List_mem_write.Clear();
            for (int i = 0; i < HexText.Length; i += 2)
            {
                string p = HexText.Substring(i, 2);
                // A character that is not hex leaves the result empty.
                try
                {
                    List_mem_write.Add(Convert.ToByte(p, 16));
                }
                catch (Exception)
                {
                    // Bytes parsed before the bad pair stay in List_mem_write.
                    return;
                }
            }
            script_bin = List_mem_write.ToArray();
        }
        else
            script_bin = Script_Bin;

        if (script_bin.Length == 0)
            return;

        // With CheckByteCnt 1, a result of 0x1234 is cast to byte and shows only 0x34; counts
        // other than 1, 2 or 4 show nothing.
        byt = Convert.ToUInt32(CrcCalculator.ComputeChecksum(script_bin, CurrentCheck));

        if (CurrentCheck.CheckByteCnt == 1)
            content = string.Format(Module.dn<string>(-889768535), (byte)byt);
        else if (CurrentCheck.CheckByteCnt == 2)
            content = string.Format(Module.dp<string>(1557894875), (ushort)byt);
        else if (CurrentCheck.CheckByteCnt == 4)
            content = string.Format(Module.dm<string>(-721067137), byt);
        else
            return;

        ResultBox.Text = content;
    }

    private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Any edit makes the shown result stale.
        ResultBox.Clear();
        IsContentChanged = true;
    }

    private void FileCheck_Click(object sender, RoutedEventArgs e)
    {
        // Switching between typed and file input clears the result of the other source.
        ResultBox.Clear();
    }

    private string FilePath { get; set; } = "";
    private string HexText = "";
    private List<byte> List_mem_write = new List<byte>();
    #endregion

}
