/*
 * Holds a serial terminal's port, display, logging, send and version settings, plus traffic
 * counters, as bindable properties. Every setter goes through Set, which passes the change to
 * NotifyPropertyExtensions.SetProperty with the property's name. Some setters keep rules across
 * properties: hex parsing and text parsing exclude each other, and hex parsing forces hex receive
 * on. Baud holds an index into baudRates, and CustomBaud extends that list. RefreshSel also drives
 * TextUtil and the main window's render timer, so mainWindow should be assigned before RefreshSel
 * changes if the timer is to follow it.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using publicType;

public class SerialPortSettings : NotifyingObject
{
    /// <summary>
    /// RefreshSel reads RenderTimer through this field. While it or its timer is null, refresh
    /// changes skip retuning the timer.
    /// </summary>
    public MainWindow2 mainWindow;

    private bool cycleLimit;
    private int cycleRemainTimes;
    private bool fullClear;
    private bool showLogTime;
    private bool showLineCount;
    private EncodeSet encodeSel;
    private RefreshSet refreshSel;
    private bool isHexReceive;
    private bool LogMode;
    private bool LogSendMode;
    private bool TopMost;
    private bool Expand;
    private PacketSendL1 CmdUISel = new PacketSendL1();
    private bool autoTerminal;
    private bool autoOpen;
    private bool EnterSend;
    private ContentCheckL3 CheckCmd = new ContentCheckL3();
    /// <summary>
    /// Stays -1 until CustomBaud accepts a rate that is not already in baudRates.
    /// </summary>
    private int userBaude = -1;
    private int data = 8;
    private StopBits stop = StopBits.One;
    private Parity parity;
    private bool rts;
    private bool dtr = true;
    private double winWidth;
    private double winHiegt;
    private bool isMaxState;
    private int ut;
    private bool openStatus;
    private bool cycleSend;
    private bool cycleComboSend;
    private bool hexParse;
    private bool txtParse;
    private bool initAll;
    private bool ReceiveContinueLogSave;
    private bool ReceiveContinueLogBinSave;
    private bool hideLogShow;
    private string gsSoftVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
    private string gsSoftVersionNotNotice = "";
    private string gsSoftUpgrade = "";
    private string gsFirmVersionLast = "";
    private uint _RxCnt;
    private uint _RxCntFast;
    private uint _TxCnt;
    public bool publicFlag;

    private int cycleTimes = 10;
    public bool CycleLimit
    {
        get => cycleLimit;
        set => Set(ref cycleLimit, value);
    }

    public int CycleTimes
    {
        get => cycleTimes;
        set
        {
            // Values of zero or below are raised to 1, so 0 and -5 both store 1.
            if (value <= 0)
                value = 1;
            Set(ref cycleTimes, value);
        }
    }

    public int CycleRemainTimes
    {
        get => cycleRemainTimes;
        set
        {
            // A negative count is stored as 0.
            if (value < 0)
                value = 0;
            Set(ref cycleRemainTimes, value);
        }
    }

    public bool FullClear
    {
        get => fullClear;
        set => Set(ref fullClear, value);
    }

    public bool ShowLogTime
    {
        get => showLogTime;
        set => Set(ref showLogTime, value);
    }

    public bool ShowLineCount
    {
        get => showLineCount;
        set => Set(ref showLineCount, value);
    }

    public EncodeSet EncodeSel
    {
        get => encodeSel;
        set => Set(ref encodeSel, value);
    }

    public RefreshSet RefreshSel
    {
        get => refreshSel;
        set
        {
            // Everything after Set runs on every assignment, whether or not the value changed.
            Set(ref refreshSel, value);
            TextUtil.RefreshMode = value;
            // HideLogShow ends up true exactly when the mode is None.
            if (value != RefreshSet.None)
                HideLogShow = false;
            else
                HideLogShow = true;
            if (mainWindow != null && mainWindow.RenderTimer != null)
            {
                // Any mode other than the enum's zero value sets the timer period to
                // TextUtil.RefreshInterval. The zero value uses a fixed 10 ms period. Both start
                // the timer at once.
                if (value != 0)
                    ChangeTimerPeriod(mainWindow.RenderTimer, 0, TextUtil.RefreshInterval);
                else
                    ChangeTimerPeriod(mainWindow.RenderTimer, 0, 10);
            }
        }
    }

    /// <summary>
    /// This is an index into baudRates, not a rate. The default 7 selects 115200, since the entries
    /// 1200 to 57600 fill indices 0 to 6.
    /// </summary>
    private int baud = 7;

    public int Baud
    {
        get => baud;
        set => Set(ref baud, value);
    }

    public bool isHexReveive
    {
        get => isHexReceive;
        set
        {
            Set(ref isHexReceive, value);
            // Hex parsing needs hex receive, so turning hex receive off turns hex parsing off.
            if (value == false)
            {
                RecvHexParse = false;
            }
        }
    }

    public bool isLogMode
    {
        get => LogMode;
        set
        {
            Set(ref LogMode, value);
        }
    }

    public bool isSendLogMode
    {
        get => LogSendMode;
        set
        {
            Set(ref LogSendMode, value);
        }
    }
    /// <summary>
    /// 顶置
    /// </summary>
    public bool isTopMost
    {
        get => TopMost;
        set => Set(ref TopMost, value);
    }

    public bool isExpand
    {
        get => Expand;
        set => Set(ref Expand, value);
    }
    private string Lanquage = "zh";

    public PacketSendL1 packet
    {
        get => CmdUISel;
        set => Set(ref CmdUISel, value);
    }

    private int groupSelectIndex = -1;

    public int GroupSelectIndex
    {
        get => groupSelectIndex;
        set => Set(ref groupSelectIndex, value);
    }

    public bool AutoTerminal { get => autoTerminal; set => Set(ref autoTerminal, value); }

    public bool AutoOpen { get => autoOpen; set => Set(ref autoOpen, value); }

    public bool isEnterSend { get => EnterSend; set => Set(ref EnterSend, value); }

    public ContentCheckL3 CheckInfo { get => CheckCmd; set => Set(ref CheckCmd, value); }


    /// <summary>
    /// The getter returns the last custom rate accepted, not the current Baud. A rate already in
    /// the list only moves Baud and leaves this value as it was. For example, 9600 sets Baud to 3.
    /// A new rate from 110 up to 99,999,999 is appended and selected. For example, 250000 goes to
    /// index 17, then Baud becomes 17 and this value becomes 250000. Any other new rate is ignored.
    /// </summary>
    public int CustomBaud
    {
        get => userBaude;
        set
        {
            if (!baudRates.Contains(value))
            {
                if (value >= 110 && value < 100000000)
                {
                    baudRates.Add(value);
                    Baud = baudRates.IndexOf(value);
                    Set(ref userBaude, value);
                }
            }
            else
            {
                Baud = baudRates.IndexOf(value);
            }
        }
    }

    public int Data
    {
        get => data;
        set => Set(ref data, value);
    }

    public StopBits Stop
    {
        get => stop;
        set => Set(ref stop, value);
    }
    public Parity Parity { get => parity; set => Set(ref parity, value); }

    public bool RtsEnabled
    {
        get => rts;
        set => Set(ref rts, value);
    }

    public bool DtrEnabled
    {
        get => dtr;
        set => Set(ref dtr, value);
    }

    public double WinWidth { get => winWidth; set => Set(ref winWidth, value); }

    public double WinHeight { get => winHiegt; set => Set(ref winHiegt, value); }


    public bool IsMaxState { get => isMaxState; set => Set(ref isMaxState, value); }

    public int UpdateTime { get => ut; set => Set(ref ut, value); }

    public bool OpenStatus { get => openStatus; set => Set(ref openStatus, value); }

    public bool CycleSend { get => cycleSend; set => Set(ref cycleSend, value); }

    public bool CycleComboSend
    {
        get => cycleComboSend;
        set
        {
            // Switching combo send off also clears the remaining cycle count to 0.
            Set(ref cycleComboSend, value);
            if (!value)
                CycleRemainTimes = 0;
        }
    }

    public bool RecvHexParse
    {
        get => hexParse;
        set
        {
            Set(ref hexParse, value);
            // Only turning parsing on has side effects. It forces hex receive on and text parsing
            // off. Turning it off changes nothing else.
            if (value == true)
            {
                isHexReveive = true;
                RecvTxtParse = false;
            }
        }
    }
    public bool RecvTxtParse
    {
        get => txtParse;
        set
        {
            Set(ref txtParse, value);
            // Turning text parsing on clears hex receive. That setter turns hex parsing off, and
            // then hex parsing is cleared again here. The second assignment to false has no
            // further side effects, so the chain ends.
            if (value)
            {
                isHexReveive = false;
                RecvHexParse = false;
            }
        }
    }

    public bool InitAll { get => initAll; set => Set(ref initAll, value); }

    public bool RTLogSave
    {
        get => ReceiveContinueLogSave;
        set => Set(ref ReceiveContinueLogSave, value);
    }

    public bool RTLogBinSave
    {
        get => ReceiveContinueLogBinSave;
        set => Set(ref ReceiveContinueLogBinSave, value);
    }

    public bool HideLogShow { get => hideLogShow; set => Set(ref hideLogShow, value); }

    public string SoftVersion { get => gsSoftVersion; set => Set(ref gsSoftVersion, value); }

    public string SoftVersionNotNotice { get => gsSoftVersionNotNotice; set => Set(ref gsSoftVersionNotNotice, value); }

    public string SoftVersionUpgrade { get => gsSoftUpgrade; set => Set(ref gsSoftUpgrade, value); }
    public string FirmVersionLast { get => gsFirmVersionLast; set => Set(ref gsFirmVersionLast, value); }

    /// <summary>
    /// Set once, in UTC, when the instance is created.
    /// </summary>
    public DateTime startTime = DateTime.UtcNow;
    /// <summary>
    /// Baud and CustomBaud depend on the position of each rate. New rates are only appended, so
    /// existing indices stay valid. The ObservableCollection raises change notifications when
    /// CustomBaud adds a rate.
    /// </summary>
    public ObservableCollection<int> baudRates = new ObservableCollection<int>() { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600, 1000000, 1500000, 2000000, 3000000, 4000000, 6000000 };

    /// <summary>
    /// 数据接收统计
    /// </summary>
    public uint RxCnt
    {
        get => _RxCnt;
        set => Set(ref _RxCnt, value);
    }

    public uint RxCntFast
    {
        get => _RxCntFast;
        set => Set(ref _RxCntFast, value);
    }

    public uint TxCnt
    {
        get => _TxCnt;
        set => Set(ref _TxCnt, value);
    }

    string _ComName = "";
    /// <summary>
    /// 窗口显示 串口号
    /// </summary>
    public string ComName
    {
        get => _ComName;
        set => Set(ref _ComName, value);
    }

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter notifies under its own
    /// name. The action from CreatePropertyChangedAction goes along with the value.
    /// </summary>
    private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        NotifyPropertyExtensions.SetProperty(this, ref field, value, CreatePropertyChangedAction(), propertyName);
    }

    /// <summary>
    /// Wraps System.Threading.Timer.Change and returns its result. A dueTime of 0 fires the
    /// callback immediately, and period is in milliseconds.
    /// </summary>
    internal static bool ChangeTimerPeriod(Timer timer, int dueTime, int period)
    {
        return timer.Change(dueTime, period);
    }
}
