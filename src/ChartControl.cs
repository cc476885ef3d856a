/*
 * Implements a Windows Forms chart control whose state lives in private fields exposed through
 * designer-visible properties. Vertical axes are held as a list of ThresholdSettings that
 * AxisCount grows or trims while holding a lock on the Rows list. Several layout-affecting
 * setters, and resizing, call ArrangeItems to recompute positions. Resizing and the timer callback
 * both pass this control instance to EnterLock, so the track width and the tick snapshot are
 * updated under the same lock. Axis alert subscribers are added and removed with a
 * compare-and-swap loop rather than a lock.
 */
#region
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
#endregion

[Designer("System.Windows.Forms.Design.ParentControlDesigner,   System.Design ")]
public partial class ChartControl : Control
{
    private System.Threading.Timer redrawTimer;

    private AxisAlertHandler axisAlertHandler;

    /// <summary>
    /// Snapshot of tickCount, copied by OnTimerTick while the lock on this instance is held.
    /// </summary>
    private ulong lastTickCount;

    /// <summary>
    /// One ThresholdSettings entry per vertical axis, and AxisCount reports its Count. When
    /// AxisCount shrinks the list, this field is replaced by a new list, so a reference held
    /// elsewhere keeps the old entries.
    /// </summary>
    public List<ThresholdSettings> Columns;

    private bool isOpen;

    private bool isRealTime;

    private bool autoScrollToEnd;

    private bool showValueOnHover;

    protected int LastPosition;

    protected int CurrentPosition;

    /// <summary>
    /// These two cut flags are cleared together, and LastPosition and CurrentPosition are zeroed,
    /// whenever AllowCut is set to false.
    /// </summary>
    protected bool isCutting;

    protected bool isCutStarted;

    private bool allowCut;

    private bool autoFitX;

    private bool autoFitY;

    private bool limitCache;

    private int maxCacheSize;

    private bool useInputAsX;

    private bool showTopHead;

    private bool showLeftHead;

    private bool showBottomHead;

    private bool showScrollBar;

    private bool showYLabels;

    private bool showXLabels;

    private bool allowDragX;

    private bool allowDragY;

    private bool allowZoomX;

    private bool allowZoomY;

    private bool allowCtrlAFit;

    private Color scrollThumbHighlight;

    private Color ThumbColor;

    private Color TrackColor;

    private Color headBackColor;

    private Color TextColor;

    private Color headLineColor;

    private Color BarColor;

    private Color FillColor;

    private Color AccentColor;

    private Color LineColor;

    private Color cutBoxColor;

    private bool showSpacingSampling;

    private Color plotBackColor;

    private Color plotForeColor;

    private bool showGrid;

    private Color gridColor;

    protected int plotLeft;

    protected int contentWidth;

    protected int TopMargin;

    protected int LeftMargin;

    protected int BottomMargin;

    protected int FooterHeight;

    private int StepWidth;

    private int pageSize;

    private int GripWidth;

    protected int AnchorX;

    protected int SelectedIndex;

    protected int AnchorY;

    protected int LastIndex;

    protected int LabelWidth;

    protected int GrabOffset;

    protected bool IsPressed;

    protected bool isOverThumb;

    protected bool isOverScrollBar;

    protected bool isDraggingThumb;

    protected bool isLeftHeadPressed;

    protected bool isScrollBarPressed;

    protected int ActiveColumnIndex;

    protected bool isPointerInPlot;

    protected Point MouseDownPoint;

    protected Point AnchorPoint;

    private long elapsedTicks;

    /// <summary>
    /// Width left for the track: the value GetWidth returns for this control minus LeftMargin,
    /// recomputed on every resize.
    /// </summary>
    private int TrackWidth;

    private int MinValue;

    private long MaxValue;

    private long PendingDelta;

    private long PageCount;

    private long AnchorValue;

    /// <summary>
    /// The AxisCount setter locks on this list's object while it changes Columns.
    /// </summary>
    public List<CalibrationData> Rows;

    public List<string> Labels;

    private Rectangle GripBounds;

    private int RowIndex;

    private int AnchorX2;

    private int ItemIndex;

    private int ItemX;

    private List<ColorTag> Items;

    private int TextWidth;

    private int BlockWidth;

    private int BlockHeight;

    private const int DefaultHeadSize = 20;

    private const int DefaultLabelSize = 15;

    private const int TickLength = 6;

    private const int TickSpacing = 5;

    private byte[] watermarkBytes;

    private object dataLock;

    private bool isInitialized;

    private ItemAddedHandler itemAdded;

    private ItemRemovedHandler itemRemoved;

    private ChangedHandler changedHandler;

    private ulong tickCount;

    private RangeCutHandler rangeCutHandler;

    private IContainer components;

    /// <summary>
    /// Each accessor reads the current delegate, builds a combined or reduced delegate from it, and
    /// swaps it in only if the field still holds what was read. If another thread changed the field
    /// in between, the loop retries with the newer value, so a concurrent subscription is not
    /// overwritten.
    /// </summary>
    public event AxisAlertHandler AxisAlertRaised
    {
        add
        {
            AxisAlertHandler current = axisAlertHandler;
            AxisAlertHandler original;
            do
            {
                original = current;
                AxisAlertHandler combined = (AxisAlertHandler)CombineDelegates(original, value);
                // CompareExchange returns the value it found in the field, and the loop ends when
                // that equals original, meaning the swap took effect.
                current = Interlocked.CompareExchange(ref axisAlertHandler, combined, original);
            }
            while ((object)current != (object)original);
        }

        remove
        {
            AxisAlertHandler current = axisAlertHandler;
            AxisAlertHandler original;
            do
            {
                original = current;
                AxisAlertHandler removed = (AxisAlertHandler)RemoveDelegate(original, value);
                current = Interlocked.CompareExchange(ref axisAlertHandler, removed, original);
            }
            while ((object)current != (object)original);
        }
    }

    /// <summary>
    /// Copies tickCount into lastTickCount under the same lock on this instance that OnResize
    /// takes, so the snapshot is not written while the track width is being recomputed.
    /// </summary>
    private void OnTimerTick(object state)
    {
        bool lockTaken = false;
        try
        {
            EnterLock(this, ref lockTaken);
            lastTickCount = tickCount;
        }
        finally
        {
            // The release happens only if the lock was actually entered, so an exception thrown
            // while entering does not release a lock that is not held.
            if (lockTaken)
            {
                ExitLock(this);
            }
        }
    }

    /// <summary>
    /// Reads come from GetFont(), and values assigned through the setter are discarded.
    /// </summary>
    [Category("Appearance")]
    public override Font Font
    {
        get
        {
            return GetFont();
        }

        set
        {
        }
    }

    [Category("Customs")]
    [DefaultValue(1)]
    [Description("获取或者设置纵坐标轴的数量")]
    public int AxisCount
    {
        get { return Columns.Count; }
        // Zero is rejected with the exception CreateRangeException builds. A negative value is not
        // caught here and reaches GetRange, which throws ArgumentOutOfRangeException for a
        // negative count.
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            if (value == 0)
            {
                throw CreateRangeException(Module.dl<string>(-201632189));
            }

            // The lock object is Rows rather than Columns, so it stays the same object even though
            // Columns may be reassigned inside the block.
            List<CalibrationData> rows = Rows;
            bool lockTaken = false;
            try
            {
                EnterLock(rows, ref lockTaken);
                // Example: with 3 axes, a value of 1 keeps only the first setting via GetRange(0,
                // 1), a value of 3 changes nothing, and a value of 5 appends two new default
                // settings.
                if (value <= Columns.Count)
                {
                    if (value < Columns.Count)
                    {
                        Columns = Columns.GetRange(0, value);
                    }
                }
                else
                {
                    // oldCount is fixed before the loop because Columns.Count rises with each Add.
                    // With value 5 and 3 existing entries, testing against the live Count would
                    // stop after a single Add instead of two.
                    int oldCount = Columns.Count;
                    for (int i = 0; i < value - oldCount; i++)
                    {
                        Columns.Add(new ThresholdSettings());
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    ExitLock(rows);
                }
            }

            // Layout is recomputed only after the lock has been released.
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(false)]
    [Description("是否打开")]
    public bool IsOpen
    {
        get { return isOpen; }
        set
        {
            isOpen = value;
            // Only opening triggers ArrangeItems; closing just stores the flag.
            if (isOpen)
            {
                ArrangeItems(false);
            }
        }
    }

    [Category("Customs")]
    [DefaultValue(false)]
    [Description("横坐标是否是实时模式")]
    public bool IsRealTime
    {
        get { return isRealTime; }
        set { isRealTime = value; }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否在输入数据后将滚动条滚动至最后")]
    public bool AutoScrollToEnd
    {
        get { return autoScrollToEnd; }
        set
        {
            autoScrollToEnd = value;
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否跟随鼠标显示各个通道的值")]
    public bool ShowValueOnHover
    {
        get { return showValueOnHover; }
        set
        {
            showValueOnHover = value;
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许右键截取曲线")]
    public bool AllowCut
    {
        get { return allowCut; }
        set
        {
            allowCut = value;
            // Turning cutting off abandons any cut in progress, so no half-finished selection
            // survives if cutting is enabled again.
            if (!allowCut)
            {
                isCutting = isCutStarted = false;
                LastPosition =
                    CurrentPosition =
                        0;
            }
        }
    }

    /// <summary>
    /// Like the real-time, scroll, hover, cache, drag, zoom and Ctrl+A flags, this setter only
    /// stores the value and triggers no layout or repaint itself.
    /// </summary>
    [Category("Customs")]
    [DefaultValue(false)]
    [Description("横坐标是否自适应")]
    public bool AutoFitX
    {
        get { return autoFitX; }
        set
        {
            autoFitX = value;
        }
    }

    [Category("Customs")]
    [DefaultValue(false)]
    [Description("纵坐标是否自适应")]
    public bool AutoFitY
    {
        get { return autoFitY; }
        set
        {
            autoFitY = value;
        }
    }

    [Category("Customs")]
    [DefaultValue(false)]
    [Description("是否限制数据缓存")]
    public bool LimitCache
    {
        get { return limitCache; }
        set
        {
            limitCache = value;
        }
    }

    /// <summary>
    /// The default of int.MaxValue leaves the limit effectively open. The setter accepts any value,
    /// including zero or negatives.
    /// </summary>
    [Category("Customs")]
    [DefaultValue(2147483647)]
    [Description("曲线数据的最大缓存大小")]
    public int MaxCacheSize
    {
        get { return maxCacheSize; }
        set
        {
            maxCacheSize = value;
        }
    }

    [Category("Customs")]
    [DefaultValue(false)]
    [Description("是否使用输入数据作为横坐标")]
    public bool UseInputAsX
    {
        get { return useInputAsX; }
        set
        {
            useInputAsX = value;
        }
    }

    /// <summary>
    /// Each visibility setter from here through ShowXLabels calls ArrangeItems on every assignment,
    /// even when the new value equals the old one.
    /// </summary>
    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示顶部Head区域")]
    public bool ShowTopHead
    {
        get { return showTopHead; }
        set
        {
            showTopHead = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示左边Head区域")]
    public bool ShowLeftHead
    {
        get { return showLeftHead; }
        set
        {
            showLeftHead = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示底部Head区域")]
    public bool ShowBottomHead
    {
        get { return showBottomHead; }
        set
        {
            showBottomHead = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示横滚动条区域")]
    public bool ShowScrollBar
    {
        get { return showScrollBar; }
        set
        {
            showScrollBar = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示纵坐标数字段")]
    public bool ShowYLabels
    {
        get { return showYLabels; }
        set
        {
            showYLabels = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否显示横坐标数字段")]
    public bool ShowXLabels
    {
        get { return showXLabels; }
        set
        {
            showXLabels = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许绘图区横向拖动")]
    public bool AllowDragX
    {
        get { return allowDragX; }
        set { allowDragX = value; }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许绘图区纵向拖动")]
    public bool AllowDragY
    {
        get { return allowDragY; }
        set { allowDragY = value; }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许绘图区横向缩放")]
    public bool AllowZoomX
    {
        get { return allowZoomX; }
        set { allowZoomX = value; }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许绘图区纵向缩放")]
    public bool AllowZoomY
    {
        get { return allowZoomY; }
        set { allowZoomY = value; }
    }

    [Category("Customs")]
    [DefaultValue(true)]
    [Description("是否允许Ctrl+A适配屏幕")]
    public bool AllowCtrlAFit
    {
        get { return allowCtrlAFit; }
        set { allowCtrlAFit = value; }
    }

    /// <summary>
    /// The color setters from here on only store the value. They neither call ArrangeItems nor
    /// invalidate the control, so a change shows up on the next paint.
    /// </summary>
    [Category("Customs")]
    [DefaultValue(typeof(Color), "LightGray")]
    [Description("滚动条滑块高亮颜色")]
    public Color ScrollThumbHighlight
    {
        get { return scrollThumbHighlight; }
        set { scrollThumbHighlight = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "Gray")]
    [Description("滚动条滑块默认颜色")]
    public Color ScrollThumbColor
    {
        get { return ThumbColor; }
        set { ThumbColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "Transparent")]
    [Description("滚动条背景颜色")]
    public Color ScrollBackColor
    {
        get { return TrackColor; }
        set { TrackColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "Black")]
    [Description("绘图头部背景颜色")]
    public Color HeadBackColor
    {
        get { return headBackColor; }
        set { headBackColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "White")]
    [Description("行头颜色")]
    public Color HeadForeColor
    {
        get { return TextColor; }
        set { TextColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "163, 72, 165)")]
    [Description("行头线条颜色")]
    public Color HeadLineColor
    {
        get { return headLineColor; }
        set { headLineColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "115,191,250")]
    [Description("行头分段线颜色")]
    public Color HeadSegmentColor
    {
        get { return BarColor; }
        set { BarColor = value; }
    }

    [Category("Customs")]
    [Description("标尺框背景色")]
    public Color RulerBackColor
    {
        get { return FillColor; }
        set { FillColor = value; }
    }

    [Category("Customs")]
    [Description("标尺框前景色")]
    public Color RulerForeColor
    {
        get { return AccentColor; }
        set { AccentColor = value; }
    }

    [Category("Customs")]
    [Description("标尺线颜色")]
    public Color RulerLineColor
    {
        get { return LineColor; }
        set { LineColor = value; }
    }

    [Category("Customs")]
    [Description("截取框颜色")]
    public Color CutBoxColor
    {
        get { return cutBoxColor; }
        set { cutBoxColor = value; }
    }

    [Category("Customs")]
    [Description("是否在显示间距和取样")]
    public bool ShowSpacingSampling
    {
        get { return showSpacingSampling; }
        set { showSpacingSampling = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "Black")]
    [Description("绘图区背景颜色")]
    public Color PlotBackColor
    {
        get { return plotBackColor; }
        set { plotBackColor = value; }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "White")]
    [Description("绘图区画线前景颜色")]
    public Color PlotForeColor
    {
        get { return plotForeColor; }
        set { plotForeColor = value; }
    }

    /// <summary>
    /// Unlike GridColor, toggling the grid calls ArrangeItems.
    /// </summary>
    [Category("Customs")]
    [DefaultValue(true)]
    [Description("显示栅格")]
    public bool ShowGrid
    {
        get { return showGrid; }
        set
        {
            showGrid = value;
            ArrangeItems(false);
        }
    }

    [Category("Customs")]
    [DefaultValue(typeof(Color), "126, 126, 126")]
    [Description("绘图区栅格颜色")]
    public Color GridColor
    {
        get { return gridColor; }
        set { gridColor = value; }
    }

    /// <summary>
    /// TrackWidth is recomputed under the lock first, then ArrangeItems runs, and only then does
    /// base.OnResize raise the Resize event. As a result, Resize handlers see the updated layout.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
        bool lockTaken = false;
        try
        {
            EnterLock(this, ref lockTaken);
            // Example: if GetWidth returns 800 and LeftMargin is 60, TrackWidth becomes 740.
            TrackWidth = GetWidth(this) - LeftMargin;
        }
        finally
        {
            if (lockTaken)
            {
                ExitLock(this);
            }
        }

        ArrangeItems(false);

        base.OnResize(e);
    }
}
