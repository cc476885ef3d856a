/*
 * WPF binding converters that turn colors and hue values into SolidColorBrush objects, and colors
 * into hex text and back. Each converter falls back to a transparent brush or color when the input
 * is not the expected type. The two hue converters share the same HSV-to-RGB steps at full
 * saturation and brightness; the multi-value one derives its hue from the midpoint of a segment
 * within a total. Of the five converters, the two hue converters return Binding.DoNothing from
 * ConvertBack, and the other three convert back.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;
public class ColorToBrushConverter : IValueConverter
{
    /// <summary>
    /// Any value that is not a Color, null included, yields Brushes.Transparent rather than null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture){if (value is Color color){return CreateBrush(color);}return TransparentBrush();}
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){if (value is SolidColorBrush brush){return GetColor(brush);}return TransparentColor();}
    internal static SolidColorBrush CreateBrush(Color color){return new SolidColorBrush(color);}
    internal static SolidColorBrush TransparentBrush(){return Brushes.Transparent;}
    internal static Color GetColor(SolidColorBrush brush){return brush.Color;}
    internal static Color TransparentColor(){return Colors.Transparent;}
}
/// <summary>
/// Drops the alpha channel: a color with A of 0x80 becomes a fully opaque brush with the same RGB.
/// ConvertBack returns the brush color unchanged, so a round trip through this converter leaves the
/// color opaque.
/// </summary>
public class OpaqueColorToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture){if (value is Color color){return CreateOpaqueBrush(Color.FromRgb(color.R, color.G, color.B));}return TransparentBrush();}
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture){if (value is SolidColorBrush brush){return GetBrushColor(brush);}return TransparentColor();}
    internal static SolidColorBrush CreateOpaqueBrush(Color color){return new SolidColorBrush(color);}
    internal static SolidColorBrush TransparentBrush(){return Brushes.Transparent;}
    internal static Color GetBrushColor(SolidColorBrush brush){return brush.Color;}
    internal static Color TransparentColor(){return Colors.Transparent;}
}
public class ColorStringConverter : IValueConverter
{
    /// <summary>
    /// Writes each channel as two uppercase hex digits in ARGB order, so opaque red becomes
    /// "#FFFF0000". A non-Color value returns a transparent brush, not a string.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {if (value is Color color){return FormatColor("#{0:X2}{1:X2}{2:X2}{3:X2}", new object[] { color.A, color.R, color.G, color.B });}return TransparentBrush();}
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string text = value as string;
        // A non-string value skips parsing and falls through to DoNothing. As an example of short
        // input, "#F00" keeps three digits and parses as 0x00000F00, giving alpha 0, red 0, green
        // 15 and blue 0.
        if (text != null){
            // Whitespace, a "0x" prefix and any "#" are removed, and only the last eight hex
            // digits are kept as AARRGGBB. Six digits carry no alpha byte, so "FF0000" is opaque
            // red; other shorter input is parsed as it is. Text that does not parse returns
            // Binding.DoNothing, so the bound color keeps its previous value.
            try{text = ReplaceText(ReplaceText(TrimText(text), "0x", ""), "#", "");if (TextLength(text) >= 8){text = RemoveLeadingChars(text, TextLength(text) - 8);}if (TextLength(text) == 6){text = "FF" + text;}uint argb = 0;if (uint.TryParse(text, NumberStyles.HexNumber, null, out argb)){return Color.FromArgb((byte)((argb >> 24) & 255), (byte)((argb >> 16) & 255), (byte)((argb >> 8) & 255), (byte)(argb & 255));}}catch{}}
        return Binding.DoNothing;
    }
    internal static string FormatColor(string format, object[] args){return string.Format(format, args);}
    internal static SolidColorBrush TransparentBrush(){return Brushes.Transparent;}
    internal static string TrimText(string text){return text.Trim();}
    internal static string ReplaceText(string text, string oldValue, string newValue){return text.Replace(oldValue, newValue);}
    internal static int TextLength(string text){return text.Length;}
    internal static string RemoveLeadingChars(string text, int count){return text.Substring(count);}
}
public class HueToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a double returns a transparent brush. The hue is wrapped into 0 to
        // under 360, since C# % keeps the sign: -30 becomes 330. With chroma 1 and match 0, each
        // channel is 255, 0 or the fraction in second scaled by 255 and truncated. For hue 90,
        // second is 1 - |1.5 - 1| = 0.5, giving red 127, green 255, blue 0.
        if (value is double){
            double hue = (double)value, saturation = 1d, brightness = 1d;hue = hue % 360d;if (hue < 0){hue += 360d;}double chroma = brightness * saturation, second = chroma * (1d - AbsoluteValue(hue / 60d % 2d - 1d)), match = brightness - chroma, red = 0d, green = 0d, blue = 0d;if (hue < 60){red = chroma;green = second;}else if (hue < 120){red = second;green = chroma;}else if (hue < 180){green = chroma;blue = second;}else if (hue < 240){green = second;blue = chroma;}else if (hue < 300){red = second;blue = chroma;}else{red = chroma;blue = second;}return CreateHueBrush(Color.FromRgb((byte)((red + match) * 255), (byte)((green + match) * 255), (byte)((blue + match) * 255)));}return TransparentBrush();}
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Hue cannot be recovered from a brush here, so the source is left unchanged.
        return Binding.DoNothing;
    }
    internal static double AbsoluteValue(double number){return Math.Abs(number);}
    internal static SolidColorBrush CreateHueBrush(Color color){return new SolidColorBrush(color);}
    internal static SolidColorBrush TransparentBrush(){return Brushes.Transparent;}
}
public class HsvToBrushMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture){
        // Expects exactly three doubles in the order offset, length, total; any other count or
        // type gives a transparent brush.
        if (values.Length == 3){
            object item = values[0];if (item is double){
                double offset = (double)item;item = values[1];if (item is double){
                    double length = (double)item;item = values[2];if (item is double){
                        // The hue is the segment midpoint as a share of 360 degrees: offset 0,
                        // length 90 and total 360 give 360 * 45 / 360 = 45. Then second is 1 -
                        // |0.75 - 1| = 0.75, so the brush is red 255, green 191, blue 0.
                        double total = (double)item, saturation = 1d, brightness = 1d;double hue = 360d * (offset + (length / 2d)) / total;hue = hue % 360d;if (hue < 0){hue += 360d;}double chroma = brightness * saturation, second = chroma * (1d - AbsoluteValue(hue / 60d % 2d - 1d)), match = brightness - chroma, red = 0d, green = 0d, blue = 0d;if (hue < 60){red = chroma;green = second;}else if (hue < 120){red = second;green = chroma;}else if (hue < 180){green = chroma;blue = second;}else if (hue < 240){green = second;blue = chroma;}else if (hue < 300){red = second;blue = chroma;}else{red = chroma;blue = second;}return CreateColorBrush(Color.FromRgb((byte)((red + match) * 255), (byte)((green + match) * 255), (byte)((blue + match) * 255)));}}}}return TransparentBrush();}
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // One DoNothing per source binding, so none of the three inputs is updated.
        return new object[] { Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };
    }
    internal static SolidColorBrush TransparentBrush(){return Brushes.Transparent;}
    internal static double AbsoluteValue(double number){return Math.Abs(number);}
    internal static SolidColorBrush CreateColorBrush(Color color){return new SolidColorBrush(color);}
}
