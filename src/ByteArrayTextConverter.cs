/*
 * Converts a byte array to display text and back through TextUtil, and turns a null value into an
 * empty result in either direction.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class ByteArrayTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string data = "";
        if (value == null)
        {
            return data;
        }
        return TextUtil.DecodeText((byte[])value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return new byte[] { };
        }
        // Every match of the pattern at this call is removed from the edited text before it is
        // encoded.
        return TextUtil.EncodeText(System.Text.RegularExpressions.Regex.Replace((string)value, Module.dn<string>(-777413067), ""));
    }
}
