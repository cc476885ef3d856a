/*
 * Holds one send packet's settings for a WPF view model and keeps its raw bytes (HexByteData) in
 * step with an ordered list of field entries (hexFieldContent). When Enable is true, list edits go
 * through HexListChanged, which renumbers entries, fills length entries with the byte count of a
 * range of entries and checksum entries with CrcCalculator output over a range, then concatenates
 * every entry into HexByteData. Entry property edits go through ListItemPropertyChanged, which
 * queues the same recomputation on an STA thread under a lock, whether or not Enable is set.
 * Switching HexMode converts between TxtData and HexByteData through TextUtil. ControlCreateEvent
 * asks subscribers to rebuild entry controls, and Shine is a flag that a one-shot timer clears
 * again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace publicType
{
    /// <summary>
    /// OptOut makes Json.NET write every public property and public field, including the
    /// hexFieldContent list, unless it is marked JsonIgnore; IsWinShow and Shine are therefore not
    /// saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PacketSendL1 : ViewModelBase
    {
        /// <summary>
        /// 事件枚举
        /// </summary>
        public delegate void ControlCreate();
        /// <summary>
        /// Raised with no arguments from both handlers: after list changes touching entries whose
        /// CreateControl has a selection, and after any entry's CreateControl property changes.
        /// </summary>
        public event ControlCreate ControlCreateEvent;

        /// <summary>
        /// 是否是子窗口显示模式，Json序列化菜单栏项目需要
        /// </summary>
        private bool _IsWinShow;
        /// <summary>
        /// Excluded from JSON, so a loaded packet always starts with the default false.
        /// </summary>
        [JsonIgnore]
        public bool IsWinShow { get => _IsWinShow; set => this.MutateVerbose(ref _IsWinShow, value, RaisePropertyChanged()); }


        /// <summary>
        /// 列表 编号
        /// </summary>
        private int _Number;
        public int Number { get => _Number; set => this.MutateVerbose(ref _Number, value, RaisePropertyChanged()); }

        /// <summary>
        /// 复选框 选中判定
        /// </summary>
        private bool _Checked = true;
        /// <summary>
        /// Defaults to true, so a newly created packet starts ticked.
        /// </summary>
        public bool Checked { get => _Checked; set => this.MutateVerbose(ref _Checked, value, RaisePropertyChanged()); }

        /// <summary>
        /// 延时发送
        /// </summary>
        private int _Delay = 50;
        public int Delay { get => _Delay; set => this.MutateVerbose(ref _Delay, value, RaisePropertyChanged()); }

        /// <summary>
        /// 数据包名称名称
        /// </summary>
        private string _PacketName = "Packet";
        public string PacketName { get => _PacketName; set => this.MutateVerbose(ref _PacketName, value, RaisePropertyChanged()); }

        /// <summary>
        /// 模式(Hex/Txt)
        /// </summary>
        private bool _HexMode = false;
        public bool HexMode
        {
            get => _HexMode;

            set
            {
                // The new mode is stored and announced before the data is converted, so listeners
                // see the new mode while the data fields still hold the old form.
                this.MutateVerbose(ref _HexMode, value, RaisePropertyChanged());
                // 数据模式同步
                if (value)
                {
                    // Entering hex mode encodes the text into bytes, empties the text and resets
                    // TailType to NONE.
                    HexByteData = TextUtil.EncodeText(TxtData);
                    TxtData = "";
                    TailType = TailTypeDef.NONE;
                    // Because of this return, only the switch back to text mode reaches the resets
                    // below; entering hex mode leaves Enable, the entry list and Trigger as they
                    // were.
                    return;
                }
                else
                {
                    // Leaving hex mode decodes the bytes back into text and replaces HexByteData
                    // with an empty array.
                    TxtData = TextUtil.DecodeText(HexByteData);
                    HexByteData = new byte[0];
                }

                // 变换模式，会使数据无效化
                Enable = false;

                // 清掉原有的字段内容
                hexFieldContent.Clear();

                // 变换模式，会使硬件触发重置为Null
                Trigger = false;
            }
        }


        /// <summary>
        /// 二进制数据
        /// </summary>
        private byte[] _HexByteData = new byte[] { };
        /// <summary>
        /// Both change handlers assign a freshly concatenated array here rather than editing the
        /// old one in place.
        /// </summary>
        public byte[] HexByteData { get => _HexByteData; set => this.MutateVerbose(ref _HexByteData, value, RaisePropertyChanged()); }


        /// <summary>
        /// 对应的数据包结构体列表
        /// </summary>
        public NotifyingObservableCollection<HexFieldContentL2> hexFieldContent = new NotifyingObservableCollection<HexFieldContentL2>();


        /// <summary>
        /// 数据包是否生效（HexMode只能哪一边修改呢 js2txt也依赖）
        /// </summary>
        private bool _Enable;
        /// <summary>
        /// Gates the rebuild in HexListChanged: while false, list edits neither renumber entries
        /// nor recompute fields or HexByteData.
        /// </summary>
        public bool Enable
        {
            get => _Enable;
            set
            {
                this.MutateVerbose(ref _Enable, value, RaisePropertyChanged());

                // 数据无效后清空数据包
                if (value == false)
                {
                    // The value is stored before this Clear, so the CollectionChanged it raises
                    // finds Enable already false; HexListChanged then skips the byte rebuild and
                    // only decides whether to raise ControlCreateEvent.
                    hexFieldContent.Clear();
                }
            }
        }

        /// <summary>
        /// 硬件触发复选框默认关闭，状态来回扫描用到
        /// </summary>
        private bool _Trigger;
        /// <summary>
        /// Reset to false whenever the packet switches back to text mode.
        /// </summary>
        public bool Trigger { get => _Trigger; set => this.MutateVerbose(ref _Trigger, value, RaisePropertyChanged()); }


        /// <summary>
        /// 文本数据模式，依赖hexFieldContent, Hex互补
        /// </summary>
        private string _TxtData = "";
        /// <summary>
        /// Emptied on entering hex mode and refilled from HexByteData on leaving it.
        /// </summary>
        public string TxtData { get => _TxtData; set => this.MutateVerbose(ref _TxtData, value, RaisePropertyChanged()); }

        /// <summary>
        /// 文本结尾类型
        /// </summary>
        private TailTypeDef _TailType;
        /// <summary>
        /// Reset to NONE on entering hex mode.
        /// </summary>
        public TailTypeDef TailType { get => _TailType; set => this.MutateVerbose(ref _TailType, value, RaisePropertyChanged()); }

        /// <summary>
        /// 校验 优化时间 避免重复计算
        /// </summary>
        #region
        private object locker_hexcalc = new object();

        public PacketSendL1()
        {
            hexFieldContent.CollectionChanged += HexListChanged;

            // Due time -1 creates the timer disabled; the 100 period given here is replaced by the
            // next call.
            timerIntTwink = new Timer(timerIntTwinkCallback, null, -1, 100);

            // Period 0 is set as well, so whenever Shine later starts the timer with Change(160,
            // 0) it fires once and does not repeat.
            timerIntTwink.Change(-1, 0);

            // Property edits inside entries reach ListItemPropertyChanged, which queues the field
            // recomputation.
            hexFieldContent.ItemPropertyChanged += ListItemPropertyChanged;
        }


        /// <summary>
        /// Setting true rearms the one-shot timer, so the flag drops back to false about 160 ms
        /// after the last time it was set; setting false leaves the timer alone.
        /// </summary>
        [JsonIgnore]
        public bool Shine { get => _Shine; set { this.MutateVerbose(ref _Shine, value, RaisePropertyChanged()); if (value == true) timerIntTwink.Change(160, 0); } }
        private bool _Shine = false;
        /// <summary>
        /// 最终消除定时器
        /// </summary>
        private Timer timerIntTwink;
        /// <summary>
        /// Runs on a thread-pool thread; clearing Shine goes through the property so the change is
        /// announced, and since the value is false the setter does not rearm the timer.
        /// </summary>
        private void timerIntTwinkCallback(object state)
        {
            Shine = false;
            timerIntTwink.Change(-1, 0);
        }

        /// <summary>
        /// 如果修改了列表属性会走
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A RangStart edit on a Check entry returns here, skipping both the recomputation and
            // the CreateControl check below; every other property change on any entry continues.
            if (((HexFieldContentL2)sender).HexType == HexFieldTypeDef.Check)
            {
                if (e.PropertyName == "RangStart")
                {
                    return;
                }
            }

            // 主体列表修改时
            new StaActionQueue(new Action<int>(v =>
            {
                // The work runs through StaActionQueue on an STA thread; the lock keeps two queued
                // recomputations from walking the list and writing HexByteData at once. Entries
                // are processed front to back, so a field reading earlier entries sees their
                // already updated bytes.
                lock (locker_hexcalc)
                {
                    // 式子最终值求和 
                    byte[] hex = new byte[] { };

                    // 重新赋值所有项目
                    foreach (var item in hexFieldContent)
                    {
                        if (item.HexType == HexFieldTypeDef.Msglen)
                        {
                            // 计算范围内的消息长度
                            ulong msg_len = 0;
                            // The range is inclusive at both ends and indexes past the list end
                            // are skipped: range 1..5 over three entries sums the lengths of
                            // entries 1 and 2.
                            for (int o = item.MsgLen.RangStart; o <= item.MsgLen.RangEnd; o++)
                            {
                                if (o < hexFieldContent.Count)
                                {
                                    msg_len += (ulong)hexFieldContent[o].HexData.Length;
                                }
                            }

                            // The length is stored in CntLimit bytes, lowest byte first: 258
                            // (0x0102) with CntLimit 2 gives {0x02, 0x01}; with CntLimit 1 the
                            // high byte is dropped, giving {0x02}.
                            byte[] p = new byte[item.CntLimit];

                            for (int o = 0; o < item.CntLimit; o++)
                            {
                                p[o] = (byte)((msg_len & (0xFFUL << (8 * o))) >> (8 * o));
                            }

                            // 大小端转换
                            if (item.HasBigEndian && item.IsBigEndian)
                            {
                                // Big-endian entries get the bytes reversed, turning the example
                                // into {0x01, 0x02}.
                                p = p.Reverse().ToArray();
                            }

                            // An entry whose bytes already match is left untouched instead of
                            // being given an equal new array.
                            if (TextUtil.BytesEqual(item.HexData, p) == false)
                            {
                                item.HexData = p;
                            }
                        }
                        else if (item.HexType == HexFieldTypeDef.Check)
                        {
                            // 校验范围无效时置0
                            if (hexFieldContent.IndexOf(item) == 0 && item.Check.RangStart == 0 && item.Check.RangEnd == 0)
                            {
                                // A Check entry at index 0 with range 0..0 would cover only
                                // itself, so its bytes are zeroed in place; this writes into the
                                // existing array, which must hold at least CntLimit bytes.
                                for (int o = 0; o < item.CntLimit; o++)
                                {
                                    item.HexData[o] = 0;
                                }
                            }
                            else
                            {
                                // 每个待校验包结合
                                byte[] datap = new byte[] { };
                                // The covered entries' bytes are joined in list order over the
                                // inclusive range, skipping indexes past the end.
                                for (int o = item.Check.RangStart; o <= item.Check.RangEnd; o++)
                                {
                                    if (o < hexFieldContent.Count)
                                    {
                                        datap = datap.Concat(hexFieldContent[o].HexData).ToArray();
                                    }
                                }

                                // 校验长度修正
                                byte[] p2 = new byte[item.CntLimit];

                                // Algorithm and parameters come from item.Check; Convert.ToUInt32
                                // throws if the returned value does not fit in 32 bits.
                                uint res = Convert.ToUInt32(CrcCalculator.ComputeChecksum(datap, item.Check));

                                for (int o = 0; o < item.CntLimit; o++)
                                {
                                    // Split lowest byte first like the length: checksum 0xABCD
                                    // with CntLimit 2 gives {0xCD, 0xAB}, which big-endian entries
                                    // then reverse.
                                    p2[o] = (byte)((res & (0xFFu << (8 * o))) >> (8 * o));
                                }

                                // 大小端转换
                                if (item.HasBigEndian && item.IsBigEndian)
                                {
                                    p2 = p2.Reverse().ToArray();
                                }

                                if (TextUtil.BytesEqual(item.HexData, p2) == false)
                                {
                                    item.HexData = p2;
                                }
                            }
                        }
                        // Every entry, computed or not, contributes its current bytes in list
                        // order.
                        hex = hex.Concat(item.HexData).ToArray();
                    }


                    HexByteData = hex;
                }
            })).RunOnStaThread();
            // Raised from this handler itself, separately from the queued recomputation.
            if (e.PropertyName == "CreateControl")
            {
                ControlCreateEvent?.Invoke();
            }
        }

        /// <summary>
        /// 列表顺序质变时
        /// </summary>
        /// <param name="args"></param>
        private void HexListChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Unlike ListItemPropertyChanged, this runs inline in the collection notification,
            // takes no lock and writes computed bytes into each entry's existing HexData array
            // instead of assigning new arrays.
            byte[] hexData = new byte[] { };

            // 没有启动时，大部分情况下就只是列表增删改查
            if (Enable)
            {
                foreach (var item in hexFieldContent)
                {
                    // 重新赋值所有项目id
                    item.ID = hexFieldContent.IndexOf(item);

                    // Ranges are clamped only after Remove or Move; Add and Replace keep the
                    // stored indexes even though entries after an insertion shift by one.
                    bool rangeFix = args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Move;

                    if (item.HexType == HexFieldTypeDef.Msglen)
                    {
                        // 防止范围超出列表
                        if (rangeFix)
                        {
                            // Clamped to the last index: if a removal leaves four entries, range
                            // 2..6 becomes 2..3.
                            if (item.MsgLen.RangStart > hexFieldContent.Count - 1)
                            {
                                item.MsgLen.RangStart = hexFieldContent.Count - 1;
                            }

                            if (item.MsgLen.RangEnd > hexFieldContent.Count - 1)
                            {
                                item.MsgLen.RangEnd = hexFieldContent.Count - 1;
                            }
                        }

                        // 计算校验前的消息长度
                        ulong msg_len = 0;

                        for (int o = item.MsgLen.RangStart; o <= item.MsgLen.RangEnd; o++)
                        {
                            if (o < hexFieldContent.Count)
                            {
                                msg_len += (ulong)hexFieldContent[o].HexData.Length;
                            }
                        }

                        byte[] lengthBytes = new byte[item.CntLimit];

                        for (int i = 0; i < item.CntLimit; i++)
                        {
                            lengthBytes[i] = (byte)((msg_len & (0xFFUL << (8 * i))) >> (8 * i));
                        }

                        // 变换大小端
                        if (item.HasBigEndian && item.IsBigEndian)
                        {
                            // Big-endian copies the lowest-first bytes backwards; both branches
                            // overwrite the first CntLimit bytes of HexData, so it must be at
                            // least that long.
                            for (int i = 0; i < item.CntLimit; i++)
                            {
                                item.HexData[i] = lengthBytes[item.CntLimit - i - 1];
                            }
                        }
                        else
                        {
                            for (int i = 0; i < item.CntLimit; i++)
                            {
                                item.HexData[i] = lengthBytes[i];
                            }
                        }
                    }

                    if (item.HexType == HexFieldTypeDef.Check)
                    {
                        // 校验范围只能在校验字段之前
                        if (rangeFix)
                        {
                            // A checksum may only cover entries before it: a Check entry now at
                            // index 3 with range 2..5 becomes 2..2; at index 0 both ends become 0,
                            // which the next test turns into zeroed bytes.
                            int index = hexFieldContent.IndexOf(item);

                            if (item.Check.RangStart >= index)
                            {
                                item.Check.RangStart = index == 0 ? 0 : index - 1;
                            }

                            if (item.Check.RangEnd >= index)
                            {
                                item.Check.RangEnd = index == 0 ? 0 : index - 1;
                            }
                        }

                        // 超出底线置0
                        if (hexFieldContent.IndexOf(item) == 0 && item.Check.RangStart == 0 && item.Check.RangEnd == 0)
                        {
                            for (int i = 0; i < item.CntLimit; i++)
                            {
                                item.HexData[i] = 0;
                            }
                        }
                        else
                        {
                            byte[] datap = new byte[] { };

                            for (int i = item.Check.RangStart; i <= item.Check.RangEnd; i++)
                            {
                                // 每个待校验包结合
                                if (i < hexFieldContent.Count)
                                {
                                    datap = datap.Concat(hexFieldContent[i].HexData).ToArray();
                                }
                            }

                            // Computed from item.Check over the joined bytes, then split lowest
                            // byte first into CntLimit bytes like the length.
                            uint checksum = Convert.ToUInt32(CrcCalculator.ComputeChecksum(datap, item.Check));

                            byte[] checkBytes = new byte[item.CntLimit];

                            for (int i = 0; i < item.CntLimit; i++)
                            {
                                checkBytes[i] = (byte)((checksum & (0xFFu << (8 * i))) >> (8 * i));
                            }

                            // 变换大小端
                            if (item.HasBigEndian && item.IsBigEndian)
                            {
                                for (int i = 0; i < item.CntLimit; i++)
                                {
                                    item.HexData[i] = checkBytes[item.CntLimit - i - 1];
                                }
                            }
                            else
                            {
                                for (int i = 0; i < item.CntLimit; i++)
                                {
                                    item.HexData[i] = checkBytes[i];
                                }
                            }
                        }
                    }

                    hexData = hexData.Concat(item.HexData).ToArray();
                }

                // Replaces the packet bytes only when Enable is true; otherwise HexByteData keeps
                // its last value.
                HexByteData = hexData;
            }

            // 标记必须变化的 条目也变化
            Boolean rebuildControls = false;

            // Removed, moved or reset entries trigger a control rebuild only when one of them had
            // a CreateControl with a non-default SelectItem; a notification without OldItems
            // rebuilds unconditionally.
            if (args.Action == NotifyCollectionChangedAction.Reset || args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Move)
            {
                if (args.OldItems == null)
                {
                    rebuildControls = true;
                }
                else
                {
                    foreach (HexFieldContentL2 mod in args.OldItems)
                    {
                        if (mod.CreateControl != null && mod.CreateControl.SelectItem != default)
                        {
                            rebuildControls = true;
                            // One matching entry is enough to decide.
                            break;
                        }
                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Add)
            {
                // Added entries follow the same rule; Replace falls through both branches and
                // never causes a rebuild.
                if (args.NewItems != null)
                {
                    foreach (HexFieldContentL2 mod in args.NewItems)
                    {
                        if (mod.CreateControl != null && mod.CreateControl.SelectItem != default)
                        {
                            rebuildControls = true;
                            break;
                        }
                    }
                }
            }

            if (rebuildControls == true)
            {
                // Raised at most once per list notification.
                ControlCreateEvent?.Invoke();
            }
        }
        #endregion

    }
}
