/*
 * Holds one received-packet definition for a WPF view: settings that Json.NET serializes (number,
 * enabled flag, name, raw bytes and an ordered list of field definitions) plus screen-only state
 * marked JsonIgnore. Any change to the field list other than a Reset renumbers each field's ID.
 * Setting Shine to true starts a one-shot timer that clears it again. OpenCurve turns the fields
 * marked for plotting into curve tabs in a shared curve window and keeps the created controls in
 * UcCurveList, which the false branch closes again. LostCheck owns a loss-log window that
 * LostMsgShow and LostNumUpdate write to only while that window is open.
 */
using Dragablz;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace publicType
{
    /// <summary>
    /// OptOut makes Json.NET serialize every public member, so each piece of screen-only state
    /// below must carry JsonIgnore to stay out of the saved packet.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PacketRecvL1 : ViewModelBase
    {

        /// <summary>
        /// Screen-only flag, excluded from serialization like the other JsonIgnore members.
        /// </summary>
        [JsonIgnore]
        public bool IsWinShow
        {
            get { return _IsWinShow; }
            set
            {
                this.MutateVerbose(ref _IsWinShow, value, RaisePropertyChanged(), nameof(IsWinShow));
            }
        }
        private bool _IsWinShow;


        public int Number
        {
            get { return _Number; }
            set
            {
                this.MutateVerbose(ref _Number, value, RaisePropertyChanged(), nameof(Number));
            }
        }
        private int _Number;


        public bool Checked
        {
            get { return _Checked; }
            set
            {
                this.MutateVerbose(ref _Checked, value, RaisePropertyChanged(), nameof(Checked));
            }
        }
        /// <summary>
        /// New packets start enabled.
        /// </summary>
        private bool _Checked = true;


        public string PacketName
        {
            get { return _PacketName; }
            set
            {
                this.MutateVerbose(ref _PacketName, value, RaisePropertyChanged(), nameof(PacketName));
            }
        }
        /// <summary>
        /// The name also becomes the curve tab header and the prefix of the loss window title.
        /// </summary>
        private string _PacketName = "接收包";


        public byte[] HexByteData
        {
            get { return _HexByteData; }
            set
            {
                this.MutateVerbose(ref _HexByteData, value, RaisePropertyChanged(), nameof(HexByteData));
            }
        }
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private byte[] _HexByteData = new byte[0];


        /// <summary>
        /// Field definitions in order; each field's ID is kept equal to its index by
        /// HexListChanged.
        /// </summary>
        public NotifyingObservableCollection<RecvHexFieldContentL2> hexFieldContent
        {
            get { return _hexFieldContent; }
            set
            {
                this.MutateVerbose(ref _hexFieldContent, value, RaisePropertyChanged(), nameof(hexFieldContent));
            }
        }
        private NotifyingObservableCollection<RecvHexFieldContentL2> _hexFieldContent = new NotifyingObservableCollection<RecvHexFieldContentL2>();

        /// <summary>
        /// Holds the curve controls that OpenCurve created. OpenCurve builds new curves only when
        /// this list is empty, and its false branch uses the list to find the tabs to close.
        /// </summary>
        [JsonIgnore]
        public List<UserControl_Curve> UcCurveList = new List<UserControl_Curve>();

        public PacketRecvL1()
        {
            // Only the collection created here gets the renumbering handler; a collection assigned
            // later through the setter is not subscribed.
            hexFieldContent.CollectionChanged += HexListChanged;
            // Create the timer disabled (due time -1), so its callback cannot run before
            // timerIntTwink is assigned; Shine re-arms it later.
            timerIntTwink = new Timer(timerIntTwinkCallback, null, -1, 100);
            // A period of 0 makes the timer fire once each time Shine re-arms it, instead of
            // repeating.
            timerIntTwink.Change(-1, 0);
        }

        private void HexListChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Every action but Reset renumbers the IDs, so each field's ID is its position.
            if (args.Action != NotifyCollectionChangedAction.Reset)
            {
                // IndexOf makes each ID equal the field's position. For example, removing B from
                // [A, B, C] gives C the ID 1.
                foreach (RecvHexFieldContentL2 hex in hexFieldContent)
                {
                    hex.ID = hexFieldContent.IndexOf(hex);
                }
            }
        }

        [JsonIgnore]
        public bool Shine
        {
            get { return _Shine; }
            set
            {
                this.MutateVerbose(ref _Shine, value, RaisePropertyChanged(), nameof(Shine));
                if (value)
                {
                    // Arms a single callback after 160 ms. Setting true again re-arms it, so
                    // shines at 0 ms and 100 ms clear at about 260 ms.
                    timerIntTwink.Change(160, 0);
                }
            }
        }
        private bool _Shine;
        private Timer timerIntTwink;
        /// <summary>
        /// Runs on a thread-pool thread, so the change of Shine to false is raised from that thread
        /// rather than the UI thread.
        /// </summary>
        private void timerIntTwinkCallback(object state)
        {
            this.Shine = false;
            // Disarms the timer until the next time Shine is set to true.
            timerIntTwink.Change(-1, 0);
        }


        [JsonIgnore]
        public bool OpenCurve
        {
            get { return _OpenCurve; }
            set
            {
                if (value)
                {
                    // If curves are already open, setting true again builds nothing and only sets
                    // the flag.
                    if (UcCurveList.Count == 0)
                    {
                        //生成曲线名称列表
                        List<NameAndCurveNameList> curveTabs = new List<NameAndCurveNameList>();
                        NameAndCurveNameList packetTab = new NameAndCurveNameList();
                        foreach (RecvHexFieldContentL2 recvHex in hexFieldContent)
                        {
                            // A field can be plotted only if it has a converter of one of the six
                            // numeric kinds below and has ShowCurve set.
                            if (recvHex.DataConvert == null)
                            {
                                continue;
                            }
                            if (recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.Int
                                && recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.UInt
                                && recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.Float
                                && recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.Double
                                && recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.BCD
                                && recvHex.DataConvert.SelectItem != RecvDataConvertTypeDef.Fifo)
                            {
                                continue;
                            }
                            if (recvHex.DataConvert.ShowCurve == false)
                            {
                                continue;
                            }

                            // Each FIFO field gets its own tab with one curve per entry. For
                            // packet "P" with fields T (Int), V (Float) and FIFO field F with
                            // entries a and b, the tabs are "P" (T, V) and "P-F" (a, b).
                            if (recvHex.DataConvert.SelectItem == RecvDataConvertTypeDef.Fifo)
                            {
                                if (recvHex.DataConvert.FifoList == null || recvHex.DataConvert.FifoList.Count == 0)
                                {
                                    continue; //无子名称
                                }
                                curveTabs.Add(new NameAndCurveNameList() //创建多个曲线
                                {
                                    Name = this.PacketName + "-" + recvHex.DataConvert.Name,
                                    FieldNameList = recvHex.DataConvert.FifoList.Select(item => item.name).ToList(),
                                    PropertyList = recvHex.DataConvert.FifoList.Select(item =>
                                    {
                                        // Missing line styles are created and stored back on the
                                        // entry, so the curve and the field keep the same settings
                                        // object.
                                        if (item.Line == null)
                                        {
                                            item.Line = new LineProperty();
                                        }
                                        return item.Line;
                                    }).ToList()
                                });
                                continue;
                            }
                            else
                            {
                                // Every plain numeric field goes into the single packet-level tab,
                                // in field order.
                                packetTab.FieldNameList.Add(recvHex.DataConvert.Name);
                                if (recvHex.DataConvert.Line == null)
                                {
                                    recvHex.DataConvert.Line = new LineProperty();
                                }
                                packetTab.PropertyList.Add(recvHex.DataConvert.Line);
                            }
                        }

                        if (packetTab.FieldNameList.Count != 0)
                        {
                            packetTab.Name = this.PacketName; //创建一个曲线
                            // The packet-level tab comes before the FIFO tabs.
                            curveTabs.Insert(0, packetTab); //插入到第一个
                        }
                        if (curveTabs.Count == 0)
                        {
                            TextUtil.ShowModalDialog("提示", "没有可显示的曲线", null);
                            // Returning here skips the flag update, so OpenCurve stays false when
                            // there is nothing to plot.
                            return;
                        }
                        WindowTabCurve windowCurve = null;
                        TabablzControl tablist = null;
                        // Reuses the first open curve window so all packets share one tab strip;
                        // its tab control is looked up in the window's descendants.
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == typeof(WindowTabCurve))
                            {
                                windowCurve = (WindowTabCurve)window;
                                tablist = ImageTreeFinder.FindFirstDescendant<TabablzControl>(windowCurve);
                                break;
                            }
                        }

                        if (windowCurve == null)
                        {
                            windowCurve = new WindowTabCurve();
                            // A new window exposes its tab control directly.
                            tablist = windowCurve.Tab_Main;
                        }
                        if (tablist == null)
                        {
                            TextUtil.ShowModalDialog("错误", "打开曲线打开失败：未知错误", null);
                            return;
                        }

                        //清空加入的列表
                        UcCurveList.Clear();

                        foreach (NameAndCurveNameList newCurve in curveTabs)
                        {
                            //生成Uc
                            UserControl_Curve uc = new UserControl_Curve(this, newCurve.FieldNameList, newCurve.PropertyList);
                            UcCurveList.Add(uc);
                            TabItem tab = new TabItem();
                            tab.Header = newCurve.Name;
                            tab.Content = uc;
                            tablist.Items.Add(tab);
                            // Each tab is selected as it is added, so the last tab created ends up
                            // in front.
                            TabablzControl.SelectItem(tab);
                        }

                        windowCurve.Show();
                        windowCurve.Activate();
                    }
                }
                else //关闭全部曲线图
                {
                    // Walk backwards because closing a tab may remove the control from its parent
                    // during the loop; the closing callback can also shorten the list itself.
                    int index = UcCurveList.Count - 1;
                    while (index >= 0)
                    {
                        if (UcCurveList[index].Parent is TabItem parent)
                        {
                            TabablzControl.CloseItem(parent);
                        }
                        // Math.Min keeps the index in range when closing removed entries. With 3
                        // controls, index 2 becomes 1 when nothing was removed, or 0 if the list
                        // dropped to 1.
                        index = Math.Min(index, UcCurveList.Count) - 1;
                    }
                    // Clears whatever the closing callbacks left, so the next true builds the
                    // curves again.
                    UcCurveList.Clear();
                }
                // The flag is stored only after the window work succeeded; the early returns above
                // leave it unchanged.
                this.MutateVerbose(ref _OpenCurve, value, RaisePropertyChanged(), nameof(OpenCurve));
            }
        }
        private bool _OpenCurve;


        [JsonIgnore]
        public bool LostCheck
        {
            get { return _LostCheck; }
            set
            {
                if (value)
                {
                    // Only one loss window exists at a time; setting true while it is open does
                    // nothing more.
                    if (winLost == null)
                    {
                        winLost = new PacketReceiveLogWindow(this);
                        winLost.Title = this.PacketName + "-丢包率";
                        // A window that is closing is forgotten first, so its Closed handler
                        // clearing LostCheck does not call Close() on it again.
                        winLost.Closing += (s, e) => winLost = null;
                        winLost.Show();
                    }
                }
                else
                {
                    if (winLost != null)
                    {
                        // The field is set to null after Close so later log calls become no-ops.
                        winLost.Close();
                        winLost = null;
                    }
                }
                this.MutateVerbose(ref _LostCheck, value, RaisePropertyChanged(), nameof(LostCheck));
            }
        }
        private bool _LostCheck;
        private PacketReceiveLogWindow winLost;

        /// <summary>
        /// Writes nothing unless the loss window is open. The entry holds a 12-hour timestamp with
        /// milliseconds padded to three digits, a separator line, and one line for each of the two
        /// IDs. Each line shows its bytes as space-separated hex, e.g. {0x01, 0xA2} becomes "01
        /// A2"; null byte arrays make BitConverter throw.
        /// </summary>
        public void LostMsgShow(uint last, uint now, byte[] lastfield, byte[] nowfield)
        {
            if (winLost != null)
            {
                string showLost = "";
                showLost = DateTime.Now.ToString("hh:mm:ss:") + DateTime.Now.Millisecond.ToString("D3") + "\r\n";

                showLost += "----------------------------------\r\n";

                showLost += "ID: " + last;
                showLost += " -- " + BitConverter.ToString(lastfield, 0).Replace("-", " ");
                showLost += "\r\n";

                showLost += "ID: " + now;
                showLost += " -- " + BitConverter.ToString(nowfield, 0).Replace("-", " ");
                showLost += "\r\n";

                winLost.AppendLog(showLost);

                // The status line shows the latest ID and its bytes, in the same format
                // LostNumUpdate uses.
                winLost.SetStatusText(now.ToString() + "/" + BitConverter.ToString(nowfield, 0).Replace("-", " "));
            }
        }
        /// <summary>
        /// Updates only the status line, with no log entry, for packets that arrive without a gap.
        /// </summary>
        public void LostNumUpdate(uint now, byte[] nowfield)
        {
            if (winLost != null)
            {
                winLost.SetStatusText(now.ToString() + "/" + BitConverter.ToString(nowfield, 0).Replace("-", " "));
            }
        }

    }
}
