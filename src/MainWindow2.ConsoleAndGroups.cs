/*
 * Runs a console mode: the main window is hidden and a thread runs a KeyPressContext against a
 * console placed at the main window's position. The same code resets the Rx and Tx counters and
 * clears the log. It switches the input grid between one and two panels and manages the
 * PacketGroups collection shown in GroupComboBox. OpenConsole turns four Session options off and
 * closes every other application window before hiding the main window. CloseConsole hides the
 * console and shows the main window again. Imported groups pass through a confirming dialog before
 * they are appended, and selecting a group rebinds the packet views and rebuilds the Init and
 * Cycle panels.
 */
using Newtonsoft.Json;
using publicType;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class MainWindow2 : Window
{
    /// <summary>
    /// Opens or reuses the console window for interactive sending. Does nothing while a console
    /// session is already running. Any exception during setup is swallowed, so a failed open leaves
    /// no message beyond the AllocConsole check.
    /// </summary>
    private void OpenConsole(object sender, RoutedEventArgs e)
    {
        KeyPressContext context = new KeyPressContext();
        context.Owner = this;
        // While the session flag is set, a second call returns here, so no further thread is
        // started for context.Run.
        if (IsConsoleMode)
        {
            return;
        }
        // The console takes the main window's left and top, so it opens over the window it
        // replaces.
        int left = (int)GetWindowLeft(TextUtil.GetMainWindow(TextUtil.GetCurrentApplication()));
        int top = (int)GetWindowTop(TextUtil.GetMainWindow(TextUtil.GetCurrentApplication()));
        IntPtr consoleHandle = GetConsoleWindow();
        try
        {
            // CloseConsole only hides the console, so a later open finds the old handle here and
            // shows it again instead of allocating a new one.
            if (consoleHandle != IntPtr.Zero)
            {
                // SetWindowPos flag 1 is SWP_NOSIZE, so the console is moved but keeps its size;
                // ShowWindow 1 shows it normally.
                SetWindowPos(consoleHandle, 0, left, top, 0, 0, 1);
                ShowWindow(consoleHandle, 1);
            }
            else
            {
                if (!AllocConsole())
                {
                    // If allocation fails, IsConsoleMode stays false and the main window stays
                    // visible.
                    ShowMessage(Module.dm<string>(-551114994), Module.dl<string>(709227886));
                    return;
                }
                AttachConsole(-1);
                consoleHandle = GetConsoleWindow();
                SetWindowPos(consoleHandle, 0, left, top, 0, 0, 1);
                // -11 is STD_OUTPUT_HANDLE; OR-ing bit 4 into its mode turns on virtual terminal
                // processing, so escape sequences written to the console are interpreted.
                IntPtr outputHandle = GetStdHandle(-11);
                uint mode;
                GetConsoleMode(outputHandle, out mode);
                mode |= 4u;
                SetConsoleMode(outputHandle, mode);
                // Ctrl+C is then read as an ordinary key instead of ending the process.
                SetTreatControlCAsInput(true);
            }
            WriteConsoleLine(Module.dn<string>(1662679923));
            WriteConsoleLine(Module.dn<string>(535690533));
            IsConsoleMode = true;
            // These four Session options are forced off on entry, and CloseConsole does not turn
            // them back on.
            if (Session.isHexReveive)
            {
                Session.isHexReveive = false;
            }
            if (Session.CycleComboSend)
            {
                Session.CycleComboSend = false;
            }
            if (Session.RecvHexParse)
            {
                Session.RecvHexParse = false;
            }
            if (Session.CycleSend)
            {
                Session.CycleSend = false;
            }
            // Every window except the main one is closed before the main window is hidden.
            foreach (Window window in GetApplicationWindows(TextUtil.GetCurrentApplication()))
            {
                if (window != TextUtil.GetMainWindow(TextUtil.GetCurrentApplication()))
                {
                    CloseWindow(window);
                }
            }
            SetConsoleTitle(Module.dl<string>(-566490959));
            HideMainWindow(true);
            // Key starts from the default ConsoleKeyInfo before the thread for context.Run is
            // created.
            context.Key = default(ConsoleKeyInfo);
            StartThread2(CreateThread(context.Run));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Ends the console session. If no console exists it returns early, so IsConsoleMode and the
    /// main window's visibility stay unchanged.
    /// </summary>
    private void CloseConsole()
    {
        SetConsoleTitle(Module.dn<string>(-983734453));
        IntPtr consoleHandle = GetConsoleWindow();
        if (consoleHandle == IntPtr.Zero)
        {
            return;
        }
        // 256 is WM_KEYDOWN and 27 is the Escape key, so an Escape press is posted to the console,
        // followed by a 10 ms pause before the console is cleared.
        PostMessage(consoleHandle, 256u, 27, 0);
        SleepThread(10);
        try
        {
            ClearConsole();
        }
        catch (Exception)
        {
        }
        // ShowWindow 0 hides the console without freeing it, which is why OpenConsole can reuse
        // the handle.
        ShowWindow(consoleHandle, 0);
        IsConsoleMode = false;
        HideMainWindow(false);
    }

    /// <summary>
    /// Visibility is changed through this window's dispatcher, so the method can be called from a
    /// thread other than the UI thread.
    /// </summary>
    private void HideMainWindow(bool hide)
    {
        WindowHideContext context = new WindowHideContext();
        context.Owner = this;
        context.Hide = hide;
        InvokeOnDispatcher(GetDispatcher(this), context.Apply);
    }

    private void ClearSendText(object sender, RoutedEventArgs e)
    {
        ClearTextBox(SendTextBox);
        // The binding is pushed to its source at once; a TextBox Text binding otherwise updates
        // only when focus is lost.
        UpdateBindingSource(GetBindingExpression(SendTextBox, TextBox.TextProperty));
    }

    private void ResetAllCounters(object sender, RoutedEventArgs e)
    {
        Session.RxCnt = 0u;
        Session.RxCntFast = 0u;
        Session.TxCnt = 0u;
        // Clearing the log and resetting BufferOffset happen under editorLock, so a writer never
        // sees a cleared editor with an old offset.
        lock (editorLock)
        {
            RefreshLogView(null);
            ClearEditor(LogEditor);
            BufferOffset = 0;
        }
    }

    private void ResetRxCounters(object sender, RoutedEventArgs e)
    {
        Session.RxCnt = 0u;
        Session.RxCntFast = 0u;
    }

    private void ResetTxCounter(object sender, RoutedEventArgs e)
    {
        Session.TxCnt = 0u;
    }

    /// <summary>
    /// Resets the same three counters as ResetAllCounters but leaves the log alone.
    /// </summary>
    private void ResetCountersOnMouse(object sender, MouseButtonEventArgs e)
    {
        Session.RxCnt = 0u;
        Session.RxCntFast = 0u;
        Session.TxCnt = 0u;
    }

    private void OnListViewItemSelected(object sender, RoutedEventArgs e)
    {
        // The sender is cast directly, so these handlers must be attached only to ListViewItem or
        // ListBoxItem elements.
        SetListBoxItemSelected((ListViewItem)sender, true);
    }

    private void OnListBoxItemSelected(object sender, RoutedEventArgs e)
    {
        SetListBoxItemSelected((ListBoxItem)sender, true);
    }

    private void ShowBothPanels(object sender, RoutedEventArgs e)
    {
        // Both columns at 1* share the grid width equally.
        SetColumnWidth(GetColumnDefinition(GetColumnDefinitions(InputGrid), 0), new GridLength(1.0, GridUnitType.Star));
        SetColumnWidth(GetColumnDefinition(GetColumnDefinitions(InputGrid), 1), new GridLength(1.0, GridUnitType.Star));
    }

    private void HideSecondPanel(object sender, RoutedEventArgs e)
    {
        SetColumnWidth(GetColumnDefinition(GetColumnDefinitions(InputGrid), 0), new GridLength(1.0, GridUnitType.Star));
        // A 0* width collapses the second column, and the first takes the full width.
        SetColumnWidth(GetColumnDefinition(GetColumnDefinitions(InputGrid), 1), new GridLength(0.0, GridUnitType.Star));
    }

    private void ImportGroupsFromFile(object sender, RoutedEventArgs e)
    {
        System.Windows.Forms.OpenFileDialog dialog = CreateOpenFileDialog();
        SetWinFormsDialogFilter(dialog, Module.dl<string>(-2054851059));
        if (ShowWinFormsDialog(dialog) != System.Windows.Forms.DialogResult.OK)
        {
            return;
        }
        // FileShare.ReadWrite lets the file be read even while another process has it open for
        // writing.
        FileStream stream = OpenFileWithAccess(GetWinFormsFileName(dialog), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        StreamReader reader = CreateStreamReader(stream);
        string json = ReadToEnd(reader);
        CloseTextReader(reader);
        CloseStream(stream);
        ObservableCollection<PacketGroupL0> groups = null;
        try
        {
            // A parse error is swallowed, leaving groups null, and is reported by the null check
            // below.
            groups = JsonConvert.DeserializeObject<ObservableCollection<PacketGroupL0>>(json);
        }
        catch (Exception)
        {
        }
        // A file that is not a group list, a null result from the deserializer (such as JSON
        // "null") and an empty list each end with a message.
        if (groups == null)
        {
            ShowMessage(Module.dn<string>(-663340244), Module.dl<string>(-815566617));
            return;
        }
        if (groups.Count == 0)
        {
            ShowMessage(Module.dn<string>(-663340244), Module.dp<string>(2114045594));
            return;
        }
        PacketGroupWindow groupWindow = new PacketGroupWindow(groups);
        TextUtil.SetOwner(groupWindow, this);
        bool? result = TextUtil.ShowDialogWindow(groupWindow);
        // Cancel or a closed dialog (false or null) discards the whole import.
        if (result != true)
        {
            return;
        }
        foreach (PacketGroupL0 group in groups)
        {
            PacketGroups.Add(group);
        }
        // The last combo box index is selected; if the combo box lists PacketGroups, with two
        // existing and three imported groups this is 4, the last imported group.
        Session.GroupSelectIndex = GetItemCount(GetItems(GroupComboBox)) - 1;
    }

    private void ExportGroups(object sender, RoutedEventArgs e)
    {
        ExportSelectionWindow exportWindow = new ExportSelectionWindow(PacketGroups);
        TextUtil.SetOwner(exportWindow, this);
        // The dialog's result is not used here.
        TextUtil.ShowDialogWindow(exportWindow);
    }

    private void AddPacketGroup(object sender, RoutedEventArgs e)
    {
        PacketGroupL0 group = new PacketGroupL0();
        PacketGroups.Add(group);
        SetSelectedItem(GroupComboBox, group);
    }

    private void DuplicateSelectedGroup(object sender, RoutedEventArgs e)
    {
        int index = GetSelectedIndex(GroupComboBox);
        if (index == -1)
        {
            AppendLog(Module.dn<string>(1275296121));
            return;
        }
        // The JSON round trip builds a separate object graph, so editing the copy leaves the
        // source group unchanged.
        PacketGroupL0 copy = JsonConvert.DeserializeObject<PacketGroupL0>(SerializeToJson(PacketGroups[index]));
        copy.GroupName = TextUtil.ConcatStrings(copy.GroupName, Module.dn<string>(877808731));
        // The copy goes right after its source: duplicating index 2 puts the copy at 3 and shifts
        // later groups down one.
        PacketGroups.Insert(index + 1, copy);
        SetSelectedItem(GroupComboBox, copy);
    }

    private void RemoveSelectedGroup(object sender, RoutedEventArgs e)
    {
        int index = GetSelectedIndex(GroupComboBox);
        if (index == -1)
        {
            AppendLog(Module.dp<string>(2095946726));
            return;
        }
        PacketGroups.RemoveAt(index);
    }

    private void OnGroupSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        int index = GetSelectedIndex(GroupComboBox);
        // With no selection, for example after the selected group is removed, the tabs are
        // disabled, all four views are unbound, and both panels are emptied.
        if (index == -1)
        {
            SetIsEnabled(PacketTabs, false);
            SetDataContext(InitSendView, null);
            SetDataContext(RecvHexView, null);
            SetDataContext(RecvTxtView, null);
            ClearChildren(GetChildren(InitPanel));
            SetDataContext(CycleSendView, null);
            ClearChildren(GetChildren(CyclePanel));
            return;
        }
        SetIsEnabled(PacketTabs, true);
        SetDataContext(CycleSendView, PacketGroups[index].CycleSendList);
        SetDataContext(InitSendView, PacketGroups[index].InitSendList);
        SetDataContext(RecvHexView, PacketGroups[index].RecvHexList);
        SetDataContext(RecvTxtView, PacketGroups[index].RecvTxtList);
        // Receive fields are zeroed in place, except those with the default type, Tail or Msgid,
        // which keep their bytes.
        foreach (PacketRecvL1 packet in PacketGroups[index].RecvHexList)
        {
            foreach (RecvHexFieldContentL2 field in packet.hexFieldContent)
            {
                if (field.HexType != default(RecvHexFieldTypeDef)
                    && field.HexType != RecvHexFieldTypeDef.Tail
                    && field.HexType != RecvHexFieldTypeDef.Msgid)
                {
                    ClearArray(field.HexData, 0, field.HexData.Length);
                }
            }
        }
        // Each Nummber send field gets a new zeroed array of the same length, so a 4-byte field
        // becomes four zero bytes.
        foreach (PacketSendL1 packet in PacketGroups[index].InitSendList)
        {
            foreach (HexFieldContentL2 field in packet.hexFieldContent)
            {
                if (field.HexType == HexFieldTypeDef.Nummber)
                {
                    field.HexData = new byte[field.HexData.Length];
                }
            }
        }
        foreach (PacketSendL1 packet in PacketGroups[index].CycleSendList)
        {
            foreach (HexFieldContentL2 field in packet.hexFieldContent)
            {
                if (field.HexType == HexFieldTypeDef.Nummber)
                {
                    field.HexData = new byte[field.HexData.Length];
                }
            }
        }
        // Removing the handler before adding it keeps exactly one BuildPanel subscription, however
        // often the group is selected again.
        PacketGroups[index].GroupControlCreateEvent -= BuildPanel;
        PacketGroups[index].GroupControlCreateEvent += BuildPanel;
        BuildPanel(ControlPannel.Init);
        BuildPanel(ControlPannel.Cycle);
    }

    private void EditSelectedGroup(object sender, RoutedEventArgs e)
    {
        if (GetSelectedIndex(GroupComboBox) == -1)
        {
            AppendLog(Module.dm<string>(-1403724253));
            return;
        }
        // The group is looked up by Session.GroupSelectIndex, while the check above reads the
        // combo box's selected index.
        GroupNameEditWindow editWindow = new GroupNameEditWindow(PacketGroups[Session.GroupSelectIndex]);
        TextUtil.SetOwner(editWindow, this);
        TextUtil.ShowDialogWindow(editWindow);
    }
}
