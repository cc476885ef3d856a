/*
 * A WPF multi-value converter that turns a byte array into one TextLineItem per byte. A byte is
 * shown when it is nonzero, and its label is the matching line of the newline-separated string in
 * value[3]. The inputs and the reversal rule match those of BitItemsConverter, and ConvertBack
 * never writes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class TextLinesConverter : System.Windows.Data.IMultiValueConverter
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
            // Returns null when the format binding is unset, null or not a string, which leaves the
            // list empty.
            if (value[3] == System.Windows.DependencyProperty.UnsetValue || value[3] == null)
            {
                return null;
            }

            strForamt = (string)value[3];
        }
        catch
        {
            return null;
        }

        // A null or non-array value[0], or a non-bool flag, gives null rather than an exception.
        if (!(value[0] is byte[]) || !(value[1] is bool) || !(value[2] is bool))
        {
            return null;
        }

        var buff = (byte[])value[0];
        var isBuff = (bool)value[1];
        var isSep = (bool)value[2];

        var resultList = new List<TextLineItem>();
        var foramtList = strForamt.Split(new[]
        {
            Environment.NewLine
        }, StringSplitOptions.None);
        int idx = 0;

        // Reversal happens only when value[1] is true and value[2] is false. For example, {1,0}
        // becomes {0,1}, so the first item's Show is false while the labels keep their order.
        if (isBuff == true && isSep == false)
        {
            buff = buff.Reverse().ToArray();
        }

        while (true)
        {
            if (idx >= buff.Length)
                break;

            resultList.Add(new TextLineItem
            {
                Show = buff[idx] != 0,
                Text = idx < foramtList.Length ? foramtList[idx].Trim() : ""
            });

            idx++;
        }

        return resultList;
    }
    #endregion

    #region ConvertBack
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return new object[] { System.Windows.Data.Binding.DoNothing, System.Windows.Data.Binding.DoNothing };
    }
    #endregion
}
