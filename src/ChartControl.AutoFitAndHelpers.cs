/*
 * Auto-fits the chart and wraps many framework calls for the rest of the control.
 * RecalculateLayout compares AnchorValue with TrackWidth while holding the Rows list's monitor,
 * and sets GripWidth and pageSize from that comparison. It then clears PendingDelta and calls
 * RebuildPages under the same lock. PositionTicks widens or shifts each column's UpperLimit and
 * LowerLimit so the enabled series for that column fit inside them. The remaining static members
 * are one-line pass-throughs to WinForms, GDI+, Monitor, Math, Encoding and string APIs, followed
 * by the event-args type, enum and delegate types the control's events use.
 */
using System;
using System.Collections.Generic; // List<>
using System.Drawing; // Graphics
using System.Drawing.Drawing2D; // SmoothingMode
using System.Linq; // Max(), Min()
using System.Runtime.CompilerServices; // RuntimeHelpers
using System.Text; // Encoding
using System.Threading; // Thread
using System.Windows.Forms; // Control, MouseEventArgs

public partial class ChartControl : Control
{
    /// <summary>
    /// Picks one of three cases. When AnchorValue exceeds TrackWidth, several anchor units share
    /// one track unit, so pageSize is 1 and GripWidth grows. When they are equal, both are 1.
    /// Otherwise GripWidth is 1 and pageSize counts track units per anchor step. For example,
    /// AnchorValue 250 and TrackWidth 100 give GripWidth ceil(2.5) = 3. With grow set, a GripWidth
    /// of 3 becomes ceil(3.3) = 4.
    /// </summary>
    private void RecalculateLayout(bool grow = false)
    {
        // The list is copied into a local, so the same object is entered and exited even if the
        // Rows property returns a different list while the method runs.
        List<CalibrationData> rows = this.Rows;
        bool lockTaken = false;
        try
        {
            // The lockTaken overload sets the flag only once the monitor is held. The finally
            // block therefore calls Exit only on a lock this call actually owns.
            Monitor.Enter(rows, ref lockTaken);
            if (this.AnchorValue > (long)this.TrackWidth)
            {
                this.pageSize = 1;
                if (grow)
                    this.GripWidth = (int)Math.Ceiling((double)this.GripWidth * 1.1);
                else
                    this.GripWidth = (int)Math.Ceiling((double)this.AnchorValue / (double)this.TrackWidth);
            }
            else if (this.AnchorValue == (long)this.TrackWidth)
            {
                this.pageSize = 1;
                this.GripWidth = 1;
            }
            else
            {
                this.GripWidth = 1;
                // Without this guard, an AnchorValue of 1 would make the divisor below zero. For
                // example, TrackWidth 100 and AnchorValue 34 give pageSize floor(99 / 33) = 3.
                if (this.TrackWidth == 1 || this.AnchorValue == 1L)
                    this.pageSize = 1;
                else
                    this.pageSize = (int)Math.Floor(((double)this.TrackWidth - 1.0) / ((double)this.AnchorValue - 1.0));
            }
            // PendingDelta is reset before RebuildPages runs, so the rebuild starts from a zero
            // pending offset. Both steps still run inside the lock.
            this.PendingDelta = 0L;
            this.RebuildPages();
        }
        finally
        {
            if (lockTaken)
                Monitor.Exit(rows);
        }
    }

    /// <summary>
    /// Handles each entry of Columns in turn, by its index. The bounds come only from rows whose
    /// Index equals that column index and that are enabled. After gathering the extremes, the
    /// method clamps them to about the int range and then adjusts the column's limits. Columns with
    /// no matching row keep their limits.
    /// </summary>
    private void PositionTicks()
    {
        for (int axis = 0; axis < this.Columns.Count; ++axis)
        {
            double upper = 0.0;
            double lower = 0.0;
            bool first = true;
            for (int index = 0; index < this.Rows.Count; ++index)
            {
                CalibrationData point = this.Rows[index];
                // Rows for other columns and disabled rows are skipped, so they never move the
                // bounds.
                if (point.Index != axis || !point.IsEnabled)
                    continue;
                if (first)
                {
                    // The upper bound starts from the series Maximum and the lower from Minimum,
                    // and later series only raise upper past a Maximum or lower lower below a
                    // Minimum.
                    upper = point.Maximum;
                    lower = point.Minimum;
                    first = false;
                }
                else
                {
                    if (upper < point.Maximum)
                        upper = point.Maximum;
                    if (lower > point.Minimum)
                        lower = point.Minimum;
                }
            }
            // If first is still true, no enabled row matched this column, and its limits are left
            // as they were.
            if (first)
                continue;

            // Clamps upper to int.MaxValue. Lower is pulled down with it so that lower never ends
            // up above upper.
            if (upper >= 2147483647.0)
            {
                upper = 2147483647.0;
                if (lower > upper)
                    lower = upper;
            }
            // This floor is -2147483647, not int.MinValue. If every value lies below it, upper
            // stays under the clamped lower and the column is skipped.
            if (lower <= -2147483647.0)
            {
                lower = -2147483647.0;
                if (upper < lower)
                    continue;
            }

            ThresholdSettings settings = this.Columns[axis];
            double range = settings.UpperLimit - settings.LowerLimit;
            // If the data spread is more than two thirds of the current range, the range becomes
            // 1.5 times the spread, centred on the data. For example, limits 0..90 with data
            // 10..80 give a spread of 70, which exceeds 60. The new range is 105, so UpperLimit =
            // 80 + 17.5 = 97.5 and LowerLimit = -7.5.
            if (upper - lower > range * 2.0 / 3.0)
            {
                double span = upper - lower;
                double newRange = span * 3.0 / 2.0;
                settings.UpperLimit = upper + (newRange - span) / 2.0;
                settings.LowerLimit = settings.UpperLimit - newRange;
            }
            else
            {
                // Otherwise the range width is kept, and the data is only recentred if it enters
                // the top or bottom sixth. For example, limits 0..120 with data 90..110 put upper
                // past the band at 100. The limits become 40..160, centred on 100.
                double upperBand = settings.LowerLimit + range * 5.0 / 6.0;
                double lowerBand = settings.LowerLimit + range * 1.0 / 6.0;
                if (upper > upperBand)
                {
                    double span = upper - lower;
                    settings.UpperLimit = upper + (range - span) / 2.0;
                    settings.LowerLimit = settings.UpperLimit - range;
                }
                else if (lower < lowerBand)
                {
                    double span = upper - lower;
                    settings.LowerLimit = lower - (range - span) / 2.0;
                    settings.UpperLimit = settings.LowerLimit + range;
                }
            }

            // Centring can push the limits past the same bounds the data was clamped to, so they
            // are clamped again here.
            if (settings.UpperLimit >= 2147483647.0)
                settings.UpperLimit = 2147483647.0;
            if (settings.LowerLimit <= -2147483647.0)
                settings.LowerLimit = -2147483647.0;
        }
    }

    /// <summary>
    /// Disposes the designer container and the timer only on an explicit dispose, not from the
    /// finalizer. The running timer would otherwise keep the control and its data alive.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        if (disposing)
            this.redrawTimer.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the control's default size to 600 by 300. ResumeLayout(false) ends the suspension
    /// without forcing an immediate layout pass.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.Size = new Size(600, 300);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Calls axisAlertHandler directly, passing this control as sender and the only AxisAlert
    /// member.
    /// </summary>
    private void RaiseAxisTooMuch()
    {
        this.axisAlertHandler(this, ChartControl.AxisAlert.AxisTooMuch);
    }

    /// <summary>
    /// Delegate.Combine returns the other argument when one is null, and null when both are.
    /// </summary>
    internal static Delegate CombineDelegates(Delegate d1, Delegate d2)
    {
        return Delegate.Combine(d1, d2);
    }

    /// <summary>
    /// Delegate.Remove returns null once the last matching invocation is removed, so callers
    /// storing the result may get back a null handler field.
    /// </summary>
    internal static Delegate RemoveDelegate(Delegate source, Delegate value)
    {
        return Delegate.Remove(source, value);
    }

    /// <summary>
    /// Fills the array from the static data block that the field handle refers to. The array's
    /// element type and length must match that data.
    /// </summary>
    internal static void InitializeFromHandle(Array array, RuntimeFieldHandle fldHandle)
    {
        RuntimeHelpers.InitializeArray(array, fldHandle);
    }

    internal static object CreateLockObject()
    {
        return new object();
    }

    internal static Font CreateFont(string familyName, float emSize, GraphicsUnit unit)
    {
        return new Font(familyName, emSize, unit);
    }

    internal void SetFont(Font font)
    {
        base.Font = font;
    }

    internal static void SetBackColor(Control control, Color color)
    {
        control.BackColor = color;
    }

    /// <summary>
    /// Same acquire pattern as RecalculateLayout. lockTaken becomes true only if the monitor was
    /// entered, and the caller decides from it whether to call ExitLock.
    /// </summary>
    internal static void EnterLock(object obj, ref bool lockTaken)
    {
        Monitor.Enter(obj, ref lockTaken);
    }

    internal static void ExitLock(object obj)
    {
        Monitor.Exit(obj);
    }

    internal Font GetFont()
    {
        return base.Font;
    }

    internal static ArgumentOutOfRangeException CreateRangeException(string paramName)
    {
        return new ArgumentOutOfRangeException(paramName);
    }

    internal static int GetWidth(Control control)
    {
        return control.Width;
    }

    internal static Point GetMouseLocation(MouseEventArgs e)
    {
        return e.Location;
    }

    internal static int GetHeight(Control control)
    {
        return control.Height;
    }

    internal static bool TryFocus(Control control)
    {
        // Focus returns false when the control cannot take focus, for example when it is hidden or
        // disabled.
        return control.Focus();
    }

    internal static MouseButtons GetMouseButton(MouseEventArgs e)
    {
        return e.Button;
    }

    internal static Keys GetModifierKeys()
    {
        // Reads the current state of the modifier keys at call time, not the state stored in any
        // event.
        return Control.ModifierKeys;
    }

    internal static int GetWheelDelta(MouseEventArgs e)
    {
        return e.Delta;
    }

    /// <summary>
    /// Math.Round uses round-half-to-even by default, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    internal static double RoundValue(double d)
    {
        return Math.Round(d);
    }

    internal static Keys GetKeyData(KeyEventArgs e)
    {
        return e.KeyData;
    }

    internal static void SetKeyHandled(KeyEventArgs e, bool value)
    {
        e.Handled = value;
    }

    internal static Graphics GetGraphics(PaintEventArgs e)
    {
        return e.Graphics;
    }

    internal static Thread CreateThread(ThreadStart start)
    {
        return new Thread(start);
    }

    internal static void StartThread(Thread thread)
    {
        thread.Start();
    }

    /// <summary>
    /// Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core. Byte
    /// output can therefore differ by runtime.
    /// </summary>
    internal static Encoding GetDefaultEncoding()
    {
        return Encoding.Default;
    }

    internal static byte[] GetBytes(Encoding encoding, string s)
    {
        return encoding.GetBytes(s);
    }

    internal static Font GetControlFont(Control control)
    {
        return control.Font;
    }

    /// <summary>
    /// Font.Height is the line spacing in pixels, rounded to an int, not the em size.
    /// </summary>
    internal static int GetFontHeight(Font font)
    {
        return font.Height;
    }

    internal static double CeilingValue(double d)
    {
        return Math.Ceiling(d);
    }

    /// <summary>
    /// Math.Abs throws OverflowException for long.MinValue, because its positive value does not fit
    /// in a long.
    /// </summary>
    internal static long AbsoluteLong(long value)
    {
        return Math.Abs(value);
    }

    internal static string ConcatFour(string str0, string str1, string str2, string str3)
    {
        return str0 + str1 + str2 + str3;
    }

    internal static string ConcatTwo(string str0, string str1)
    {
        return str0 + str1;
    }

    /// <summary>
    /// string.Concat treats null elements as empty strings.
    /// </summary>
    internal static string ConcatAll(string[] values)
    {
        return string.Concat(values);
    }

    internal static float GetFontSize(Font font)
    {
        return font.Size;
    }

    internal static Pen CreatePen(Color color, float width)
    {
        return new Pen(color, width);
    }

    /// <summary>
    /// DashPattern lengths are multiples of the pen width, and setting them switches the pen to a
    /// custom dash style.
    /// </summary>
    internal static void SetDashPattern(Pen pen, float[] value)
    {
        pen.DashPattern = value;
    }

    internal static void DrawLineSegment(Graphics g, Pen pen, Point pt1, Point pt2)
    {
        g.DrawLine(pen, pt1, pt2);
    }

    internal static void DisposeObject(IDisposable d)
    {
        d.Dispose();
    }

    internal static SolidBrush CreateSolidBrush(Color color)
    {
        return new SolidBrush(color);
    }

    internal static void FillRect(Graphics g, Brush brush, Rectangle rect)
    {
        g.FillRectangle(brush, rect);
    }

    internal static void DrawTextAt(Graphics g, string s, Font font, Brush brush, PointF point)
    {
        g.DrawString(s, font, brush, point);
    }

    internal static void FillPolygon(Graphics g, Brush brush, PointF[] points)
    {
        g.FillPolygon(brush, points);
    }

    internal static double FloorValue(double d)
    {
        return Math.Floor(d);
    }

    internal static double AbsoluteValue(double d)
    {
        return Math.Abs(d);
    }

    internal static int GetLength(string str)
    {
        return str.Length;
    }

    internal static int MaxOf(int val1, int val2)
    {
        return Math.Max(val1, val2);
    }

    internal static double PowerOf(double x, double y)
    {
        return Math.Pow(x, y);
    }

    internal static void InvalidateControl(Control control)
    {
        control.Invalidate();
    }

    internal static bool IsBold(Font font)
    {
        return font.Bold;
    }

    internal static Color GetBackColor(Control control)
    {
        return control.BackColor;
    }

    /// <summary>
    /// ASCII encoding maps bytes above 127 to '?' when decoding.
    /// </summary>
    internal static Encoding GetAsciiEncoding()
    {
        return Encoding.ASCII;
    }

    internal static string DecodeBytes(Encoding encoding, byte[] source)
    {
        return encoding.GetString(source);
    }

    internal static Font CreateStyledFont(string familyName, float emSize, FontStyle style)
    {
        return new Font(familyName, emSize, style);
    }

    internal static void DrawTextRenderer(IDeviceContext dc, string text, Font font, Point pt, Color foreColor)
    {
        TextRenderer.DrawText(dc, text, font, pt, foreColor);
    }

    internal static Pen CreatePenFromColor(Color color)
    {
        return new Pen(color);
    }

    /// <summary>
    /// As with the long overload, int.MinValue makes Math.Abs throw OverflowException.
    /// </summary>
    internal static int AbsoluteInt(int value)
    {
        return Math.Abs(value);
    }

    internal static void DrawLineCoords(Graphics g, Pen pen, int x1, int y1, int x2, int y2)
    {
        g.DrawLine(pen, x1, y1, x2, y2);
    }

    internal static void DrawLines(Graphics g, Pen pen, Point[] points)
    {
        g.DrawLines(pen, points);
    }

    internal static void SetSmoothingMode(Graphics g, SmoothingMode mode)
    {
        g.SmoothingMode = mode;
    }

    internal static void FillEllipse(Graphics g, Brush brush, int x, int y, int width, int height)
    {
        g.FillEllipse(brush, x, y, width, height);
    }

    /// <summary>
    /// PadLeft returns the string unchanged when totalWidth is not greater than its length.
    /// </summary>
    internal static string PadLeftWith(string str, int totalWidth, char paddingChar)
    {
        return str.PadLeft(totalWidth, paddingChar);
    }

    internal static StringFormat GetGenericTypographic()
    {
        return StringFormat.GenericTypographic;
    }

    internal static void DrawStringWithFormat(Graphics g, string s, Font font, Brush brush, PointF point, StringFormat format)
    {
        g.DrawString(s, font, brush, point, format);
    }

    internal static FontFamily GetFontFamily(Font font)
    {
        return font.FontFamily;
    }

    internal static Font CreateFontFromFamily(FontFamily family, float emSize, FontStyle style, GraphicsUnit unit)
    {
        return new Font(family, emSize, style, unit);
    }

    /// <summary>
    /// Changes the brush in place, so every later fill with this brush uses the new colour.
    /// </summary>
    internal static void SetBrushColor(SolidBrush brush, Color color)
    {
        brush.Color = color;
    }

    internal static string ReplaceText(string str, string oldValue, string newValue)
    {
        return str.Replace(oldValue, newValue);
    }

    internal static bool AreEqual(string lhs, string rhs)
    {
        return lhs == rhs;
    }

    /// <summary>
    /// Enumerable.Max throws InvalidOperationException on an empty sequence, and MinOfValues below
    /// does the same.
    /// </summary>
    internal static double MaxOfValues(IEnumerable<double> source)
    {
        return Enumerable.Max(source);
    }

    internal static double MinOfValues(IEnumerable<double> source)
    {
        return Enumerable.Min(source);
    }

    /// <summary>
    /// Returns the logarithm of a in the given base. For example, LogBase(1000, 10) is 3 within
    /// floating-point error.
    /// </summary>
    internal static double LogBase(double a, double newBase)
    {
        return Math.Log(a, newBase);
    }

    internal static void SuspendControlLayout(Control control)
    {
        control.SuspendLayout();
    }

    internal static void SetControlSize(Control control, Size value)
    {
        control.Size = value;
    }

    internal static void ResumeControlLayout(Control control, bool performLayout)
    {
        control.ResumeLayout(performLayout);
    }

    /// <summary>
    /// Carries a series' label, colour and index. ItemRemovedHandler reuses it, so the same three
    /// fields describe both added and removed series.
    /// </summary>
    public class ItemAddedEventArgs : EventArgs
    {
        public string SeriesLabel;
        public Color SeriesColor;
        public int SeriesIndex;

        public ItemAddedEventArgs(string name, Color color, int index)
        {
            SeriesLabel = name;
            SeriesColor = color;
            SeriesIndex = index;
        }
    }

    /// <summary>
    /// Reports the range a right-drag cut out, as its first and last index.
    /// </summary>
    public delegate void RangeCutHandler(ChartControl sender, int index1, int index2);

    /// <summary>
    /// AxisTooMuch is the only value, and it is what RaiseAxisTooMuch sends.
    /// </summary>
    public enum AxisAlert
    {
        AxisTooMuch,
    }

    public delegate void ItemAddedHandler(object sender, ChartControl.ItemAddedEventArgs e);

    public delegate void ChangedHandler(object sender);

    public delegate void AxisAlertHandler(object sender, ChartControl.AxisAlert e);

    public delegate void ItemRemovedHandler(object sender, ChartControl.ItemAddedEventArgs e);
}
