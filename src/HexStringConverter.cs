/*
 * Shows a byte array as continuous uppercase hex and parses edited hex text back into bytes;
 * invalid input leaves the bound source unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;

public class HexStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string data = "";
        if (value == null)
        {
            return data;
        }

        byte[] bytes = (byte[])value;
        // BitConverter gives "0A-FF" for { 0x0A, 0xFF }, and removing the dashes yields "0AFF".
        data = BitConverter.ToString(bytes);
        data = data.Replace("-", "");
        return data;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
        {
            return new byte[] { };
        }

        try
        {
            // All whitespace is stripped first, so "0a ff" becomes "0aff" and parses to { 0x0A,
            // 0xFF }.
            string HexAsString = System.Text.RegularExpressions.Regex.Replace((string)value, @"\s+", "");
            if (HexAsString.Length % 2 != 0)
            {
                // Text of odd length is padded before splitting, because the loop reads two
                // characters per step.
                HexAsString = HexAsString + Module.dn<string>(-1820540127);
            }
            List<byte> raw = new List<byte>();
            for (int index = 0; index < HexAsString.Length; index += 2)
            {
                raw.Add(System.Convert.ToByte(HexAsString.Substring(index, 2), 16));
            }
            return raw.ToArray();
        }
        catch
        {
            // Any character that is not hex makes ToByte throw, and returning UnsetValue leaves
            // the bound source value as it was.
            return DependencyProperty.UnsetValue;
        }
    }
}
