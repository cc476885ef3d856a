/*
 * Lets the user switch between packet groups and edit the selected group's three packet lists:
 * init sends, cycle sends and hex receive patterns. On a group change, OnGroupChanged binds each
 * list view to that group's collections, zeroes the working bytes of the packet fields, and
 * rebuilds the init and cycle button panels. The add, duplicate, delete and move handlers all
 * change the collections of packetGroups[State.GroupSelectIndex] and then move the list view's
 * selection onto the affected item. Each handler only checks its own list selection, so
 * State.GroupSelectIndex must already point at an existing group.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Management;

using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json;

public partial class MainWindow : Window
{
    private void OnGroupChanged(object b, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        int index = GetSelectedIndex(GroupComboBox);
        // -1 means no group is selected. The window then disables the tabs, unbinds every list
        // view and empties both button panels. It returns before packetGroups is indexed, because
        // an index of -1 would throw.
        if (GetSelectedIndex(GroupComboBox) == -1)
        {
            SetIsEnabled(MainTabs, false);
            SetDataContext(CycleSendListView, null);
            SetDataContext(InitSendListView, null);
            SetDataContext(HexRecvListView, null);
            SetDataContext(FilterList, null);
            ClearCollection(GetChildren(InitButtonPanel));
            ClearCollection(GetChildren(CycleButtonPanel));
            return;
        }
        else
        {
            SetIsEnabled(MainTabs, true);
        }
        // Each view's DataContext is set to the live collection of the selected group, so later
        // edits to these collections show up in the views without copying.
        SetDataContext(CycleSendListView, packetGroups[index].CycleSendList);
        SetDataContext(InitSendListView, packetGroups[index].InitSendList);
        SetDataContext(HexRecvListView, packetGroups[index].RecvHexList);
        SetDataContext(FilterList, packetGroups[index].RecvTxtList);
        foreach (var item in packetGroups[index].RecvHexList)
        {
            foreach (var itemHex in item.hexFieldContent)
            {
                // Receive fields whose type is the default enum value, Tail or Msgid keep their
                // bytes. Every other receive field has its array cleared in place, across its full
                // length, so the array reference and its size stay the same.
                if (itemHex.HexType != default(publicType.RecvHexFieldTypeDef)
                    && itemHex.HexType != publicType.RecvHexFieldTypeDef.Tail
                    && itemHex.HexType != publicType.RecvHexFieldTypeDef.Msgid)
                {
                    ClearArray(itemHex.HexData, 0, itemHex.HexData.Length);
                }
            }
        }
        foreach (var item in packetGroups[index].InitSendList)
        {
            foreach (var itemHex in item.hexFieldContent)
            {
                if (itemHex.HexType == publicType.HexFieldTypeDef.Nummber)
                {
                    // Number fields in the send lists get a new zero-filled array of the same
                    // length instead of being cleared in place. Any other reference to the old
                    // array still sees the old bytes.
                    itemHex.HexData = new byte[itemHex.HexData.Length];
                }
            }
        }
        foreach (var item in packetGroups[index].CycleSendList)
        {
            foreach (var itemHex in item.hexFieldContent)
            {
                if (itemHex.HexType == publicType.HexFieldTypeDef.Nummber)
                {
                    itemHex.HexData = new byte[itemHex.HexData.Length];
                }
            }
        }
        // The handler is removed and then added again so that selecting the same group twice does
        // not subscribe it twice. In C#, removing a handler that is not subscribed does nothing.
        packetGroups[index].GroupControlCreateEvent -= CreateGroupControls;
        packetGroups[index].GroupControlCreateEvent += CreateGroupControls;
        // Both panels are built directly here, so their controls appear at once rather than
        // waiting for the group to raise its event.
        CreateGroupControls(publicType.ControlPannel.Init);
        CreateGroupControls(publicType.ControlPannel.Cycle);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void OnEditGroupClick(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(GroupComboBox) == -1)
        {
            AppendLog(Module.dn<string>(-1465262046));
            return;
        };
        // The editor gets the group object itself, not a copy, and this window is set as its owner
        // before it is shown as a dialog.
        PacketGroupEditor w = new PacketGroupEditor(packetGroups[State.GroupSelectIndex]);
        SetOwner(w, this);
        ShowWindowDialog(w);
    }
    private void AddInitSend(object b, System.Windows.RoutedEventArgs e)
    {
        // Nothing checks for a selected group here, so State.GroupSelectIndex must be valid. The
        // new empty packet goes to the end of the list, and the view is refreshed, selected and
        // scrolled to it.
        publicType.PacketSendL1 item = new publicType.PacketSendL1();
        packetGroups[State.GroupSelectIndex].InitSendList.Add(item);
        RefreshItems(GetItems(InitSendListView));
        SetSelectedItem(InitSendListView, item);
        ScrollToItem(InitSendListView, item);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void DuplicateInitSend(object b, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketSendL1 packetSend;
        int index = GetSelectedIndex(InitSendListView);
        if (index == -1)
        {
            AppendLog(Module.dq<string>(535070478));
            return;
        };
        // Serializing to JSON and deserializing back produces a new object graph, so the copy's
        // fields and byte arrays are separate from the source's and editing one leaves the other
        // unchanged.
        packetSend = Newtonsoft.Json.JsonConvert.
                     DeserializeObject<publicType.PacketSendL1>(SerializeToJson(packetGroups[State.GroupSelectIndex].InitSendList[index]));
        packetGroups[State.GroupSelectIndex].InitSendList.Add(packetSend);
        RefreshItems(GetItems(InitSendListView));
        SetSelectedItem(InitSendListView, packetSend);
        ScrollToItem(InitSendListView, packetSend);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void DeleteInitSend(object b, System.Windows.RoutedEventArgs e)
    {
        // After RemoveAt, the selection goes to whichever item moved into the removed slot, or to
        // the new last item if the last one was removed. If the list is now empty, nothing is
        // selected. Example: with 3 items, deleting index 2 leaves a count of 2, 2 < 2 is false,
        // so index 1 is selected.
        int index = GetSelectedIndex(InitSendListView);
        if (GetSelectedIndex(InitSendListView) == -1)
        {
            AppendLog(Module.dr<string>(677484821));
            return;
        };
        packetGroups[State.GroupSelectIndex].InitSendList.RemoveAt(index);
        if (index < packetGroups[State.GroupSelectIndex].InitSendList.Count)
        {
            SetSelectedIndex(InitSendListView, index);
        }
        else if (packetGroups[State.GroupSelectIndex].InitSendList.Count != 0)
        {
            SetSelectedIndex(InitSendListView, packetGroups[State.GroupSelectIndex].InitSendList.Count - 1);
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void MoveInitSendUp(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(InitSendListView) == -1)
        {
            AppendLog(Module.dq<string>(535070478));
            return;
        };
        // The first item cannot move further up, so the handler logs a message and returns before
        // calling Move with an index of -1.
        if (GetSelectedIndex(InitSendListView) == 0)
        {
            AppendLog(Module.dp<string>(-683761269));
            return;
        }
        int index = GetSelectedIndex(InitSendListView);
        publicType.PacketSendL1 temp = packetGroups[State.GroupSelectIndex].InitSendList[index];
        // Move shifts the item one slot up, for example from index 3 to 2. The item itself was
        // saved in temp first, so the selection and scrolling follow the moved packet and not
        // whatever now sits at the old index.
        packetGroups[State.GroupSelectIndex].InitSendList.Move(index, index - 1);
        SetSelectedItem(InitSendListView, temp);
        ScrollToItem(InitSendListView, temp);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void MoveInitSendDown(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(InitSendListView) == -1)
        {
            AppendLog(Module.dp<string>(-927688339));
            return;
        };
        // The last position is taken from the view's item count. Returning here stops Move from
        // being called with an index past the end of the list.
        if (GetSelectedIndex(InitSendListView) == GetCount(GetItems(InitSendListView)) - 1)
        {
            AppendLog(Module.dn<string>(1228427756));
            return;
        }
        int index = GetSelectedIndex(InitSendListView);
        publicType.PacketSendL1 temp = packetGroups[State.GroupSelectIndex].InitSendList[index];
        // Example: index 1 in a list of 4 moves to 2. The selection then follows temp, the moved
        // packet.
        packetGroups[State.GroupSelectIndex].InitSendList.Move(index, index + 1);
        SetSelectedItem(InitSendListView, temp);
        ScrollToItem(InitSendListView, temp);
    }
    /// <summary>
    /// Works like AddInitSend but on the cycle list. It has the same requirement that
    /// State.GroupSelectIndex names a valid group.
    /// </summary>
    private void AddCycleSend(object b, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketSendL1 item = new publicType.PacketSendL1();
        packetGroups[State.GroupSelectIndex].CycleSendList.Add(item);
        RefreshItems(GetItems(CycleSendListView));
        SetSelectedItem(CycleSendListView, item);
        ScrollToItem(CycleSendListView, item);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void DuplicateCycleSend(object b, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketSendL1 packetSend;
        int index = GetSelectedIndex(CycleSendListView);
        if (index == -1)
        {
            AppendLog(Module.dq<string>(-988828779));
            return;
        };
        // A JSON round trip again makes a fully separate copy, this time of the selected cycle
        // packet, which is then added at the end of the list.
        packetSend = Newtonsoft.Json.JsonConvert.
            DeserializeObject<publicType.PacketSendL1>(SerializeToJson(packetGroups[State.GroupSelectIndex].CycleSendList[index]));
        packetGroups[State.GroupSelectIndex].CycleSendList.Add(packetSend);
        RefreshItems(GetItems(CycleSendListView));
        SetSelectedItem(CycleSendListView, packetSend);
        ScrollToItem(CycleSendListView, packetSend);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void DeleteCycleSend(object b, System.Windows.RoutedEventArgs e)
    {
        // The selection after deleting follows the same rule as for the init list. Example:
        // deleting index 0 of 3 selects index 0, which now holds the packet that was at index 1.
        int index = GetSelectedIndex(CycleSendListView);
        if (GetSelectedIndex(CycleSendListView) == -1)
        {
            AppendLog(Module.dq<string>(-988828779));
            return;
        };
        packetGroups[State.GroupSelectIndex].CycleSendList.RemoveAt(index);
        if (index < packetGroups[State.GroupSelectIndex].CycleSendList.Count)
        {
            SetSelectedIndex(CycleSendListView, index);
        }
        else if (packetGroups[State.GroupSelectIndex].CycleSendList.Count != 0)
        {
            SetSelectedIndex(CycleSendListView, packetGroups[State.GroupSelectIndex].CycleSendList.Count - 1);
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void MoveCycleSendUp(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(CycleSendListView) == -1)
        {
            AppendLog(Module.dm<string>(1715431980));
            return;
        };
        // The top cycle packet cannot move up, so the handler logs a message and stops.
        if (GetSelectedIndex(CycleSendListView) == 0)
        {
            AppendLog(Module.dm<string>(572492455));
            return;
        }
        int index = GetSelectedIndex(CycleSendListView);
        publicType.PacketSendL1 temp = packetGroups[State.GroupSelectIndex].CycleSendList[index];
        // Moves the packet one slot toward the start of the list and keeps it selected through the
        // saved reference.
        packetGroups[State.GroupSelectIndex].CycleSendList.Move(index, index - 1);
        SetSelectedItem(CycleSendListView, temp);
        ScrollToItem(CycleSendListView, temp);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void MoveCycleSendDown(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(CycleSendListView) == -1)
        {
            AppendLog(Module.dn<string>(-202623317));
            return;
        };
        // The bottom cycle packet cannot move down, and the limit is checked against the view's
        // item count.
        if (GetSelectedIndex(CycleSendListView) == GetCount(GetItems(CycleSendListView)) - 1)
        {
            AppendLog(Module.dr<string>(1841508645));
            return;
        }
        int index = GetSelectedIndex(CycleSendListView);
        publicType.PacketSendL1 temp = packetGroups[State.GroupSelectIndex].CycleSendList[index];
        packetGroups[State.GroupSelectIndex].CycleSendList.Move(index, index + 1);
        SetSelectedItem(CycleSendListView, temp);
        ScrollToItem(CycleSendListView, temp);
    }
    /// <summary>
    /// Adds an empty receive pattern at the end of the hex receive list, then selects it and
    /// scrolls to it.
    /// </summary>
    private void AddRecvHex(object b, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketRecvL1 packetRecv = new publicType.PacketRecvL1();
        packetGroups[State.GroupSelectIndex].RecvHexList.Add(packetRecv);
        RefreshItems(GetItems(HexRecvListView));
        SetSelectedItem(HexRecvListView, packetRecv);
        ScrollToItem(HexRecvListView, packetRecv);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void DuplicateRecvHex(object b, System.Windows.RoutedEventArgs e)
    {
        publicType.PacketRecvL1 packetRecv;
        int index = GetSelectedIndex(HexRecvListView);
        if (index == -1)
        {
            AppendLog(Module.dq<string>(-988828779));
            return;
        };
        // The copy is made from the source's current state, including any field bytes that were
        // zeroed when the group was selected.
        packetRecv = Newtonsoft.Json.JsonConvert.
                      DeserializeObject<publicType.PacketRecvL1>(SerializeToJson(packetGroups[State.GroupSelectIndex].RecvHexList[index]));
        packetGroups[State.GroupSelectIndex].RecvHexList.Add(packetRecv);
        RefreshItems(GetItems(HexRecvListView));
        SetSelectedItem(HexRecvListView, packetRecv);
        ScrollToItem(HexRecvListView, packetRecv);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void DeleteRecvHex(object b, System.Windows.RoutedEventArgs e)
    {
        // Deleting a receive pattern uses the same selection rule as the send lists: the next
        // item, else the new last item, else no selection.
        int index = GetSelectedIndex(HexRecvListView);
        if (GetSelectedIndex(HexRecvListView) == -1)
        {
            AppendLog(Module.dm<string>(1715431980));
            return;
        };
        packetGroups[State.GroupSelectIndex].RecvHexList.RemoveAt(index);
        if (index < packetGroups[State.GroupSelectIndex].RecvHexList.Count)
        {
            SetSelectedIndex(HexRecvListView, index);
        }
        else if (packetGroups[State.GroupSelectIndex].RecvHexList.Count != 0)
        {
            SetSelectedIndex(HexRecvListView, packetGroups[State.GroupSelectIndex].RecvHexList.Count - 1);
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    private void MoveRecvHexUp(object b, System.Windows.RoutedEventArgs e)
    {
        if (GetSelectedIndex(HexRecvListView) == -1)
        {
            AppendLog(Module.dn<string>(-202623317));
            return;
        };
        // The first receive pattern cannot move up, so the handler logs a message and returns.
        if (GetSelectedIndex(HexRecvListView) == 0)
        {
            AppendLog(Module.dq<string>(-1037223798));
            return;
        }
        int index = GetSelectedIndex(HexRecvListView);
        publicType.PacketRecvL1 temp = packetGroups[State.GroupSelectIndex].RecvHexList[index];
        // Example: the pattern at index 2 moves to 1, and the view keeps it selected and scrolls
        // to it.
        packetGroups[State.GroupSelectIndex].RecvHexList.Move(index, index - 1);
        SetSelectedItem(HexRecvListView, temp);
        ScrollToItem(HexRecvListView, temp);
    }
}
