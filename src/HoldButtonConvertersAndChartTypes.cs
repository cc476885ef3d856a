/*
 * Makes a WPF button that keeps raising Click while the left mouse button is held, plus value
 * converters between colors, brushes, hex strings and hue, plus plain data holders for chart
 * series, limits, colored tags and a selection. The button arms a one-shot thread-pool timer on
 * press and clears a shared flag on release. Each tick re-arms the timer only while the flag is
 * still set, and it marshals the click to the UI thread. The converters share one hue-to-RGB
 * formula with full saturation and value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Management;
using System.Xml.Serialization;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Controls;
using Newtonsoft.Json;
using System.Windows.Input;
using System.Windows.Media.Animation;

/// <summary>
/// The first repeated click comes 350 ms after the press and later ones about every 30 ms, until
/// release.
/// </summary>
public class HoldClickButton
    : Button
{
    Timer repeatTimer;
    /// <summary>
    /// Written on the UI thread and read on timer threads, so it is volatile and each tick sees the
    /// latest press or release.
    /// </summary>
    volatile bool held;
    public HoldClickButton() : base() =>
        repeatTimer = new(OnRepeatTick, null, Timeout.Infinite, Timeout.Infinite);
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs b)
    {
        held = true;
        repeatTimer.Change(350, 0);
        base.OnPreviewMouseLeftButtonDown(b);
    }
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs b)
    {
        // Setting the due time to -1 stops the timer. A tick already running can still re-arm it
        // and raise one more click; the tick after it sees the release and stops.
        held = false;
        repeatTimer.Change(-1, 0);
        do
        { base.OnPreviewMouseLeftButtonUp(b); }
        while (false);
    }
    void OnRepeatTick(object? b)
    {
        if (!held)
            return;
        // Re-arming happens before the click is marshalled, so the 30 ms interval counts from the
        // start of this tick, not from the end of the click.
        repeatTimer.Change(30, 0);
        // Invoke blocks this pool thread until the click has run on the UI thread, because Click
        // must be raised on the control's own thread.
        Dispatcher.Invoke(RaiseClick);
    }
    void RaiseClick() =>
        base.OnClick();
}
public class ColorRgbToBrushConverter : IValueConverter
{
    /// <summary>
    /// Alpha is dropped, so the brush is always opaque. Any input that is not a Color yields a
    /// transparent brush.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
        value is Color b ? new SolidColorBrush(Color.FromRgb(b.R, b.G, b.B)) : Brushes.Transparent;
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
        value is SolidColorBrush b ? b.Color : Colors.Transparent;
}
public class HexStringToColorConverter : IValueConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
        value is Color b ? $"#{b.A:X2}{b.R:X2}{b.G:X2}{b.B:X2}" : Brushes.Transparent;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // A null value throws here and is caught below.
            string s = (value as string)!
                .Trim()
                .Replace("#", "")
                .Replace("0x", "");

            // Only the last eight digits are kept, so "#1122334455" becomes "22334455".
            while (s.Length > 8)
                s = s.Substring(s.Length - 8);

            // Six digits carry no alpha byte, so "FF0000" is opaque red.
            if (s.Length == 6)
                s = "FF" + s;
            // Fewer than six digits parse as low bytes: "F00" gives A=0, R=0, G=0x0F, B=0.
            if (uint.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out uint hex))
            {
                return Color.FromArgb(
                    (byte)((hex >> 24) & 0xFF),
                    (byte)((hex >> 16) & 0xFF),
                    (byte)((hex >> 8) & 0xFF),
                    (byte)(hex & 0xFF));
            }
        }
        catch { }

        // Returned on null or unparsable text, so the bound source keeps its old value.
        return Binding.DoNothing;
    }
}
public class HueToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is double hue)
        {
            double s = 1, v = 1;
            hue %= 360;
            // Negative hues wrap into [0, 360), so -30 becomes 330.
            if (hue < 0) hue += 360;
            double c = v * s;
            // With saturation and value both at 1, c is 1 and m is 0. At hue 90, x = 1 - |1.5 - 1|
            // = 0.5.
            double x = c * (1 - Math.Abs(hue / 60 % 2 - 1));
            double m = v - c;
            double r = 0, g = 0, b = 0;

            if (hue < 60)
            {
                r = c;
                g = x;
            }
            else if (hue < 120)
            {
                r = x;
                g = c;
            }
            else if (hue < 180)
            {
                g = c;
                b = x;
            }
            else if (hue < 240)
            {
                g = x;
                b = c;
            }
            else if (hue < 300)
            {
                r = x;
                b = c;
            }
            else
            {
                r = c;
                b = x;
            }

            // Channels are truncated, so hue 90 gives (127, 255, 0).
            return new SolidColorBrush(Color.FromRgb((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255)));
        }
        return Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
        Binding.DoNothing;
}
/// <summary>
/// Needs exactly three boxed doubles; ints or any other count give a transparent brush.
/// </summary>
public class HsvValuesToColorConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if ((values.Length == 3 &&
            values[0] is double h1 &&
            values[1] is double h &&
            values[2] is double l))
        {
            double rgbr = 0, rgbg = 0, rgbb = 0, s = 1, v = 1, hue;
            double y = h1 + (h / 2);
            // The hue is 360 times (first + second / 2) divided by the third. With 25, 50 and 100
            // that gives 50/100 of the circle, which is 180. That falls in the 180 to 240 band
            // with x = 1, so the result is cyan (0, 255, 255).
            hue = ((360 * y) / l);

            hue %= 360;

            if (hue < 0)
                hue += 360;

            var c = s * v;
            var x = c * (1 - Math.Abs((hue / 60) % 2 - 1));
            var m = v - c;

            rgbr = 0;
            rgbg = 0;
            rgbb = 0;

            if (hue < 60)
            {
                rgbr = c;
                rgbg = x;
                rgbb = 0;
            }
            else if (hue < 120)
            {
                rgbr = x;
                rgbg = c;
                rgbb = 0;
            }
            else if (hue < 180)
            {
                rgbr = 0;
                rgbg = c;
                rgbb = x;
            }
            else if (hue < 240)
            {
                rgbr = 0;
                rgbg = x;
                rgbb = c;
            }
            else if (hue < 300)
            {
                rgbr = x;
                rgbg = 0;
                rgbb = c;
            }
            else
            {
                rgbr = c;
                rgbg = 0;
                rgbb = x;
            }

            rgbr += m;
            rgbg += m;
            rgbb += m;

            return (new SolidColorBrush(Color.FromRgb(
                (byte)(rgbr * 255),
                (byte)(rgbg * 255),
                (byte)(rgbb * 255))));
        }
        return (Brushes.Transparent);
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) =>
        [Binding.DoNothing, Binding.DoNothing, Binding.DoNothing];
}
/// <summary>
/// Pure data with no logic of its own. Tint is a System.Drawing color, not a WPF one, and Mapping
/// picks how the series is drawn.
/// </summary>
public class CalibrationData
{
    public System.Collections.Generic.List<double> Samples;
    public System.Collections.Generic.List<double> Offsets;
    public System.Collections.Generic.List<double> Ratios;
    public System.Collections.Generic.List<double> Limits;
    public string Label;
    public System.Drawing.Color Tint;
    public SeriesStyle Mapping;
    public bool IsEnabled;
    public int Index;
    public double Maximum;
    public double Minimum;
}
public enum SeriesStyle
{
    Line,
    LinePoint,
    Stairs
}
public class ThresholdSettings
{
    public uint Seed;
    /// <summary>
    /// The limits start at +10 and -10, while Speed, Seed, Mask and the start coordinates start at
    /// zero.
    /// </summary>
    public double UpperLimit = 10, LowerLimit = -10, Speed;
    public int StartX;
    public int StartY;
    public uint Mask;
}
/// <summary>
/// The constructor arguments are copied into public mutable fields, and IsHighlighted is false
/// unless it is passed.
/// </summary>
public class ColorTag(string text, bool isVisible, System.Drawing.Color textColor, bool isHighlighted = false)
{
    public string Text = text;
    public bool IsVisible = isVisible, IsHighlighted = isHighlighted;
    public System.Drawing.Color TextColor = textColor;
}
/// <summary>
/// Every point and the bounds start empty at the origin. Tags starts as an empty list rather than
/// null, and the highlight starts white.
/// </summary>
public class SelectionState
{
    public bool IsSelected;
    public System.Drawing.Point StartPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point EndPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point AnchorPoint = System.Drawing.Point.Empty;
    public System.Drawing.Point CursorPoint = System.Drawing.Point.Empty;
    public System.Drawing.Rectangle Bounds = System.Drawing.Rectangle.Empty;
    public System.Collections.Generic.List<ColorTag> Tags = [];
    public System.Drawing.Color HighlightColor = System.Drawing.Color.White;
}
