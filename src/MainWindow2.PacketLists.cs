/*
 * Edits four packet lists that belong to the group at Session.GroupSelectIndex in PacketGroups:
 * initial send packets, cyclic send packets, hex receive packets and text receive packets, each
 * shown in its own grid. Every list has the same five handlers: add a blank row, duplicate the
 * selected row through a JSON round trip, remove it while keeping a nearby row selected, and move
 * it up or down by one place. Each handler indexes the list with its grid's SelectedIndex, so it
 * relies on the grid rows being in the same order as the list. Mouse handlers open modal editors
 * on a row's bound packet, and the start handler launches a thread that sends the initial packets.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using publicType;

public partial class MainWindow2 : Window
{
    #region 初始化数据　Grid1

    /// <summary>
    /// 初始化发送包
    /// 添加一行
    /// </summary>
    private void AddInitSend(object sender, RoutedEventArgs e)
    {
        // The empty initializer leaves every property at the packet type's own defaults, and the
        // row is always appended at the end of the selected group's list.
        PacketSendL1 itemPacketSend = new PacketSendL1()
        {
        };

        PacketGroups[Session.GroupSelectIndex].InitSendList.Add(itemPacketSend);
        RefreshView(InitSendView.Items);
        // Selecting the new object and scrolling to it brings the still-blank row into view for
        // editing, even when the grid is longer than the visible area.
        InitSendView.SelectedItem = itemPacketSend;
        InitSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 初始化发送包
    /// 复制一行
    /// </summary>
    private void DuplicateInitSend(object sender, RoutedEventArgs e)
    {
        int InitPacketSendListSelectedIndex = InitSendView.SelectedIndex;
        // A SelectedIndex of -1 means no row is selected, and it would be out of range for the
        // list, so the handler logs and stops.
        if (InitPacketSendListSelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目复制!");
            return;
        }

        // Deserializing the serialized packet builds a separate object, so editing the copy leaves
        // the original unchanged. The copy goes to the end of the list rather than after its
        // source: duplicating row 1 of three rows gives a new row at index 3.
        PacketSendL1 itemPacketSend = JsonConvert.DeserializeObject<PacketSendL1>(SerializeToJson(PacketGroups[Session.GroupSelectIndex].InitSendList[InitPacketSendListSelectedIndex]));
        PacketGroups[Session.GroupSelectIndex].InitSendList.Add(itemPacketSend);
        RefreshView(InitSendView.Items);
        InitSendView.SelectedItem = itemPacketSend;
        InitSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 初始化发送包
    /// 删除一行
    /// </summary>
    private void RemoveInitSend(object sender, RoutedEventArgs e)
    {
        // The index is saved before RemoveAt because the selected row is about to disappear, and
        // the saved value decides which row is selected next.
        int InitPacketSendListSelectedIndex = InitSendView.SelectedIndex;
        if (InitSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        PacketGroups[Session.GroupSelectIndex].InitSendList.RemoveAt(InitPacketSendListSelectedIndex);
        // When the list becomes empty there is nothing left to select, so the grid is left with no
        // selection.
        if (PacketGroups[Session.GroupSelectIndex].InitSendList.Count == 0)
            return;

        // The selection stays at the same index, which now holds the row that followed the removed
        // one. If the removed row was last, it falls back to the new last row. With three rows,
        // removing index 2 leaves Count 2, and since 2 >= 2, index 1 is selected. Removing index 0
        // selects index 0, which is the former second row.
        if (InitPacketSendListSelectedIndex >= PacketGroups[Session.GroupSelectIndex].InitSendList.Count)
            InitSendView.SelectedIndex = PacketGroups[Session.GroupSelectIndex].InitSendList.Count - 1;
        else
            InitSendView.SelectedIndex = InitPacketSendListSelectedIndex;
    }


    /// <summary>
    /// 初始化发送包
    /// DataGrid前移
    /// </summary>
    private void MoveInitSendUp(object sender, RoutedEventArgs e)
    {
        if (InitSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // The first row cannot move up, and this check keeps Move from receiving a target index of
        // -1.
        if (InitSendView.SelectedIndex == 0)
        {
            AppendLog("错误，已经是第一个项目！");
            return;
        }

        int InitPacketSendListSelectedIndex = InitSendView.SelectedIndex;
        // The packet reference is taken before Move so the selection can be restored by object,
        // following the row to its new position instead of staying at the old index.
        PacketSendL1 itemPacketSend = PacketGroups[Session.GroupSelectIndex].InitSendList[InitPacketSendListSelectedIndex];
        // Moving to index - 1 swaps the row with its upper neighbour: row 2 goes to 1, and the
        // former row 1 shifts down to 2.
        PacketGroups[Session.GroupSelectIndex].InitSendList.Move(InitPacketSendListSelectedIndex, InitPacketSendListSelectedIndex - 1);
        InitSendView.SelectedItem = itemPacketSend;
        InitSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 初始化发送包
    /// DataGrid后移
    /// </summary>
    private void MoveInitSendDown(object sender, RoutedEventArgs e)
    {
        if (InitSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // The last-row check uses the grid's Items.Count, which matches the list's Count only
        // while the grid shows exactly this list.
        if (InitSendView.SelectedIndex == InitSendView.Items.Count - 1)
        {
            AppendLog("错误，已经是最后一个项目！");
            return;
        }

        int InitPacketSendListSelectedIndex = InitSendView.SelectedIndex;
        PacketSendL1 itemPacketSend = PacketGroups[Session.GroupSelectIndex].InitSendList[InitPacketSendListSelectedIndex];
        // Moving to index + 1 trades places with the row below: row 0 of three goes to 1.
        PacketGroups[Session.GroupSelectIndex].InitSendList.Move(InitPacketSendListSelectedIndex, InitPacketSendListSelectedIndex + 1);
        InitSendView.SelectedItem = itemPacketSend;
        InitSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 轮询发送包
    /// 添加一行
    /// </summary>
    private void AddCycleSend(object sender, RoutedEventArgs e)
    {
        // Same pattern as adding an initial send row, but it targets the cyclic send list of the
        // selected group.
        PacketSendL1 itemPacketSend = new PacketSendL1()
        {
        };

        PacketGroups[Session.GroupSelectIndex].CycleSendList.Add(itemPacketSend);
        RefreshView(CycleSendView.Items);
        CycleSendView.SelectedItem = itemPacketSend;
        CycleSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 轮询发送包
    /// 复制一行
    /// </summary>
    private void DuplicateCycleSend(object sender, RoutedEventArgs e)
    {
        int CyclePacketSendListSelectedIndex = CycleSendView.SelectedIndex;
        if (CyclePacketSendListSelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目复制!");
            return;
        }

        // The JSON round trip gives an independent copy of the selected cyclic packet, which is
        // appended as the last row.
        PacketSendL1 itemPacketSend =
            JsonConvert.DeserializeObject<PacketSendL1>(
                SerializeToJson(PacketGroups[Session.GroupSelectIndex].CycleSendList[
                    CyclePacketSendListSelectedIndex]));
        PacketGroups[Session.GroupSelectIndex].CycleSendList.Add(itemPacketSend);
        RefreshView(CycleSendView.Items);
        CycleSendView.SelectedItem = itemPacketSend;
        CycleSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 轮询发送包
    /// 删除一行
    /// </summary>
    private void RemoveCycleSend(object sender, RoutedEventArgs e)
    {
        int CyclePacketSendListSelectedIndex = CycleSendView.SelectedIndex;
        if (CycleSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // The same remove-then-reselect rule as the initial send list applies, using the index
        // captured before removal.
        PacketGroups[Session.GroupSelectIndex].CycleSendList.RemoveAt(CyclePacketSendListSelectedIndex);
        if (PacketGroups[Session.GroupSelectIndex].CycleSendList.Count == 0)
            return;

        // Clamp example: removing index 4 of five rows leaves Count 4, so index 3, the new last
        // row, is selected.
        if (CyclePacketSendListSelectedIndex >= PacketGroups[Session.GroupSelectIndex].CycleSendList.Count)
            CycleSendView.SelectedIndex = PacketGroups[Session.GroupSelectIndex].CycleSendList.Count - 1;
        else
            CycleSendView.SelectedIndex = CyclePacketSendListSelectedIndex;
    }

    /// <summary>
    /// 轮询发送包
    /// DataGrid前移
    /// </summary>
    private void MoveCycleSendUp(object sender, RoutedEventArgs e)
    {
        if (CycleSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // Index 0 is rejected so Move never gets a negative target.
        if (CycleSendView.SelectedIndex == 0)
        {
            AppendLog("错误，已经是第一个项目！");
            return;
        }

        int CyclePacketSendListSelectedIndex = CycleSendView.SelectedIndex;
        // The item is captured first so selection can follow it after Move reorders the list.
        PacketSendL1 itemPacketSend = PacketGroups[Session.GroupSelectIndex].CycleSendList[CyclePacketSendListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].CycleSendList.Move(CyclePacketSendListSelectedIndex, CyclePacketSendListSelectedIndex - 1);
        CycleSendView.SelectedItem = itemPacketSend;
        CycleSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 轮询发送包
    /// DataGrid后移
    /// </summary>
    private void MoveCycleSendDown(object sender, RoutedEventArgs e)
    {
        if (CycleSendView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // The bottom row has no neighbour below, so moving it down is refused with a log message.
        if (CycleSendView.SelectedIndex == CycleSendView.Items.Count - 1)
        {
            AppendLog("错误，已经是最后一个项目！");
            return;
        }

        int CyclePacketSendListSelectedIndex = CycleSendView.SelectedIndex;
        // After Move the captured item is at index + 1, and selecting it by reference keeps the
        // highlight on it.
        PacketSendL1 itemPacketSend = PacketGroups[Session.GroupSelectIndex].CycleSendList[CyclePacketSendListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].CycleSendList.Move(CyclePacketSendListSelectedIndex, CyclePacketSendListSelectedIndex + 1);
        CycleSendView.SelectedItem = itemPacketSend;
        CycleSendView.ScrollIntoView(itemPacketSend);
    }

    /// <summary>
    /// 接收解析包
    /// 添加一行
    /// </summary>
    private void AddRecvHex(object sender, RoutedEventArgs e)
    {
        // Receive rows use PacketRecvL1 instead of the send type, but they are appended, selected
        // and scrolled the same way.
        PacketRecvL1 itemPacketRecv = new PacketRecvL1()
        {
        };

        PacketGroups[Session.GroupSelectIndex].RecvHexList.Add(itemPacketRecv);
        RefreshView(RecvHexView.Items);
        RecvHexView.SelectedItem = itemPacketRecv;
        RecvHexView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 接收解析包
    /// 复制一行
    /// </summary>
    private void DuplicateRecvHex(object sender, RoutedEventArgs e)
    {
        int RecvHexListSelectedIndex = RecvHexView.SelectedIndex;
        if (RecvHexListSelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目复制!");
            return;
        }

        // The copy is made through SerializeToJson and deserialized as PacketRecvL1, so it shares
        // no object with the source row.
        PacketRecvL1 itemPacketRecv = JsonConvert.DeserializeObject<PacketRecvL1>(
            SerializeToJson(PacketGroups[Session.GroupSelectIndex].RecvHexList[RecvHexListSelectedIndex]));
        PacketGroups[Session.GroupSelectIndex].RecvHexList.Add(itemPacketRecv);
        RefreshView(RecvHexView.Items);
        RecvHexView.SelectedItem = itemPacketRecv;
        RecvHexView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 接收解析包
    /// 删除一行
    /// </summary>
    private void RemoveRecvHex(object sender, RoutedEventArgs e)
    {
        int RecvHexListSelectedIndex = RecvHexView.SelectedIndex;
        if (RecvHexView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // Removal uses the captured grid index directly as the list index.
        PacketGroups[Session.GroupSelectIndex].RecvHexList.RemoveAt(RecvHexListSelectedIndex);
        if (PacketGroups[Session.GroupSelectIndex].RecvHexList.Count == 0)
            return;
        // If the last row was removed, the new last row is selected; otherwise the row that slid
        // into the same index is selected.
        if (RecvHexListSelectedIndex >= PacketGroups[Session.GroupSelectIndex].RecvHexList.Count)
            RecvHexView.SelectedIndex = PacketGroups[Session.GroupSelectIndex].RecvHexList.Count - 1;
        else
            RecvHexView.SelectedIndex = RecvHexListSelectedIndex;
    }

    /// <summary>
    /// Moves the selected hex receive row up by one place and keeps it selected, refusing when
    /// nothing is selected or the row is already first.
    /// </summary>
    private void MoveRecvHexUp(object sender, RoutedEventArgs e)
    {
        if (RecvHexView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        if (RecvHexView.SelectedIndex == 0)
        {
            AppendLog("错误，已经是第一个项目！");
            return;
        }

        // The index and item are read only after both checks, so Move always receives a valid
        // target of index - 1.
        int RecvHexListSelectedIndex = RecvHexView.SelectedIndex;
        PacketRecvL1 itemPacketRecv = PacketGroups[Session.GroupSelectIndex].RecvHexList[RecvHexListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].RecvHexList.Move(RecvHexListSelectedIndex, RecvHexListSelectedIndex - 1);
        RecvHexView.SelectedItem = itemPacketRecv;
        RecvHexView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// Moves the selected hex receive row down by one place, refusing when nothing is selected or
    /// the row is already last.
    /// </summary>
    private void MoveRecvHexDown(object sender, RoutedEventArgs e)
    {
        if (RecvHexView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        if (RecvHexView.SelectedIndex == RecvHexView.Items.Count - 1)
        {
            AppendLog("错误，已经是最后一个项目！");
            return;
        }

        // Selecting by the captured object afterwards follows the row to index + 1.
        int RecvHexListSelectedIndex = RecvHexView.SelectedIndex;
        PacketRecvL1 itemPacketRecv = PacketGroups[Session.GroupSelectIndex].RecvHexList[RecvHexListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].RecvHexList.Move(RecvHexListSelectedIndex, RecvHexListSelectedIndex + 1);
        RecvHexView.SelectedItem = itemPacketRecv;
        RecvHexView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 接收字符串包
    /// 添加一行
    /// </summary>
    private void AddRecvTxt(object sender, RoutedEventArgs e)
    {
        // Text receive rows use PacketRecvTxtL1 and live in RecvTxtList, separate from the hex
        // receive rows.
        PacketRecvTxtL1 itemPacketRecv = new PacketRecvTxtL1()
        {
        };

        PacketGroups[Session.GroupSelectIndex].RecvTxtList.Add(itemPacketRecv);
        RefreshView(RecvTxtView.Items);
        RecvTxtView.SelectedItem = itemPacketRecv;
        RecvTxtView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 接收字符串包
    /// 复制一行
    /// </summary>
    private void DuplicateRecvTxt(object sender, RoutedEventArgs e)
    {
        int RecvTxtListSelectedIndex = RecvTxtView.SelectedIndex;
        if (RecvTxtListSelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目复制!");
            return;
        }

        // Round-tripping through JSON as PacketRecvTxtL1 gives the duplicate its own object, which
        // is appended at the end.
        PacketRecvTxtL1 itemPacketRecv =
            JsonConvert.DeserializeObject<PacketRecvTxtL1>(
                SerializeToJson(PacketGroups[Session.GroupSelectIndex].RecvTxtList[RecvTxtListSelectedIndex]));
        PacketGroups[Session.GroupSelectIndex].RecvTxtList.Add(itemPacketRecv);
        RefreshView(RecvTxtView.Items);
        RecvTxtView.SelectedItem = itemPacketRecv;
        RecvTxtView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 接收字符串包
    /// 删除一行
    /// </summary>
    private void RemoveRecvTxt(object sender, RoutedEventArgs e)
    {
        int RecvTxtListSelectedIndex = RecvTxtView.SelectedIndex;
        if (RecvTxtView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        // After removal, an empty list leaves no selection; otherwise the index is reused or
        // clamped to Count - 1.
        PacketGroups[Session.GroupSelectIndex].RecvTxtList.RemoveAt(RecvTxtListSelectedIndex);
        if (PacketGroups[Session.GroupSelectIndex].RecvTxtList.Count == 0)
            return;

        if (RecvTxtListSelectedIndex >= PacketGroups[Session.GroupSelectIndex].RecvTxtList.Count)
            RecvTxtView.SelectedIndex = PacketGroups[Session.GroupSelectIndex].RecvTxtList.Count - 1;
        else
            RecvTxtView.SelectedIndex = RecvTxtListSelectedIndex;
    }


    /// <summary>
    /// Moves the selected text receive row up by one place and keeps it selected, refusing when
    /// nothing is selected or the row is first.
    /// </summary>
    private void MoveRecvTxtUp(object sender, RoutedEventArgs e)
    {
        if (RecvTxtView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        if (RecvTxtView.SelectedIndex == 0)
        {
            AppendLog("错误，已经是第一个项目！");
            return;
        }

        int RecvTxtListSelectedIndex = RecvTxtView.SelectedIndex;
        PacketRecvTxtL1 itemPacketRecv = PacketGroups[Session.GroupSelectIndex].RecvTxtList[RecvTxtListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].RecvTxtList.Move(RecvTxtListSelectedIndex, RecvTxtListSelectedIndex - 1);
        RecvTxtView.SelectedItem = itemPacketRecv;
        RecvTxtView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// Moves the selected text receive row down by one place, refusing when nothing is selected or
    /// the row is last.
    /// </summary>
    private void MoveRecvTxtDown(object sender, RoutedEventArgs e)
    {
        if (RecvTxtView.SelectedIndex == -1)
        {
            AppendLog("错误，请选择一个一个项目！");
            return;
        }

        if (RecvTxtView.SelectedIndex == RecvTxtView.Items.Count - 1)
        {
            AppendLog("错误，已经是最后一个项目！");
            return;
        }

        // The item is captured before Move so it can be reselected at index + 1.
        int RecvTxtListSelectedIndex = RecvTxtView.SelectedIndex;
        PacketRecvTxtL1 itemPacketRecv = PacketGroups[Session.GroupSelectIndex].RecvTxtList[RecvTxtListSelectedIndex];
        PacketGroups[Session.GroupSelectIndex].RecvTxtList.Move(RecvTxtListSelectedIndex, RecvTxtListSelectedIndex + 1);
        RecvTxtView.SelectedItem = itemPacketRecv;
        RecvTxtView.ScrollIntoView(itemPacketRecv);
    }

    /// <summary>
    /// 跳转到发送列表界面
    /// </summary>
    private void OpenSendEditor(object sender, MouseButtonEventArgs e)
    {
        // PacketSendL1 输出
        var PacketSend = new PacketSendWindow(
            (PacketSendL1)(sender as Button).DataContext
        ) { Owner = this };
        // The clicked Button's DataContext is cast to PacketSendL1 and handed to the editor.
        // ShowDialog is modal with this window as Owner, so this handler returns only after the
        // editor closes.
        PacketSend.ShowDialog();
    }

    /// <summary>
    /// 跳转到接收列表界面
    /// </summary>
    private void OpenRecvHexEditor(object sender, MouseButtonEventArgs e)
    {
        // PacketRecvL1 输出
        var PacketRecv = new PacketNameEditWindow(
            (PacketRecvL1)(sender as TextBlock).DataContext, null
        ) { Owner = this };
        // PacketNameEditWindow takes a hex packet and a text packet. Here the text slot is null,
        // so only the clicked row's PacketRecvL1 is passed.
        PacketRecv.ShowDialog();
    }

    /// <summary>
    /// 跳转到接收列表界面
    /// </summary>
    private void OpenRecvTxtEditor(object sender, MouseButtonEventArgs e)
    {
        // PacketRecvTxtL1 输出
        PacketRecvTxtL1 itemPacketRecv = (PacketRecvTxtL1)(sender as TextBlock).DataContext;
        // This is the reverse of the hex editor call: the hex slot is null and the text packet
        // from the clicked TextBlock fills the second argument.
        var PacketRecv = new PacketNameEditWindow(
            null, itemPacketRecv
        ) { Owner = this };
        PacketRecv.ShowDialog();
    }

    /// <summary>
    /// 启动初始化信息
    /// </summary>
    private void OnStartClick(object sender, RoutedEventArgs e)
    {
        // Detaching this handler first means later clicks on StartButton no longer reach it, so it
        // starts at most one initial-send thread. Nothing here attaches the handler again.
        StartButton.Click -= OnStartClick;
        // Session.InitAll is set before the thread is created and started, so it is already true
        // when SendInitPackets begins running.
        Session.InitAll = true;
        // SendInitPackets runs on the Thread returned by CreateThread, which StartThread2 then
        // starts.
        Thread InitializAapplicationThread = CreateThread(SendInitPackets);
        StartThread2(InitializAapplicationThread);
    }
    #endregion

}
