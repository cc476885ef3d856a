public partial class MainWindow : System.Windows.Window {
    /// <summary>
    /// Moves the selected hex receive packet one place later in the active group's RecvHexList. The
    /// packet is captured before Move so the same object can be reselected and scrolled into view
    /// afterwards.
    /// </summary>
    private void MoveHexPacketDown(object sender, System.Windows.RoutedEventArgs e) {
        // With no selection (-1), or when the last item is selected, the handler only logs and
        // returns. This guard keeps Move from being asked for index + 1 past the end of the list.
        if (HexRecvListView.SelectedIndex == -1) {
            AppendLog(Module.dr<string>(-1710623284));
            return;
        }
        if (HexRecvListView.SelectedIndex == HexRecvListView.Items.Count - 1) {
            AppendLog(Module.dn<string>(-473059182));
            return;
        }
        // The view's SelectedIndex is used directly as an index into RecvHexList, so the view's
        // items and that list are taken to be in the same order.
        int index = HexRecvListView.SelectedIndex;
        // packetGroups[State.GroupSelectIndex] is the active group, which every handler here reads
        // and changes.
        publicType.PacketRecvL1 packet = packetGroups[State.GroupSelectIndex].RecvHexList[index];
        packetGroups[State.GroupSelectIndex].RecvHexList.Move(index, index + 1);
        HexRecvListView.SelectedItem = packet;
        HexRecvListView.ScrollIntoView(packet);
    }
    /// <summary>
    /// Appends a new default text receive packet to the end of the active group's RecvTxtList, then
    /// selects it and scrolls to it.
    /// </summary>
    private void AddTxtPacket(object sender, System.Windows.RoutedEventArgs e) {
        publicType.PacketRecvTxtL1 packet = new publicType.PacketRecvTxtL1();
        packetGroups[State.GroupSelectIndex].RecvTxtList.Add(packet);
        // Refresh runs before SelectedItem is set so the new packet is already among the view's
        // items when it is selected.
        FilterList.Items.Refresh();
        FilterList.SelectedItem = packet;
        FilterList.ScrollIntoView(packet);
    }
    private void DuplicateTxtPacket(object sender, System.Windows.RoutedEventArgs e) {
        int index = FilterList.SelectedIndex;
        if (index == -1) {
            AppendLog(Module.dq<string>(-988828779));
            return;
        }
        // A JSON round trip makes a separate deep copy, so later edits to the copy leave the
        // original alone. Only members Json.NET serializes are carried over. The copy is appended
        // at the end of the list, not placed after the original.
        publicType.PacketRecvTxtL1 packet = Newtonsoft.Json.JsonConvert.DeserializeObject<publicType.PacketRecvTxtL1>(Newtonsoft.Json.JsonConvert.SerializeObject(packetGroups[State.GroupSelectIndex].RecvTxtList[index]));
        packetGroups[State.GroupSelectIndex].RecvTxtList.Add(packet);
        FilterList.Items.Refresh();
        FilterList.SelectedItem = packet;
        FilterList.ScrollIntoView(packet);
    }
    /// <summary>
    /// After removal, the selection goes to the item that moved into the removed index, or to the
    /// new last item if the last one was removed. For example, with 3 items, removing index 2
    /// leaves a count of 2, so index 1 is selected. An emptied list gets no selection.
    /// </summary>
    private void RemoveTxtPacket(object sender, System.Windows.RoutedEventArgs e) {
        int index = FilterList.SelectedIndex;
        if (FilterList.SelectedIndex == -1) {
            AppendLog(Module.dq<string>(-988828779));
            return;
        }
        packetGroups[State.GroupSelectIndex].RecvTxtList.RemoveAt(index);
        if (packetGroups[State.GroupSelectIndex].RecvTxtList.Count != 0) {
            if (index >= packetGroups[State.GroupSelectIndex].RecvTxtList.Count) {
                FilterList.SelectedIndex = packetGroups[State.GroupSelectIndex].RecvTxtList.Count - 1;
            } else {
                FilterList.SelectedIndex = index;
            }
        }
    }
    /// <summary>
    /// Same pattern as the hex move, but one place earlier in RecvTxtList. Nothing is selected or
    /// the first item is selected: the handler logs and returns, so Move never gets index - 1 below
    /// zero.
    /// </summary>
    private void MoveTxtPacketUp(object sender, System.Windows.RoutedEventArgs e) {
        if (FilterList.SelectedIndex == -1) {
            AppendLog(Module.dm<string>(1715431980));
            return;
        }
        if (FilterList.SelectedIndex == 0) {
            AppendLog(Module.dp<string>(-274806663));
            return;
        }
        int index = FilterList.SelectedIndex;
        publicType.PacketRecvTxtL1 packet = packetGroups[State.GroupSelectIndex].RecvTxtList[index];
        packetGroups[State.GroupSelectIndex].RecvTxtList.Move(index, index - 1);
        FilterList.SelectedItem = packet;
        FilterList.ScrollIntoView(packet);
    }
    private void MoveTxtPacketDown(object sender, System.Windows.RoutedEventArgs e) {
        if (FilterList.SelectedIndex == -1) {
            AppendLog(Module.dq<string>(-988828779));
            return;
        }
        // The last-item check uses FilterList.Items.Count, while Move acts on RecvTxtList. The two
        // are expected to line up one to one.
        if (FilterList.SelectedIndex == FilterList.Items.Count - 1) {
            AppendLog(Module.dr<string>(1841508645));
            return;
        }
        int index = FilterList.SelectedIndex;
        publicType.PacketRecvTxtL1 packet = packetGroups[State.GroupSelectIndex].RecvTxtList[index];
        packetGroups[State.GroupSelectIndex].RecvTxtList.Move(index, index + 1);
        FilterList.SelectedItem = packet;
        FilterList.ScrollIntoView(packet);
    }
    /// <summary>
    /// The packet comes from the clicked Button's DataContext. The editor opens as a modal dialog
    /// owned by this window, and ShowDialog blocks until it closes.
    /// </summary>
    private void OpenSendPacketEditor(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        PacketNameWindow window = new PacketNameWindow((publicType.PacketSendL1)(sender as System.Windows.Controls.Button).DataContext);
        window.Owner = this;
        window.ShowDialog();
    }
    private void OpenRecvHexEditor(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        // Both receive editors use RecvPacketEditor: the hex handler passes the packet first with
        // null second, and the text handler below passes null first with the packet second.
        RecvPacketEditor window = new RecvPacketEditor((publicType.PacketRecvL1)(sender as System.Windows.Controls.TextBlock).DataContext, null);
        window.Owner = this;
        window.ShowDialog();
    }
    private void OpenRecvTxtEditor(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        publicType.PacketRecvTxtL1 packet = (publicType.PacketRecvTxtL1)(sender as System.Windows.Controls.TextBlock).DataContext;
        RecvPacketEditor window = new RecvPacketEditor(null, packet);
        window.Owner = this;
        window.ShowDialog();
    }
    /// <summary>
    /// The handler unsubscribes itself from InitButton.Click first, so later clicks do not start
    /// more threads. State.InitAll is set before the thread starts, so SendInitPackets sees it
    /// already true.
    /// </summary>
    private void InitializeAll(object sender, System.Windows.RoutedEventArgs e) {
        InitButton.Click -= new System.Windows.RoutedEventHandler(InitializeAll);
        State.InitAll = true;
        CreateThread(new System.Threading.ThreadStart(SendInitPackets)).Start();
    }
    /// <summary>
    /// Validates each checked packet of the active group with AppHelper.CheckRecvHexPacket. Each
    /// packet that passes is wrapped and added to HexRecvWrappers. The first failing packet shows a
    /// message, clears State.RecvHexParse and ends the loop, and wrappers added before it stay in
    /// the list. An empty list just clears the flag.
    /// </summary>
    private void ParseHexPackets(object sender, System.Windows.RoutedEventArgs e) {
        if (packetGroups[State.GroupSelectIndex].RecvHexList.Count != 0) {
            bool anyChecked = false;
            foreach (publicType.PacketRecvL1 packet in packetGroups[State.GroupSelectIndex].RecvHexList) {
                if (!packet.Checked) {
                    continue;
                }
                anyChecked = true;
                // Each error case only breaks out of the switch and falls through to the flag
                // reset and return below. A packet that passes takes the default branch instead.
                switch (AppHelper.CheckRecvHexPacket(packet)) {
                case publicType.RecvHexErroTypeDef.NoContent:
                    ShowMessage(Module.dn<string>(-1312183509), Module.dr<string>(896061625) + packet.Number.ToString() + Module.dp<string>(-1625153405));
                    break;
                case publicType.RecvHexErroTypeDef.NoHead:
                    ShowMessage(Module.dm<string>(-697719892), Module.dn<string>(-1533464946) + packet.Number.ToString() + Module.dr<string>(-832787509));
                    break;
                case publicType.RecvHexErroTypeDef.HeadMore:
                    ShowMessage(Module.dm<string>(-697719892), Module.dp<string>(788042545) + packet.Number.ToString() + Module.dp<string>(-287844038));
                    break;
                case publicType.RecvHexErroTypeDef.NumberMore:
                    ShowMessage(Module.dq<string>(-80030443), Module.dp<string>(788042545) + packet.Number.ToString() + Module.dm<string>(549142736));
                    break;
                case publicType.RecvHexErroTypeDef.IdMore:
                    ShowMessage(Module.dp<string>(1951745340), Module.dr<string>(896061625) + packet.Number.ToString() + Module.dr<string>(-1183921819));
                    break;
                case publicType.RecvHexErroTypeDef.LenMore:
                    ShowMessage(Module.dr<string>(2015743308), Module.dm<string>(1763634879) + packet.Number.ToString() + Module.dm<string>(416960629));
                    break;
                case publicType.RecvHexErroTypeDef.AnyMore:
                    ShowMessage(Module.dm<string>(-697719892), Module.dn<string>(-1533464946) + packet.Number.ToString() + Module.dp<string>(618219028));
                    break;
                case publicType.RecvHexErroTypeDef.TailMore:
                    ShowMessage(Module.dq<string>(-80030443), Module.dm<string>(1763634879) + packet.Number.ToString() + Module.dp<string>(862146098));
                    break;
                case publicType.RecvHexErroTypeDef.AnyButNoLen:
                    ShowMessage(Module.dn<string>(-1312183509), Module.dr<string>(896061625) + packet.Number.ToString() + Module.dq<string>(1150896521));
                    break;
                case publicType.RecvHexErroTypeDef.MsgLenSBigE:
                    ShowMessage(Module.dr<string>(2015743308), Module.dq<string>(134601122) + packet.Number.ToString() + Module.dq<string>(-1483123433));
                    break;
                case publicType.RecvHexErroTypeDef.CheckSBigE:
                    ShowMessage(Module.dm<string>(-697719892), Module.dp<string>(788042545) + packet.Number.ToString() + Module.dr<string>(-602909276));
                    break;
                case publicType.RecvHexErroTypeDef.CheckRangeBeforeId:
                    ShowMessage(Module.dq<string>(-80030443), Module.dq<string>(134601122) + packet.Number.ToString() + Module.dq<string>(1413560544));
                    break;
                case publicType.RecvHexErroTypeDef.AnyOutLen:
                    ShowMessage(Module.dm<string>(-697719892), Module.dp<string>(788042545) + packet.Number.ToString() + Module.dp<string>(1846433414));
                    break;
                default:
                    // This is the same lock object ClearHexWrappers takes, so adding and clearing
                    // never overlap.
                    lock (HexRecvWrappers) {
                        HexRecvWrappers.Add(new publicType.PacketRecvL1Wrapper(packet));
                    }
                    // continue skips the error exit below and moves on to the next packet.
                    continue;
                }
                State.RecvHexParse = false;
                return;
            }
            // Getting here with anyChecked true means every checked packet passed, so RecvHexParse
            // is left as it was. With none checked, a message is shown and the flag is cleared.
            if (anyChecked) {
                return;
            }
            ShowMessage(Module.dq<string>(-80030443), Module.dn<string>(487612285));
        }
        State.RecvHexParse = false;
    }
    private void ClearHexWrappers(object sender, System.Windows.RoutedEventArgs e) {
        lock (HexRecvWrappers) {
            HexRecvWrappers.Clear();
        }
    }
    /// <summary>
    /// Text counterpart of ParseHexPackets: AppHelper.CheckRecvTxtPacket validates each checked
    /// packet of RecvTxtList. Packets that pass are wrapped into TextPacketQueue, and the first
    /// failure or having no checked packet clears State.RecvTxtParse.
    /// </summary>
    private void ParseTxtPackets(object sender, System.Windows.RoutedEventArgs e) {
        if (packetGroups[State.GroupSelectIndex].RecvTxtList.Count != 0) {
            bool anyChecked = false;
            foreach (publicType.PacketRecvTxtL1 packet in packetGroups[State.GroupSelectIndex].RecvTxtList) {
                if (!packet.Checked) {
                    continue;
                }
                anyChecked = true;
                switch (AppHelper.CheckRecvTxtPacket(packet)) {
                case publicType.RecvTxtErroTypeDef.NoContent:
                    ShowMessage(Module.dn<string>(-1312183509), Module.dq<string>(134601122) + packet.Number.ToString() + Module.dn<string>(-1665205787));
                    break;
                case publicType.RecvTxtErroTypeDef.NoHeadAndTail:
                    ShowMessage(Module.dq<string>(-80030443), Module.dp<string>(788042545) + packet.Number.ToString() + Module.dm<string>(-1315336813));
                    break;
                case publicType.RecvTxtErroTypeDef.NoSplit:
                    ShowMessage(Module.dr<string>(2015743308), Module.dr<string>(896061625) + packet.Number.ToString() + Module.dp<string>(-1154794979));
                    break;
                case publicType.RecvTxtErroTypeDef.NoMatchText:
                    ShowMessage(Module.dm<string>(-697719892), Module.dq<string>(134601122) + packet.Number.ToString() + Module.dn<string>(-291688766));
                    break;
                default:
                    // This is locked on the same object as ClearTxtWrappers, matching the hex
                    // side.
                    lock (TextPacketQueue) {
                        TextPacketQueue.Add(new publicType.PacketRecvTxtL1Wrapper(packet));
                    }
                    continue;
                }
                State.RecvTxtParse = false;
                return;
            }
            // All checked text packets passed, so RecvTxtParse stays unchanged.
            if (anyChecked) {
                return;
            }
            ShowMessage(Module.dn<string>(-1312183509), Module.dq<string>(-1268854429));
        }
        State.RecvTxtParse = false;
    }
    /// <summary>
    /// Empties TextPacketQueue under its lock. The packets in RecvTxtList are not touched.
    /// </summary>
    private void ClearTxtWrappers(object sender, System.Windows.RoutedEventArgs e) {
        lock (TextPacketQueue) {
            TextPacketQueue.Clear();
        }
    }
    /// <summary>
    /// The handler returns silently when the sender is not a Button, its DataContext is not a
    /// RecvHexFieldContentL2, or DataConvert is null. Otherwise it opens a modal
    /// ExpressionEditWindow on DataConvert.
    /// </summary>
    private void OpenHexFieldContent(object sender, System.Windows.RoutedEventArgs e) {
        System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
        if (button == null) {
            return;
        }
        publicType.RecvHexFieldContentL2 content = button.DataContext as publicType.RecvHexFieldContentL2;
        if (content == null || content.DataConvert == null) {
            return;
        }
        ExpressionEditWindow window = new ExpressionEditWindow(content.DataConvert);
        window.Owner = this;
        window.ShowDialog();
    }
    /// <summary>
    /// This uses the same guards as the hex version, minus the DataConvert check. The whole content
    /// object is handed to a modal InputDialog.
    /// </summary>
    private void OpenTxtFieldContent(object sender, System.Windows.RoutedEventArgs e) {
        System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
        if (button == null) {
            return;
        }
        publicType.RecvTxtFieldContentL2 content = button.DataContext as publicType.RecvTxtFieldContentL2;
        if (content == null) {
            return;
        }
        InputDialog window = new InputDialog(content);
        window.Owner = this;
        window.ShowDialog();
    }
}
