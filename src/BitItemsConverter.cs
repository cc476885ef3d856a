/*
 * A WPF multi-value converter that turns a byte array into a list of BitItem objects, one per bit
 * with the most significant bit first. The bindings are expected in this order: value[0] is the
 * bytes, value[1] and value[2] are bools that control reversal, and value[3] is a
 * newline-separated label string. ConvertBack never writes anything back to the sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BitItemsConverter : System.Windows.Data.IMultiValueConverter
{
    #region Convert
    public object Convert(object[] value,
        Type targetType,
        object parameter,
        System.Globalization.CultureInfo culture)
    {
        var strForamt = "";
        try
        {
            if (value[3] == System.Windows.DependencyProperty.UnsetValue || value[3] == null)
            {
                return null;
            }

            // The cast sits inside the try, so a non-string value[3] throws, is caught, and gives
            // null.
            strForamt = (string)value[3];
        }
        catch
        {
            return null;
        }

        if (!(value[0] is byte[]) || !(value[1] is bool) || !(value[2] is bool))
        {
            return null;
        }

        var buff = (byte[])value[0];
        var isBuff = (bool)value[1];
        var isSep = (bool)value[2];

        var resultList = new List<BitItem>();
        String[] foramtList = strForamt.Split(new[]
        {
            Environment.NewLine
        }, StringSplitOptions.None);
        int byteIndex = 0;

        if (isBuff == true && isSep == false)
        {
            // The bytes are reversed only when value[1] is true and value[2] is false; the label
            // order stays the same.
            buff = buff.Reverse().ToArray();
        }

        while (true)
        {
            if (byteIndex >= buff.Length)
                break;

            int bitIndex = 0;
            while (true)
            {
                if (bitIndex >= 8)
                    break;

                resultList.Add(new BitItem
                {
                    Show = (buff[byteIndex] & (byte)(0x80 >> bitIndex)) != 0,
                    Separate = bitIndex == 7 && byteIndex != buff.Length - 1,
                    Text = byteIndex * 8 + bitIndex < foramtList.Length ? foramtList[byteIndex * 8 + bitIndex].Trim() : ""
                });

                bitIndex++;
            }

            byteIndex++;
        }

        return resultList;
    }
    #endregion

    #region ConvertBack
    public object[] ConvertBack(object value,
        Type[] targetType,
        object parameter,
        System.Globalization.CultureInfo culture)
    {
        return new object[] { System.Windows.Data.Binding.DoNothing, System.Windows.Data.Binding.DoNothing };
    }
    #endregion
}
