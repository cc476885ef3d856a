/*
 * Hosts a Windows Forms chart inside a WPF user control and feeds it sampled series data. Callers
 * push single samples through RefreshCurve or blocks through RefreshCurveFifo; these append to
 * per-series rows in DataByte, with a time label per column in IndexStr, under the TimerDataIn
 * lock. A 50 ms timer flush, also run directly when at least a millisecond has passed between
 * pushes, hands the buffered rows to the chart, keeps each series' last value for the list view
 * and empties the buffers. List items mirror chart series by position, so visibility, colour,
 * style and axis edits go to both and are copied back into the LineProperty objects. When
 * real-time saving is on, pushes also append text to LogBuffer, which a one-shot timer writes to a
 * log file every five seconds.
 */
using Microsoft.Win32;
using NCalc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

namespace publicType
{
    /// <summary>
    /// UserControl_Curve.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl_Curve : UserControl
    {
        /// <summary>
        /// namelist and linelist are read by the same index, so linelist needs at least
        /// namelist.Count entries. Axis numbers are first remapped to dense 0-based indices, Type
        /// is clamped to 0..2, and each name then gets a list item, an empty DataByte row and a
        /// chart series, all at the same position.
        /// </summary>
        public UserControl_Curve(object packet, List<string> namelist, List<LineProperty> linelist)
        {
            InitializeComponent();
            // The "as" casts leave whichever packet type does not match as null; the packet name
            // is later used for the real-time log file name.
            Packet = packet as PacketRecvL1;
            PacketTxt = packet as PacketRecvTxtL1;
            ListView_Curve.DataContext = memberData;
            Cbb_Limit.DataContext = BufferArray;
            Cbb_Limit.SelectedValue = 0;
            //计时器，用于订阅数据时更新curve界面
            // Started only once assigned: its callback locks on TimerDataIn.
            TimerDataIn = new Timer(TimerDataInHandle, null, -1, 50);
            TimerDataIn.Change(0, 50);
            //保存curve数据到文件的计时器
            timerLogSave = new Timer(timerLogSaveCallback, null, 0, 100);
            timerLogSave.Change(-1, 0);

            waveBox.IsOpen = true;
            waveBox.ShowValueOnHover = true;
            waveBox.IsRealTime = true;
            waveBox.AutoScrollToEnd = true;
            waveBox.AllowCut = true;
            waveBox.AutoFitY = true;

            waveBox.AllowDragX = true;
            waveBox.AllowDragY = true;
            waveBox.AllowZoomX = true;
            waveBox.AllowZoomY = true;
            waveBox.AllowCtrlAFit = true;
            waveBox.AutoFitX = false;
            waveBox.LimitCache = false;
            waveBox.UseInputAsX = true;

            waveBox.ShowTopHead = false;
            waveBox.PlotBackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);
            waveBox.HeadBackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);
            waveBox.HeadLineColor = System.Drawing.Color.FromArgb(255, 100, 130, 150);
            waveBox.BackColor = System.Drawing.Color.FromArgb(255, 10, 10, 10);

            // Cutting a range opens a zoomed copy in a new window; an axis alert may reset every
            // curve to axis 0.
            waveBox.RangeCut += WaveBox1_DataTruncatedEvent;
            waveBox.AxisAlertRaised += WaveBox1_ErrorEvent;

            Tbtn_AdaptX.IsChecked = waveBox.AutoFitX;
            Tbtn_AdaptY.IsChecked = waveBox.AutoFitY;

            // The colour picker offers the five current palette colours followed by the four older
            // ones.
            CS_Curve.PreSetColor = new ObservableCollection<System.Windows.Media.Color>(CurveColors.Concat(CurveColorsOld));

            // Collects each distinct axis number once and sorts it, so each curve's axis can be
            // replaced by its rank. Example: axes {3, 7, 3} give AxisNo [3, 7], the curves become
            // {0, 1, 0} and AxisCount is 2.
            List<int> AxisNo = new List<int>();
            for (int i = 0; i < linelist.Count; i++)
            {
                if (!AxisNo.Contains(linelist[i].Axis))
                {
                    AxisNo.Add(linelist[i].Axis);
                }
            }
            AxisNo.Sort();
            for (int i = 0; i < linelist.Count; i++)
            {
                int axisIndexChange = AxisNo.IndexOf(linelist[i].Axis);
                linelist[i].Axis = axisIndexChange < 0 ? 0 : axisIndexChange;
            }
            waveBox.AxisCount = AxisNo.Count;

            for (int i = 0; i < namelist.Count; i++)
            {
                // Style values outside 0..2 are clamped so the cast to SeriesStyle stays in that
                // range: -1 becomes 0 and 5 becomes 2.
                if (linelist[i].Type < 0)
                {
                    linelist[i].Type = 0;
                }
                else if (linelist[i].Type >= 3)
                {
                    linelist[i].Type = 2;
                }
                // Curves marked Defualt take palette colour i % 5, so the sixth curve reuses the
                // first colour; otherwise the stored colour is kept.
                memberData.Add(
                    new ListviewMember
                    {
                        Name = namelist[i],
                        Show = true,
                        Type = linelist[i].Type,
                        color = linelist[i].Defualt ? CurveColors[i % CurveColors.Length] : linelist[i].Color,
                        AxisIndex = linelist[i].Axis,
                        Ctx = linelist[i]
                    }
                );
                // Row i of DataByte belongs to chart series i and list item i; the push methods
                // append by that index.
                DataByte.Add(new List<double>());
                waveBox.AddSeries(
                    namelist[i],
                    System.Drawing.Color.FromArgb(memberData[i].color.A, memberData[i].color.R, memberData[i].color.G, memberData[i].color.B),
                    (SeriesStyle)memberData[i].Type,
                    memberData[i].Show,
                    memberData[i].AxisIndex
                );
            }
            wave1.Child = waveBox;
        }
        /// <summary>
        /// At most one of Packet and PacketTxt is set, depending on the type passed to the
        /// constructor.
        /// </summary>
        public PacketRecvL1 Packet;
        public PacketRecvTxtL1 PacketTxt;
        /// <summary>
        /// Also serves as the lock object guarding DataByte, IndexStr, ExpList and the chart's
        /// series list between the push methods, the timer flush and the curve clear.
        /// </summary>
        public Timer TimerDataIn;
        public Timer timerLogSave;
        #region 私有成员
        private ChartControl waveBox = new ChartControl();
        private ObservableCollection<ListviewMember> memberData = new ObservableCollection<ListviewMember>();
        /// <summary>
        /// Default palette, applied by position to curves that still use default colours.
        /// </summary>
        private System.Windows.Media.Color[] CurveColors = new System.Windows.Media.Color[] {
            System.Windows.Media.Color.FromArgb(255, 241, 130, 076),
            System.Windows.Media.Color.FromArgb(255, 75, 176, 126),
            System.Windows.Media.Color.FromArgb(255, 68, 131, 131),
            System.Windows.Media.Color.FromArgb(255, 183, 62, 62),
            System.Windows.Media.Color.FromArgb(255, 045, 103, 139)
        };
        private System.Windows.Media.Color[] CurveColorsOld = new System.Windows.Media.Color[] {
            System.Windows.Media.Color.FromArgb(255, 255, 0, 0),
            System.Windows.Media.Color.FromArgb(255, 0, 255, 128),
            System.Windows.Media.Color.FromArgb(255, 128, 255, 255),
            System.Windows.Media.Color.FromArgb(255, 255, 128, 0)
        };
        /// <summary>
        /// Cache size choices. Cbb_Limit_SelectionChanged treats a selected value above 0 as the
        /// chart's maximum cache size and any other value as no limit.
        /// </summary>
        private DataBufferDef[] BufferArray = new DataBufferDef[] {
            new DataBufferDef() { BufferCnt=1000, BufferName="1k"},
            new DataBufferDef() { BufferCnt=10000, BufferName="10k"},
            new DataBufferDef() { BufferCnt=100000, BufferName="100k"},
            new DataBufferDef() { BufferCnt=1000000, BufferName="1M"},
            new DataBufferDef() { BufferCnt=10000000, BufferName="10M"},
            new DataBufferDef() { BufferCnt=0, BufferName="All"}
        };
        /// <summary>
        /// Measures the time between consecutive pushes to decide whether to flush right away.
        /// </summary>
        public Stopwatch swRefresh = new Stopwatch();
        /// <summary>
        /// Last value of each series from the most recent flush, waiting to be shown in the list
        /// view.
        /// </summary>
        private double[] leftbuff = new double[0];
        /// <summary>
        /// Set when leftbuff holds values not yet copied into the list items.
        /// </summary>
        private bool needRefresh = false;
        /// <summary>
        /// False while the stop button is checked. The flush still empties the buffers, so samples
        /// pushed while paused are discarded rather than held back.
        /// </summary>
        private bool CurveOnOff = true;
        /// <summary>
        /// True in single-curve mode, where checking one curve hides every other.
        /// </summary>
        private bool _OneShowCurve = false;

        /// <summary>
        /// 每行一条曲线，每列为同一时间不同曲线数据，二维数据
        /// </summary>
        private List<List<double>> DataByte = new List<List<double>>();
        /// <summary>
        /// One label per buffered column, handed to the chart together with DataByte.
        /// </summary>
        private List<string> IndexStr = new List<string>();
        private List<NCalc.Expression> ExpList = new List<NCalc.Expression>();
        private StreamWriter SWSaveLog;
        /// <summary>
        /// Pending log text, guarded by lockerLogSave and emptied by each timer write.
        /// </summary>
        private string LogBuffer = "";
        private object lockerLogSave = new object();
        private bool RTSaveEnable = false;
        #endregion
        /// <summary>
        /// Runs every 50 ms from the timer with a null state, or directly from the push methods
        /// with TimerDataIn as state. Under the lock it passes buffered rows to the chart unless
        /// paused, keeps each row's last value, and always clears the rows. Example: rows [[1, 2],
        /// [5, 6]] give leftbuff [2, 6].
        /// </summary>
        private void TimerDataInHandle(object state)
        {
            lock (TimerDataIn)
            {
                // Only the first row's length is tested, because the push methods extend every row
                // together.
                if ((DataByte.Count != 0) && (DataByte[0].Count != 0) && CurveOnOff)
                {
                    waveBox.FormatRows(DataByte, IndexStr);
                    if (leftbuff.Length != DataByte.Count)
                    {
                        leftbuff = new double[DataByte.Count];
                    }
                    for (int i = 0; i < DataByte.Count; i++)
                    {
                        leftbuff[i] = DataByte[i][DataByte[i].Count - 1];
                    }
                    needRefresh = true;
                }

                // Only timer-driven calls copy values into the list items, and only while the list
                // still has one item per value, which a curve clear can change.
                if ((state == null) && (leftbuff.Length == memberData.Count) && needRefresh)
                {
                    for (int i = 0; i < leftbuff.Length; i++)
                    {
                        memberData[i].Value = leftbuff[i];
                    }
                    needRefresh = false;
                }

                // The rows stay in DataByte but are emptied, so the next push can keep appending
                // by series index.
                for (int i = 0; i < DataByte.Count; i++)
                {
                    DataByte[i].Clear();
                }
                IndexStr.Clear();
            }
        }

        /// <summary>
        /// True only for a boxed built-in numeric type. Null, bool, string and char give false;
        /// ExpCalcCheck uses this to require a numeric evaluation result.
        /// </summary>
        public static bool IsNumber(object value) =>
            value is sbyte
            || value is byte
            || value is short
            || value is ushort
            || value is int
            || value is uint
            || value is long
            || value is ulong
            || value is float
            || value is double
            || value is decimal;

        /// <summary>
        /// Copies the four ARGB channels from a System.Drawing colour into a WPF colour.
        /// </summary>
        private System.Windows.Media.Color WpfColorConvert(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Copies the four ARGB channels from a WPF colour into a System.Drawing colour, the form
        /// the chart's series colour setter takes.
        /// </summary>
        private System.Drawing.Color DrawingColorConvert(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Opens a new window with a chart that copies the sender's settings except that AutoFitX
        /// is forced on, and loads columns index1 through index2 inclusive from each series.
        /// Example: index1 = 10 and index2 = 19 copy 10 values per series with their 10 labels. The
        /// new chart is subscribed to this handler too, so a cut inside it opens a further window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WaveBox1_DataTruncatedEvent(ChartControl sender, int index1, int index2)
        {
            WindowsFormsHost host = new WindowsFormsHost();
            //绘制曲线局部图产生新Window
            ChartControl waveLarge = new ChartControl()
            {
                IsOpen = true,
                AutoScrollToEnd = sender.AutoScrollToEnd,
                ShowValueOnHover = sender.ShowValueOnHover,
                AllowCut = sender.AllowCut,
                AutoFitX = true,
                AutoFitY = sender.AutoFitY,
                LimitCache = sender.LimitCache,
                MaxCacheSize = sender.MaxCacheSize,
                UseInputAsX = sender.UseInputAsX,
                ShowTopHead = sender.ShowTopHead,
                ShowLeftHead = sender.ShowLeftHead,
                ShowBottomHead = sender.ShowBottomHead,
                ShowScrollBar = sender.ShowScrollBar,
                ShowYLabels = sender.ShowYLabels,
                ShowXLabels = sender.ShowXLabels,
                AllowDragX = sender.AllowDragX,
                AllowDragY = sender.AllowDragY,
                AllowZoomX = sender.AllowZoomX,
                AllowZoomY = sender.AllowZoomY,
                AllowCtrlAFit = sender.AllowCtrlAFit,
                ScrollThumbHighlight = sender.ScrollThumbHighlight,
                ScrollThumbColor = sender.ScrollThumbColor,
                ScrollBackColor = sender.ScrollBackColor,
                HeadBackColor = sender.HeadBackColor,
                HeadForeColor = sender.HeadForeColor,
                HeadLineColor = sender.HeadLineColor,
                HeadSegmentColor = sender.HeadSegmentColor,
                PlotBackColor = sender.PlotBackColor,
                PlotForeColor = sender.PlotForeColor,
                ShowGrid = sender.ShowGrid,
                GridColor = sender.GridColor,
                AxisCount = sender.AxisCount
            };
            // These two are set after the initializer, so they take the sender's values whatever
            // the initializer did.
            waveLarge.IsOpen = sender.IsOpen;
            waveLarge.BackColor = sender.BackColor;
            waveLarge.RangeCut += WaveBox1_DataTruncatedEvent;
            //裁剪数据
            List<List<double>> showdata = new List<List<double>>();
            foreach (CalibrationData show in sender.Rows)
            {
                // GetRange needs index1 >= 0, index2 below the row length and index2 >= index1 -
                // 1; an equal pair yields a single column.
                showdata.Add(show.Ratios.GetRange(index1, index2 - index1 + 1));
                waveLarge.AddSeries(show.Label, show.Tint, show.Mapping, show.IsEnabled, show.Index);
            }
            List<string> strAxis = sender.Labels.GetRange(index1, index2 - index1 + 1);
            // No series at all: a message is shown through the dispatcher on the UI thread and no
            // window opens.
            if (showdata.Count == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    TextUtil.ShowWindow(Module.dm<string>(-551114994), Module.dn<string>(-1694746632), Window.GetWindow(this));
                });
                return;
            }
            // The range holds no columns, so a message is shown instead.
            if (showdata[0].Count == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    TextUtil.ShowWindow(Module.dq<string>(-771995050), Module.dm<string>(1090261522), Window.GetWindow(this));
                });
                return;
            }
            Window LargeImage = new Window();
            LargeImage.Owner = Window.GetWindow(this);
            LargeImage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            LargeImage.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            LargeImage.Title = Module.dq<string>(1532505346);
            LargeImage.ResizeMode = System.Windows.ResizeMode.CanMinimize;
            host.Margin = new System.Windows.Thickness(1, 0, 1, 1);
            host.Child = waveLarge;
            LargeImage.Content = host;
            // The zoomed window takes the current size of the main chart host and sizes itself to
            // that content.
            host.Width = wave1.ActualWidth;
            host.Height = wave1.ActualHeight;

            // Gives focus back to the window that holds this control once the zoom window closes.
            LargeImage.Closed += (s, e) =>
            {
                Window.GetWindow(this).Activate();
            };
            LargeImage.Show();
            // The cut data is loaded only after the window has been shown.
            waveLarge.FormatRows(showdata, strAxis);
        }

        /// <summary>
        /// Acts only when the alert equals the default value. It shows a message and sets every
        /// list item's axis and its saved LineProperty axis to 0; the chart's own series are not
        /// touched here.
        /// </summary>
        private void WaveBox1_ErrorEvent(object sender, ChartControl.AxisAlert e)
        {
            if (e == default(ChartControl.AxisAlert))
            {
                this.Dispatcher.Invoke(() =>
                {
                    TextUtil.ShowWindow(Module.dl<string>(1402124968), Module.dq<string>(-107510465), Window.GetWindow(this));
                });
                foreach (ListviewMember member in memberData)
                {
                    member.AxisIndex = 0;
                    member.Ctx.Axis = 0;
                }
            }
        }

        /// <summary>
        /// The check box's DataContext is its list item, whose list position is also its chart
        /// series index. In single-curve mode, checking a curve hides all the others in both chart
        /// and list; unchecking only hides that curve.
        /// </summary>
        private void CheckBoxClick_Show(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            ListviewMember listMember = checkBox.DataContext as ListviewMember;
            //当前为单曲线显示模式
            if (_OneShowCurve)
            {
                if (checkBox.IsChecked == true)
                {
                    for (int i = 0; i < memberData.Count; i++)
                    {
                        //在独立显示中，隐藏其他曲线
                        if (i != memberData.IndexOf(listMember))
                        {
                            waveBox.SetSeriesVisible(i, false);
                            memberData[i].Show = false;
                        }
                    }
                }
            }
            waveBox.SetSeriesVisible(memberData.IndexOf(listMember), checkBox.IsChecked == true);
            AdaptYRefresh();
        }

        /// <summary>
        /// Opens the popup for one curve, with the line style box and the colour picker bound to
        /// its list item.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            ListviewMember member = button.DataContext as ListviewMember;
            // The handler is detached while the DataContext changes, so the binding update does
            // not push a style to the chart.
            CB_LineStyle.SelectionChanged -= CB_LineStyle_SelectionChanged;
            CB_LineStyle.DataContext = member;
            CB_LineStyle.SelectionChanged += CB_LineStyle_SelectionChanged;
            CS_Curve.Source = member;
            // Removed before being added so that repeated clicks keep exactly one subscription.
            // Loading this member's colour in between raises no change on any curve.
            CS_Curve.ColorChanged -= CS_Curve_ColorChangedEvent;
            CS_Curve.OriginalColor = member.color;
            CS_Curve.ColorChanged += CS_Curve_ColorChangedEvent;
            Popup_ColorSet.PlacementTarget = button;
            Popup_ColorSet.IsOpen = true;
        }

        /// <summary>
        /// Applies the item's Type, as set through the combo box, to the matching chart series and
        /// stores it in the saved LineProperty.
        /// </summary>
        private void CB_LineStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListviewMember ctx = (sender as System.Windows.Controls.ComboBox).DataContext as ListviewMember;
            if (ctx != null)
            {
                waveBox.SetSeriesStyle(memberData.IndexOf(ctx), (SeriesStyle)ctx.Type);
                ctx.Ctx.Type = ctx.Type;
            }
        }

        /// <summary>
        /// The picker reports the list item as its source. The new colour goes to the item, the
        /// chart series and the LineProperty; clearing Defualt makes a later constructor use this
        /// stored colour instead of the palette.
        /// </summary>
        private void CS_Curve_ColorChangedEvent(object source, System.Windows.Media.Color color)
        {
            ListviewMember member = source as ListviewMember;
            if (member != null)
            {
                member.color = color;
                waveBox.SetSeriesColor(memberData.IndexOf(member), DrawingColorConvert(color));
                member.Ctx.Color = color;
                member.Ctx.Defualt = false;
            }
        }

        /// <summary>
        /// When Y auto-fit is on, runs the same OffsetMarkers and CommitPending pair used after
        /// axis changes, so the Y range follows the visible curves.
        /// </summary>
        private void AdaptYRefresh()
        {
            if (waveBox.AutoFitY)
            {
                waveBox.OffsetMarkers();
                waveBox.CommitPending();
            }
        }

        /// <summary>
        /// Shows every selected curve in chart and list, then refits Y.
        /// </summary>
        private void ShowSelectCurve(object sender, RoutedEventArgs e)
        {
            IList items = ListView_Curve.SelectedItems;
            foreach (var item in items)
            {
                ListviewMember member = item as ListviewMember;
                waveBox.SetSeriesVisible(memberData.IndexOf(member), true);
                member.Show = true;
            }
            AdaptYRefresh();
        }

        /// <summary>
        /// Hides every selected curve in chart and list, then refits Y.
        /// </summary>
        private void HideSelectCurve(object sender, RoutedEventArgs e)
        {
            IList items = ListView_Curve.SelectedItems;
            foreach (var item in items)
            {
                ListviewMember member = item as ListviewMember;
                member.Show = false;
                waveBox.SetSeriesVisible(memberData.IndexOf(member), false);
            }
            AdaptYRefresh();
        }

        /// <summary>
        /// Leaves single-curve mode, unchecking its menu item, and shows every series. The loop
        /// indexes memberData by chart series, so both must have the same count.
        /// </summary>
        private void ShowAllCurve(object sender, RoutedEventArgs e)
        {
            _OneShowCurve = false;
            Menu_OneShow.IsChecked = false;
            for (int i = 0; i < waveBox.Rows.Count; i++)
            {
                waveBox.SetSeriesVisible(i, true);
                memberData[i].Show = true;
            }
            AdaptYRefresh();
        }

        /// <summary>
        /// Hides every series without refitting Y; OneShowCurve calls it with null arguments.
        /// </summary>
        private void HideAllCurve(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < waveBox.Rows.Count; i++)
            {
                memberData[i].Show = false;
                waveBox.SetSeriesVisible(i, false);
            }
        }

        /// <summary>
        /// The menu item's IsChecked is read as the new mode. Leaving single-curve mode shows every
        /// curve again.
        /// </summary>
        private void OneShowCurve(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            _OneShowCurve = menu.IsChecked;
            //这些操作时避免波形消失
            if (!_OneShowCurve)
            {
                for (int i = 0; i < waveBox.Rows.Count; i++)
                {
                    waveBox.SetSeriesVisible(i, true);
                    memberData[i].Show = true;
                }
            }
            else
            {
                // Entering single-curve mode leaves only the first curve visible, if there is one.
                HideAllCurve(null, null);
                waveBox.SetSeriesVisible(0, true);
                if (memberData.Count > 0)
                    memberData[0].Show = true;
            }
            AdaptYRefresh();
        }

        /// <summary>
        /// Unselected curves keep their axes, renumbered densely, and all selected curves move to
        /// one new axis after them. Example: curves on axes [0, 1, 2] with the middle one selected
        /// give replace [0, 2]; the first stays on 0, the third moves to 1, the middle one lands on
        /// 2, and AxisCount becomes 3.
        /// </summary>
        private void SplitSelectCurve(object sender, RoutedEventArgs e)
        {
            List<int> replace = new List<int>();
            //获得未选中曲线的所有坐标
            for (int i = 0; i < memberData.Count; i++)
            {
                if (!ListView_Curve.SelectedItems.Contains(memberData[i]))
                {
                    if (!replace.Contains(memberData[i].AxisIndex))
                    {
                        replace.Add(memberData[i].AxisIndex);
                    }
                }
            }
            replace.Sort();
            int axisIndexChange;
            for (int i = 0; i < memberData.Count; i++)
            {
                axisIndexChange = replace.IndexOf(memberData[i].AxisIndex);
                // A selected curve whose axis no unselected curve uses gets -1 here, which becomes
                // 0 until the next loop overwrites it.
                memberData[i].AxisIndex = axisIndexChange < 0 ? 0 : axisIndexChange;
            }
            for (int i = 0; i < ListView_Curve.SelectedItems.Count; i++)
            {
                ((ListviewMember)ListView_Curve.SelectedItems[i]).AxisIndex = replace.Count;
            }
            // The axis count is raised before any series is moved to the new highest axis index.
            waveBox.AxisCount = replace.Count + 1;
            waveBox.OffsetMarkers();
            for (int i = 0; i < waveBox.Rows.Count; i++)
            {
                waveBox.Rows[i].Index = memberData[i].AxisIndex;
            }
            waveBox.CommitPending();
            // Copies the final axis indices back to the LineProperty objects from the constructor.
            for (int i = 0; i < memberData.Count; i++)
            {
                memberData[i].Ctx.Axis = memberData[i].AxisIndex;
            }
        }

        /// <summary>
        /// Puts series i on axis i, with one axis per series, and stores that in list items and
        /// LineProperty objects; nothing happens with no series.
        /// </summary>
        private void SplitAllCurve(object sender, RoutedEventArgs e)
        {
            if (waveBox.Rows.Count != 0)
            {
                waveBox.AxisCount = waveBox.Rows.Count;
                for (int i = 0; i < waveBox.Rows.Count; i++)
                {
                    waveBox.Rows[i].Index = i;
                    memberData[i].AxisIndex = i;
                    memberData[i].Ctx.Axis = i;
                }
                waveBox.OffsetMarkers();
                waveBox.CommitPending();
            }
        }

        /// <summary>
        /// Puts every series on axis 0, then reduces the chart to a single axis.
        /// </summary>
        private void MergeAllCurve(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < waveBox.Rows.Count; i++)
            {
                waveBox.Rows[i].Index = 0;
                memberData[i].AxisIndex = 0;
                memberData[i].Ctx.Axis = 0;
            }
            waveBox.AxisCount = 1;
            waveBox.OffsetMarkers();
            waveBox.CommitPending();
        }

        /// <summary>
        /// Removes every series, buffered sample and list item, leaving a single empty axis.
        /// </summary>
        private void MenuItem_Click_Clear(object sender, RoutedEventArgs e)
        {
            // Under the lock the data timer holds, so a flush never sees the rows half cleared.
            lock (TimerDataIn)
            {
                DataByte.Clear();
                IndexStr.Clear();
                ExpList.Clear();
                //为主动清除波形后能继续添加曲线必要操作
                waveBox.IsOpen = false;
                waveBox.IsOpen = true;
                waveBox.ClearSeries();
                waveBox.ResetMarkers();
                waveBox.AxisCount = 1;
                // The list is bound to the ListView, so it is cleared through the dispatcher on
                // the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    memberData.Clear();
                });
            }
        }

        /// <summary>
        /// Appends one sample, with one value per series, and labels the column from the current
        /// time and its milliseconds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshCurve(List<double> singledatalist)
        {
            lock (TimerDataIn)
            {
                // A sample whose length does not match the series count is dropped silently,
                // because each element is appended by index to its own series row. Checked under
                // the lock the curve clear takes, so the rows cannot be emptied after the check.
                if (singledatalist.Count != waveBox.Rows.Count)
                {
                    return;
                }
                string label = DateTime.Now.ToString(Module.dp<string>(-1832341741)) + Module.dm<string>(319507448) + DateTime.Now.Millisecond.ToString(Module.dl<string>(114347112));
                for (int series = 0; series < singledatalist.Count; series++)
                {
                    DataByte[series].Add(singledatalist[series]);
                }
                IndexStr.Add(label);

                if (RTSaveEnable)
                {
                    lock (lockerLogSave)
                    {
                        // When logging, one text line is added per sample: the label, then each
                        // value followed by a separator; the final character is removed before the
                        // line ending is added.
                        LogBuffer += Module.dn<string>(401611076) + label + Module.dn<string>(-909875440);
                        for (int series = 0; series < singledatalist.Count; series++)
                        {
                            LogBuffer += singledatalist[series].ToString() + Module.dm<string>(1999758874);
                        }
                        LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                        LogBuffer += Module.dq<string>(656078938);
                    }
                }
            }

            // The stopwatch measures the time since the previous push. A gap of 1 ms or more
            // flushes at once; faster pushes wait for a later push or the 50 ms timer. The first
            // push reads an unstarted stopwatch, gets 0 and does not flush. A direct flush passes
            // a non-null state, so list values update only from the timer.
            swRefresh.Stop();
            long elapsed = swRefresh.ElapsedMilliseconds;
            swRefresh.Reset();
            swRefresh.Start();
            if (elapsed >= 1)
            {
                TimerDataInHandle(TimerDataIn);
            }
        }

        /// <summary>
        /// Returns null for input that is empty after removing every match of a pattern, or that
        /// contains a certain substring. Otherwise it parses the input with NCalc,
        /// case-insensitively, sets one parameter to 1 and evaluates it. The expression is kept
        /// only if it has no errors and returns a built-in number; any exception also gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NCalc.Expression ExpCalcCheck(string expression)
        {
            {
                NCalc.Expression exp = null;
                if (Regex.Replace(expression, Module.dq<string>(-483633815), "") == "")
                {
                    return null;
                }
                if (expression.Contains(Module.dn<string>(-1302311036)))
                {
                    return null;
                }
                try
                {
                    exp = new NCalc.Expression(expression, EvaluateOptions.IgnoreCase);
                    exp.Parameters[Module.dm<string>(1652188543)] = 1;
                    if (exp.HasErrors() || !IsNumber(exp.Evaluate()))
                    {
                        exp = null;
                    }
                }
                catch (Exception)
                {
                    exp = null;
                }
                return exp;
            }
        }

        /// <summary>
        /// 每行一条曲线，每列为同一时间不同曲线数据，二维数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshCurveFifo(List<List<double>> mutidatalist)
        {
            // Empty input returns before the lock is taken.
            if (mutidatalist.Count == 0)
            {
                return;
            }
            if (mutidatalist[0].Count == 0)
            {
                return;
            }
            // Same lock as the timer flush, so one block of samples is appended as a whole; the
            // series count is checked under it, as the curve clear takes it too.
            lock (TimerDataIn)
            {
                if (mutidatalist.Count != waveBox.Rows.Count)
                {
                    return;
                }
                DateTime dateTime = DateTime.Now;
                string label;
                int indexLen = mutidatalist.Count;
                int dataLen = mutidatalist[0].Count;

                label = dateTime.ToString(Module.dl<string>(776517584)) + Module.dn<string>(901350346) + DateTime.Now.Millisecond.ToString(Module.dq<string>(-1936185322));

                for (int series = 0; series < indexLen; series++)
                {
                    DataByte[series].AddRange(mutidatalist[series]);
                }

                //采用共轴数据输出label
                for (int i = 0; i < dataLen; i++)
                {
                    IndexStr.Add(label);
                }

                if (RTSaveEnable)
                {
                    lock (lockerLogSave)
                    {
                        // Logs one line per column, reading column i from each series; every inner
                        // list therefore needs at least as many entries as the first.
                        for (int i = 0; i < dataLen; i++)
                        {
                            LogBuffer += Module.dn<string>(401611076) + label + Module.dm<string>(1999758874);
                            for (int j = 0; j < indexLen; j++)
                            {
                                LogBuffer += mutidatalist[j][i].ToString() + Module.dq<string>(1144441922);
                            }
                            LogBuffer = LogBuffer.Remove(LogBuffer.Length - 1);
                            LogBuffer += Module.dn<string>(-1840647032);
                        }
                    }
                }
            }

            // Same flush rule as RefreshCurve: a gap of at least 1 ms since the previous push
            // flushes right away.
            swRefresh.Stop();
            long elapsed = swRefresh.ElapsedMilliseconds;
            swRefresh.Reset();
            swRefresh.Start();
            if (elapsed >= 1)
            {
                TimerDataInHandle(TimerDataIn);
            }
        }

        /// <summary>
        /// 由曲线绘制按键触发，暂停刷新
        /// </summary>
        private void TBtn_Stop_Click(object sender, RoutedEventArgs e)
        {
            // While checked, flushes skip the chart, and buffered data is still cleared.
            if (TBtn_Stop.IsChecked == true)
            {
                CurveOnOff = false;
            }
            else
            {
                CurveOnOff = true;
            }
        }

        /// <summary>
        /// Recalculate runs before X auto-fit is switched back on.
        /// </summary>
        private void Tbtn_AdaptX_Click(object sender, RoutedEventArgs e)
        {
            if (Tbtn_AdaptX.IsChecked == true)
            {
                waveBox.Recalculate();
                waveBox.AutoFitX = true;
            }
            else
            {
                waveBox.AutoFitX = false;
            }
        }

        /// <summary>
        /// Turns the chart's Y auto-fit on or off to match the button.
        /// </summary>
        private void Tbtn_AdaptY_Click(object sender, RoutedEventArgs e)
        {
            if (Tbtn_AdaptY.IsChecked == true)
            {
                waveBox.AutoFitY = true;
            }
            else
            {
                waveBox.AutoFitY = false;
            }
        }

        /// <summary>
        /// Clears plotted values but keeps the series; samples still buffered in DataByte appear at
        /// the next flush. Markers are reset only under Y auto-fit.
        /// </summary>
        private void Btn_ClearCurve_Click(object sender, RoutedEventArgs e)
        {
            waveBox.ClearSeriesData();
            if (waveBox.AutoFitY)
            {
                waveBox.ResetMarkers();
            }
        }

        /// <summary>
        /// The selected value must be an int, as the constructor's initial 0 is. A value above 0
        /// caps the chart cache at that many points; 0 keeps all data.
        /// </summary>
        private void Cbb_Limit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int i = (int)Cbb_Limit.SelectedValue;
            if (i > 0)
            {
                waveBox.MaxCacheSize = i;
                waveBox.LimitCache = true;
            }
            else
            {
                waveBox.LimitCache = false;
            }
        }

        /// <summary>
        /// Writes what the chart holds, not the buffers, to a text file chosen in a dialog: a
        /// header of curve names, then one line per column with its label and each series' value.
        /// The column count comes from the first series, so at least one series must exist, and
        /// every series and the label list need that many entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Btn_SaveCurve_Click(object sender, RoutedEventArgs e)
        {
            StreamWriter mStreamWriter;
            string temp = "";
            int j = 0, k = 0;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = Module.dp<string>(1315718693);
            saveFileDialog.Filter = Module.dl<string>(-493107413);
            if (saveFileDialog.ShowDialog() == true)
            {
                mStreamWriter = File.CreateText(saveFileDialog.FileName);
                temp = "";
                temp += Module.dn<string>(1302172175);
                foreach (ListviewMember member in memberData)
                {
                    temp += member.Name + Module.dl<string>(1778914064);
                }
                temp = temp.Remove(temp.Length - 1);
                mStreamWriter.WriteLine(temp);
                for (k = 0; k < waveBox.Rows[0].Ratios.Count; k++)
                {
                    temp = Module.dl<string>(2076483136) + waveBox.Labels[k] + Module.dn<string>(-909875440);
                    for (j = 0; j < waveBox.Rows.Count; j++)
                    {
                        temp += waveBox.Rows[j].Ratios[k] + Module.dq<string>(1144441922);
                    }
                    temp = temp.Remove(temp.Length - 1);
                    mStreamWriter.WriteLine(temp);
                }
                mStreamWriter.Flush();
                mStreamWriter.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Tbtn_RTSave_Click(object sender, RoutedEventArgs e)
        {
            // Starting opens a log file and arms the write timer; stopping writes what remains and
            // closes the file.
            RTSaveEnable = Tbtn_RTSave.IsChecked == true;
            {
                if (RTSaveEnable)
                {
                    DateTime time = DateTime.Now;
                    string _str_time = time.ToString(Module.dp<string>(674279541));
                    // A packet name, when one exists, replaces this default base name.
                    string _str_file_name = Module.dl<string>(-122540850);
                    if (Packet != null)
                    {
                        _str_file_name = Packet.PacketName;
                    }
                    else if (PacketTxt != null)
                    {
                        _str_file_name = PacketTxt.PacketName;
                    }
                    string _dir = Directory.GetCurrentDirectory() + Module.dl<string>(497101371);
                    if (!Directory.Exists(_dir))
                        Directory.CreateDirectory(_dir);
                    //不识别的文件名修正
                    string _regular_expression = string.Format(Module.dl<string>(84006557), Regex.Escape(new string(Path.GetInvalidFileNameChars())));
                    Regex re = new Regex(_regular_expression);
                    _str_file_name = re.Replace(_str_file_name, "");
                    // The file is opened for appending under a directory below the current working
                    // directory, and its name includes the packet name and the start time.
                    // AutoFlush pushes each write to disk.
                    SWSaveLog = File.AppendText(_dir + Module.dm<string>(-1815136586) + _str_file_name + Module.dp<string>(1457524052) + _str_time + Module.dl<string>(1323290999));
                    SWSaveLog.AutoFlush = true;
                    string temp = Module.dm<string>(-1391952843);
                    foreach (ListviewMember member in memberData)
                    {
                        temp += member.Name + Module.dl<string>(1778914064);
                    }
                    temp = temp.Remove(temp.Length - 1);
                    SWSaveLog.WriteLine(temp);
                    // A due time of 5000 ms with period 0 fires once; the callback re-arms it
                    // while saving stays on.
                    timerLogSave.Change(5000, 0);
                }
                else
                {
                    // Writes the remaining buffer before the timer stops; RTSaveEnable is already
                    // false, so this call does not re-arm it.
                    timerLogSaveCallback(null);
                    timerLogSave.Change(-1, 0);
                    // Closed under the buffer lock, so a callback already running never writes to
                    // a closed or missing writer.
                    lock (lockerLogSave)
                    {
                        SWSaveLog.Close();
                        SWSaveLog = null;
                    }
                }
            }
        }

        /// <summary>
        /// Writes and empties LogBuffer under its lock, then re-arms itself for another 5 s while
        /// saving is on. The writer is checked again inside the lock because stopping can null it
        /// between the two checks.
        /// </summary>
        private void timerLogSaveCallback(object state)
        {
            if (SWSaveLog != null)
            {
                lock (lockerLogSave)
                {
                    SWSaveLog?.Write(LogBuffer);
                    LogBuffer = "";
                }
            }

            if (RTSaveEnable)
            {
                timerLogSave.Change(5000, 0);
            }
        }
    }
}
