/*
 * Holds one tab's packet lists, two for sending and two for receiving, and keeps each item's
 * Number equal to its position after every change to its list. Items in the two send lists stay
 * subscribed while they are in the list, so their control requests are forwarded through
 * GroupControlCreateEvent, tagged with the panel they belong to. Adding or removing a send item
 * also raises that event for its panel, while the two receive lists only renumber.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace publicType
{
    //Tab 容器
    public class PacketGroupL0 : ViewModelBase
    {
        /// <summary>
        /// 模型控件
        /// </summary>
        /// <param name="locate">判定哪个UI的种类执行创建</param>
        public delegate void GroupControlCreate(ControlPannel locate);
        /// <summary>
        /// Raised with Init or Cycle when that panel's controls need rebuilding; the call is
        /// skipped when no handler is attached.
        /// </summary>
        public event GroupControlCreate GroupControlCreateEvent;
        private string _GroupName = "接收组";
        public string GroupName
        {
            get => _GroupName;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => this.MutateVerbose(ref _GroupName, value, RaisePropertyChanged());
        }
        /// <summary>
        /// Requests from these items are forwarded tagged Init; CycleSendList below works the same
        /// way but is tagged Cycle.
        /// </summary>
        public ObservableCollection<PacketSendL1> InitSendList = new ObservableCollection<PacketSendL1>();
        public ObservableCollection<PacketSendL1> CycleSendList = new ObservableCollection<PacketSendL1>();
        public ObservableCollection<PacketRecvL1> RecvHexList = new ObservableCollection<PacketRecvL1>();
        public ObservableCollection<PacketRecvTxtL1> RecvTxtList = new ObservableCollection<PacketRecvTxtL1>();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PacketGroupL0()
        {
            InitSendList.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                // Renumbers from zero after any change, so removing b from a, b, c gives c the
                // Number 1. IndexOf returns the first match, so an item added twice gets the lower
                // index both times.
                foreach (var item in InitSendList)
                {
                    item.Number = InitSendList.IndexOf(item);
                }
                // Removed or replaced items stop forwarding their control requests.
                if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Unsubscribing before subscribing means an item replaced by itself ends with
                    // exactly one subscription, and an item that was swapped out stops forwarding
                    // to this group.
                    foreach (var item in args.OldItems)
                    {
                        ((PacketSendL1)item).ControlCreateEvent -= InitControlCreateChanged;
                    }
                }
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Reset leaves NewItems null, so only Add and Replace are walked.
                    foreach (var item in args.NewItems)
                    {
                        ((PacketSendL1)item).ControlCreateEvent += InitControlCreateChanged;
                    }
                }
                // Add and Remove ask the interface for new Init controls; Replace and Move do
                // not.
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Remove)
                {
                    GroupControlCreateEvent?.Invoke(ControlPannel.Init);
                }
            });
            // Mirrors the InitSendList handler, using CycleControlCreateChanged and
            // ControlPannel.Cycle in place of the Init ones.
            CycleSendList.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                foreach (var item in CycleSendList)
                {
                    item.Number = CycleSendList.IndexOf(item);
                }
                if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (var item in args.OldItems)
                    {
                        ((PacketSendL1)item).ControlCreateEvent -= CycleControlCreateChanged;
                    }
                }
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (var item in args.NewItems)
                    {
                        ((PacketSendL1)item).ControlCreateEvent += CycleControlCreateChanged;
                    }
                }
                // Add and Remove ask the interface for new Cycle controls; Replace and Move do
                // not.
                if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Remove)
                {
                    GroupControlCreateEvent?.Invoke(ControlPannel.Cycle);
                }
            });
            // The receive lists only renumber; their items are not subscribed, and no control
            // event is raised for them.
            RecvHexList.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                foreach (var item in RecvHexList)
                {
                    item.Number = RecvHexList.IndexOf(item);
                }
            });
            RecvTxtList.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                foreach (var item in RecvTxtList)
                {
                    item.Number = RecvTxtList.IndexOf(item);
                }
            });
        }

        /// <summary>
        /// Target of each Init item's ControlCreateEvent; it relays the request as
        /// ControlPannel.Init.
        /// </summary>
        private void InitControlCreateChanged()
        {
            if (GroupControlCreateEvent != null)
            {
                GroupControlCreateEvent.Invoke(ControlPannel.Init);
            }
        }
        /// <summary>
        /// Same relay for Cycle items, tagged ControlPannel.Cycle.
        /// </summary>
        private void CycleControlCreateChanged()
        {
            if (GroupControlCreateEvent != null)
            {
                GroupControlCreateEvent.Invoke(ControlPannel.Cycle);
            }
        }
    }
}
