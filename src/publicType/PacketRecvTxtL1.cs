/*
 * Holds the bindable settings of one received text packet and of a receive variable, and opens or
 * closes curve tabs for the packet's fields. Setters store their values through MutateVerbose with
 * RaisePropertyChanged, so bound views update on each change. PacketRecvTxtL1 keeps its field list
 * numbered through a CollectionChanged handler and blinks its list label through a one-shot timer
 * driven by Shine. Its OpenCurve property builds a chart tab from the fields marked for curves and
 * records the charts in UcCurveList, so a later false can close them. Members marked JsonIgnore
 * are runtime state and are left out of the saved JSON.
 */
using Dragablz;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace publicType
{
	/// <summary>
	/// Describes one variable: its name, byte-order flag, curve data type, expression text and line
	/// style.
	/// </summary>
	public class RecvFifoClass : ViewModelBase
	{
		private string _name = "变量1";
		public string name
		{
			get { return _name; }
			set { this.MutateVerbose(ref _name, value, RaisePropertyChanged()); }
		}

		private bool _bigending = false;
		public bool bigending
		{
			get { return _bigending; }
			set { this.MutateVerbose(ref _bigending, value, RaisePropertyChanged()); }
		}

		private curvetype _datatype;
		public curvetype datatype
		{
			get { return _datatype; }
			set { this.MutateVerbose(ref _datatype, value, RaisePropertyChanged()); }
		}

		private string _expression = "";
		public string expression
		{
			get { return _expression; }
			set
			{
				// The three Replace calls rewrite the Memory names into their BitConverter names
				// before storing, e.g. "Memory.bits(x)" is stored as "BitConverter.bits(x)".
				// Replace is called on the incoming value, so it must not be null.
				value = value.Replace("Memory.cast_DoubleToHex", "BitConverter.ieee754");	//编码到IEEE754, 参数double
				value = value.Replace("Memory.cast_HexToDouble", "BitConverter.tobigending");   //解码到IEEE754，参数Int64
				value = value.Replace("Memory.bits", "BitConverter.bits");    //返回Int64的32Bit
				this.MutateVerbose(ref _expression, value, RaisePropertyChanged());
			}

		}
		private LineProperty _Line;
		public LineProperty Line
		{
			get { return _Line; }
			set { this.MutateVerbose(ref _Line, value, RaisePropertyChanged()); }
		}
	}

	/// <summary>
	/// OptOut serializes every public member that lacks JsonIgnore, so the packet settings and
	/// TxtFieldContent are saved, while the window, blink and curve state and UcCurveList are not.
	/// </summary>
	[JsonObject(MemberSerialization.OptOut)]
	public class PacketRecvTxtL1 : ViewModelBase
	{
		private bool _IsWinShow;
		[JsonIgnore]
		public bool IsWinShow
		{
			get { return _IsWinShow; }
			set { this.MutateVerbose(ref _IsWinShow, value, RaisePropertyChanged()); }
		}

		private int _Number;
		public int Number
		{
			get { return _Number; }
			set { this.MutateVerbose(ref _Number, value, RaisePropertyChanged()); }
		}

		private bool _Checked = true;
		public bool Checked
		{
			get { return _Checked; }
			set { this.MutateVerbose(ref _Checked, value, RaisePropertyChanged()); }
		}

		private string _PacketName = "报文接收_1";
		public string PacketName
		{
			get { return _PacketName; }
			set { this.MutateVerbose(ref _PacketName, value, RaisePropertyChanged()); }
		}

		private ParseTxtModeType _ParseMode;
		public ParseTxtModeType ParseMode
		{
			get { return _ParseMode; }
			set { this.MutateVerbose(ref _ParseMode, value, RaisePropertyChanged()); }
		}

		private string _Head = "";
		public string Head
		{
			get { return _Head; }
			set { this.MutateVerbose(ref _Head, value, RaisePropertyChanged()); }
		}

		private string _Tail = "";
		public string Tail
		{
			get { return _Tail; }
			set { this.MutateVerbose(ref _Tail, value, RaisePropertyChanged()); }
		}

		/// <summary>
		/// Split is kept as text, not as bytes, and its default is written in 0x-prefixed hex form.
		/// </summary>
		private string _Split = "0x0d0a";
		public string Split
		{
			get { return _Split; }
			set { this.MutateVerbose(ref _Split, value, RaisePropertyChanged()); }
		}

		private string _TxtByteData = "";
		public string TxtByteData
		{
			get { return _TxtByteData; }
			set { this.MutateVerbose(ref _TxtByteData, value, RaisePropertyChanged()); }
		}

		/// <summary>
		/// collection of packet field
		/// </summary>
		private NotifyingObservableCollection<RecvTxtFieldContentL2> _TxtFieldContent = new NotifyingObservableCollection<RecvTxtFieldContentL2>();
		public NotifyingObservableCollection<RecvTxtFieldContentL2> TxtFieldContent
		{
			get { return _TxtFieldContent; }
			set { this.MutateVerbose(ref _TxtFieldContent, value, RaisePropertyChanged()); }
		}

		/// <summary>
		/// Charts created by OpenCurve for this packet; while the list is non-empty, OpenCurve=true
		/// opens nothing new, and OpenCurve=false closes what it holds.
		/// </summary>
		[JsonIgnore]
		public List<UserControl_Curve> UcCurveList = new List<UserControl_Curve>();

		public PacketRecvTxtL1()
		{
			// Renumbering is tied to the collection instance present at construction; a collection
			// assigned later through the TxtFieldContent setter does not get this handler.
			TxtFieldContent.CollectionChanged += this.TxtListChanged;
			// The timer is created parked (due time -1), so its callback cannot run before
			// timerIntTwink is assigned; it only fires after Shine arms it.
			timerIntTwink = new Timer(new TimerCallback(timerIntTwinkCallback), null, -1, 100);
			// Sets the period to 0 as well, so the timer stays disarmed with no repeat until Shine
			// arms it.
			timerIntTwink.Change(-1, 0);
		}

		/// <summary>
		/// After every change other than Reset, each item's ID is set to its current index, e.g.
		/// removing B from A,B,C leaves A.ID=0 and C.ID=1. IndexOf returns the first match, so an
		/// item present twice gets the first index both times.
		/// </summary>
		void TxtListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			foreach (RecvTxtFieldContentL2 myValue in TxtFieldContent)
			{
				if (args.Action != NotifyCollectionChangedAction.Reset)
				{
					myValue.ID = TxtFieldContent.IndexOf(myValue);
				}
			}
		}

		//使得列表标签闪烁提示
		private bool _Shine;
		[JsonIgnore]
		public bool Shine
		{
			get
			{
				return _Shine;
			}
			set
			{
				this.MutateVerbose(ref _Shine, value, RaisePropertyChanged());

				// Only true arms the timer: it fires once after 160 ms, and setting true again
				// before then restarts the delay. Setting false does not disarm it.
				if (value == true)
				{
					timerIntTwink.Change(160, 0);
				}
			}
		}

		private Timer timerIntTwink;
		/// <summary>
		/// Runs on a thread-pool thread, so Shine=false and its change notification are raised off
		/// the UI thread; the timer is then disarmed.
		/// </summary>
		private void timerIntTwinkCallback(object state)
		{
			Shine = false;
			timerIntTwink.Change(-1, 0);
		}

		private bool _OpenCurve;
		/// <summary>
		/// 打开曲线显示
		/// </summary>
		[JsonIgnore]
		public bool OpenCurve
		{
			get { return _OpenCurve; }
			set
			{
				if (value == true)
				{
					// A true while charts already exist opens nothing, but true is still stored at
					// the end.
					if (UcCurveList.Count == 0)
					{
						List<NameAndCurveNameList> NameAndCurveNameListAll = new List<NameAndCurveNameList>();		//单条用户控件曲线所需列表
						NameAndCurveNameList NameAndCurveNameListOne = new NameAndCurveNameList();								//复合UC曲线所需类
						foreach (RecvTxtFieldContentL2 myValue in TxtFieldContent)
						{
							// Only fields with both ShowCurve and Convert set are plotted. A
							// missing Line is given a default LineProperty, so the chart gets a
							// non-null one for every field.
							if ((myValue.ShowCurve == true) &&
								(myValue.Convert == true))
							{
								NameAndCurveNameListOne.FieldNameList.Add(myValue.FieldName);
								if (myValue.Line == null)
								{
									myValue.Line = new LineProperty();
								}
								NameAndCurveNameListOne.PropertyList.Add(myValue.Line);
							}
						}
						//实现每个报文 FieldName, LineProperty 直接放在一起打开多曲线显示
						if (NameAndCurveNameListOne.FieldNameList.Count != 0)
						{
							NameAndCurveNameListOne.Name = PacketName;
							NameAndCurveNameListAll.Insert(0, NameAndCurveNameListOne);
						}
						// With no qualifying field the setter returns after the dialog and before
						// MutateVerbose, so OpenCurve keeps its old value and no change is raised.
						if (NameAndCurveNameListAll.Count == 0)
						{
							TextUtil.ShowModalDialog("提示", "没有需要显示曲线的字段！", null);
							return;
						}
						else
						{
							WindowTabCurve windowCurve = null;
							TabablzControl tcControl = null;
							// An open WindowTabCurve is reused, and its first TabablzControl
							// descendant receives the tab; otherwise a new window is created and
							// its Tab_Main is used.
							foreach (Window window in Application.Current.Windows)
							{
								if (window.GetType() == typeof(WindowTabCurve))
								{
									windowCurve = (WindowTabCurve)window;
									tcControl = ImageTreeFinder.FindFirstDescendant<TabablzControl>(windowCurve);
									break;
								}
							}
							if (windowCurve == null)
							{
								windowCurve = new WindowTabCurve();
								tcControl = windowCurve.Tab_Main;
							}
							// If no tab control was found, the setter returns with OpenCurve
							// unchanged.
							if (tcControl == null)
							{
								TextUtil.ShowModalDialog("提示", "未找到曲线标签控件！", null);
								return;
							}
							UcCurveList.Clear();
							if (NameAndCurveNameListAll.Count != 0)
							{
								foreach (NameAndCurveNameList myValueN in NameAndCurveNameListAll)
								{
									// The header is the packet name, and the chart gets this
									// packet plus field names and line properties, which were
									// added in matching order.
									TabItem tabItem = new TabItem();
									tabItem.Header = myValueN.Name;//曲线显示 RecvTxtFieldContentL2 FieldName
									UserControl_Curve ucChart = new UserControl_Curve(this, myValueN.FieldNameList, myValueN.PropertyList);
									UcCurveList.Add(ucChart);
									tabItem.Content = ucChart;
									//把动态创建的TabItem添加到TabControl里
									tcControl.Items.Add(tabItem);
									//选中他
									TabablzControl.SelectItem(tabItem);
								}
							}

							windowCurve.Show();
							windowCurve.Activate();
						}
					}
				}
				else
				{
					//ok, close all opened Tag
					if (UcCurveList.Count != 0)
					{
						// The loop runs backwards and looks up the TabItem through each chart's
						// Parent. A chart that was already taken out of its tab is skipped, but
						// the whole list is cleared afterwards. The closing callback can shorten
						// the list during the loop.
						for (int i = UcCurveList.Count - 1; i >= 0; i = Math.Min(i, UcCurveList.Count) - 1)
						{
							TabItem closeTabItem = UcCurveList[i].Parent as TabItem;
							if (closeTabItem != null)
							{
								TabablzControl.CloseItem(closeTabItem);
							}
						}
						UcCurveList.Clear();
					}
				}
				// Reached on every path that did not return early, so false is stored only after
				// the tabs are closed.
				this.MutateVerbose(ref _OpenCurve, value, RaisePropertyChanged());
			}
		}
	}
}
