/*
 * Three one-way WPF multi-value converters turn a received byte array and its display settings
 * into something a view can show. The first decodes the bytes as packed decimal, an integer or a
 * floating-point number, then optionally runs the result through an NCalc formula in x and formats
 * it as text. The other two split newline-separated label text and pair it with each byte, or with
 * each bit, to build a list of items. Each converter reads its inputs by position in the binding
 * array, so the binding order in the view must match the indexes used here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Newtonsoft.Json;
using NCalc;

#region 컨버터
/// <summary>
/// Expects six bindings in order: raw bytes, conversion kind, byte count, a little flag, a sign
/// flag and a formula string.
/// </summary>
public class BytesToValueConverter : System.Windows.Data.IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 한개로 변환
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything other than a byte array in the first slot yields an empty string.
        if (value[0] is byte[] data)
        {
            if (value[1] == System.Windows.DependencyProperty.UnsetValue)
            {
                return String.Empty;
            }

            publicType.RecvDataConvertTypeDef convertTypeDef = (publicType.RecvDataConvertTypeDef)value[1];
            // Only the conversion-kind slot is checked for UnsetValue, so these slots must already
            // hold an int and two bools.
            int byte_count = (int)value[2];
            bool little = (bool)value[3];
            bool sign = (bool)value[4];

            double common_value = 0.0;

            if (convertTypeDef == publicType.RecvDataConvertTypeDef.BCD)
            {
                // 낮은 바이트부터 보여준다
                if (little && !sign)
                {
                    // In this branch the order is reversed only when little is true and sign is
                    // false.
                    data = data.Reverse().ToArray();
                }

                int index = 0;
                while (true)
                {
                    if (index >= data.Length) break;

                    byte digits = data[index];
                    // Each byte appends two decimal digits: the value is scaled by ten here and by
                    // ten again below. Tracing {0x12, 0x34} gives 0 then 12, then 120 then 1234.
                    common_value *= 10.0;

                    byte high = (byte)(digits >> 4);
                    // Nibbles above 9 are clamped to 9, so 0x1A reads as 19.
                    if (high > 9) high = 9;

                    byte low = (byte)(digits & 0x0F);
                    if (low > 9) low = 9;

                    common_value = 10.0 * (common_value + high) + low;

                    index++;
                }
            }
            else
            {
                // Every path that reaches the read switch below overwrites this starting value.
                DataTypeKind bit_calc = DataTypeKind.SByte;
                switch (convertTypeDef)
                {
                    case publicType.RecvDataConvertTypeDef.None:
                        return String.Empty;

                    case publicType.RecvDataConvertTypeDef.Int:
                        switch (byte_count)
                        {
                            case 1: bit_calc = DataTypeKind.SByte; break;
                            case 2: bit_calc = DataTypeKind.Int16; break;
                            // Three bytes are read as a 32-bit type after the padding step below
                            // adds a fourth byte.
                            case 3: bit_calc = DataTypeKind.Int32; break;
                            case 4: bit_calc = DataTypeKind.Int32; break;
                            case 8: bit_calc = DataTypeKind.Int64; break;
                            // Any other width, such as 0 or 5, produces an empty string.
                            default: return String.Empty;
                        }
                        break;

                    case publicType.RecvDataConvertTypeDef.UInt:
                        switch (byte_count)
                        {
                            case 1: bit_calc = DataTypeKind.Byte; break;
                            case 2: bit_calc = DataTypeKind.UInt16; break;
                            case 3: bit_calc = DataTypeKind.UInt32; break;
                            case 4: bit_calc = DataTypeKind.UInt32; break;
                            case 8: bit_calc = DataTypeKind.UInt64; break;
                            default: return String.Empty;
                        }
                        break;

                    // Float and Double ignore byte_count, and BitConverter reads 4 or 8 bytes from
                    // the start of the array.
                    case publicType.RecvDataConvertTypeDef.Float:
                        bit_calc = DataTypeKind.Float; break;

                    case publicType.RecvDataConvertTypeDef.Double:
                        bit_calc = DataTypeKind.Double; break;

                    default:
                        return String.Empty;
                }

                // 낮은 바이트부터 보여준다
                if (little & sign)
                {
                    // Unlike the packed-decimal branch, this reverses only when both little and
                    // sign are true.
                    data = data.Reverse().ToArray();
                }

                // A three-byte value gains a fourth byte at the end, which BitConverter treats as
                // the most significant byte on a little-endian machine.
                if (byte_count == 3)
                {
                    if (convertTypeDef == publicType.RecvDataConvertTypeDef.UInt)
                    {
                        data = data.Concat(new byte[1]).ToArray();
                    }
                    else if (convertTypeDef == publicType.RecvDataConvertTypeDef.Int)
                    {
                        byte[] extend = new byte[1];
                        // Sign extension: {0x00, 0x00, 0x80} becomes {0x00, 0x00, 0x80, 0xFF} and
                        // reads as -8388608 on a little-endian machine.
                        if ((data[2] & 0x80) != 0)
                        {
                            extend[0] = 0xFF;
                        }
                        data = data.Concat(extend).ToArray();
                    }
                }

                // BitConverter uses the machine's byte order and reads from index 0, so bytes
                // beyond the type's width are ignored.
                switch (bit_calc)
                {
                    case DataTypeKind.SByte:
                        common_value = (sbyte)data[0];
                        break;
                    case DataTypeKind.Byte:
                        common_value = data[0];
                        break;
                    case DataTypeKind.Int16:
                        common_value = BitConverter.ToInt16(data, 0);
                        break;
                    case DataTypeKind.UInt16:
                        common_value = BitConverter.ToUInt16(data, 0);
                        break;
                    case DataTypeKind.Int32:
                        common_value = BitConverter.ToInt32(data, 0);
                        break;
                    case DataTypeKind.UInt32:
                        common_value = BitConverter.ToUInt32(data, 0);
                        break;
                    case DataTypeKind.Int64:
                        common_value = BitConverter.ToInt64(data, 0);
                        break;
                    case DataTypeKind.UInt64:
                        common_value = BitConverter.ToUInt64(data, 0);
                        break;
                    case DataTypeKind.Float:
                        common_value = BitConverter.ToSingle(data, 0);
                        break;
                    case DataTypeKind.Double:
                        common_value = BitConverter.ToDouble(data, 0);
                        break;
                }
            }

            // When the formula is empty, the decoded value is shown as it is.
            string formula = (string)value[5];

            if (formula == "")
            {
                // The format keeps at least one integer digit and up to ten decimals, drops
                // trailing zeros and adds no grouping: 2.50 shows as "2.5" and 0 as "0". The
                // decimal separator comes from the current culture.
                return common_value.ToString("#########0.##########");
            }

            try
            {
                // The formula refers to the decoded value as x, ignoring case. For example,
                // "x*0.1" with 1234 shows "123.4".
                NCalc.Expression exp = new NCalc.Expression(formula, EvaluateOptions.IgnoreCase);

                exp.Parameters["x"] = common_value;

                // A formula that fails to parse falls back to the decoded value.
                if (exp.HasErrors() == true)
                {
                    return common_value.ToString("#########0.##########");
                }

                object obj = exp.Evaluate();

                // Results that are not numeric, such as the boolean from a comparison, fall back
                // to the decoded value.
                if (!TextUtil.IsNumericType(obj))
                {
                    return common_value.ToString("#########0.##########");
                }

                double result = System.Convert.ToDouble(obj);

                // Infinite or NaN results, which a floating-point division by zero can give, are
                // shown as 0.
                if (double.IsInfinity(result)) result = 0.0;
                if (double.IsNaN(result)) result = 0.0;

                return result.ToString("#########0.##########");
            }
            catch
            {
                // Any exception during parsing or evaluation shows the decoded value instead.
                return common_value.ToString("#########0.##########");
            }
        }
        else
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 배열로 변환
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The conversion is one-way: returning DoNothing leaves every source value untouched.
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}

/// <summary>
/// Expects bindings in order: raw bytes, a little flag, a sign flag and newline-separated label
/// text. It produces one item per byte.
/// </summary>
public class LinesToItemsConverter : System.Windows.Data.IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 한개로 변환
    /// </summary>
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        string text;

        try
        {
            // The label text may not be bound yet, may be null, or may not be a string. In each
            // case no list is produced.
            if (value[3] == System.Windows.DependencyProperty.UnsetValue || value[3] == null)
            {
                return null;
            }

            // A value that is not a string fails this cast, and the catch below turns that into
            // null.
            text = (string)value[3];
        }
        catch
        {
            return null;
        }

        // Both flags must be boxed bools; otherwise no list is produced.
        if (value[0] is byte[] data && value[1] is bool && value[2] is bool)
        {
            bool little = (bool)value[1];
            bool sign = (bool)value[2];

            // 낮은 바이트부터 보여준다
            if (little && !sign)
            {
                data = data.Reverse().ToArray();
            }

            // StringSplitOptions.None keeps empty lines, so label n always stays aligned with byte
            // n.
            string[] labels = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            List<TextLineItem> data_list = new List<TextLineItem>();

            int byteIndex = 0;
            while (true)
            {
                if (byteIndex >= data.Length) break;

                // Show is true for any nonzero byte. Bytes beyond the last label get empty text,
                // and extra labels are ignored.
                data_list.Add(new TextLineItem()
                {
                    Show = data[byteIndex] != 0,
                    Text = byteIndex < labels.Length ? labels[byteIndex].Trim() : ""
                });

                byteIndex++;
            }

            return data_list;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 배열로 변환
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // One-way like the value converter; the sources are never written.
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}

/// <summary>
/// Takes the same four bindings as the line converter, but produces eight items per byte, most
/// significant bit first.
/// </summary>
public class BitsToItemsConverter : System.Windows.Data.IMultiValueConverter
{
    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 한개로 변환
    /// </summary>
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        string text;

        try
        {
            // Unset, null or non-string label text yields null, just as in the line converter.
            if (value[3] == System.Windows.DependencyProperty.UnsetValue || value[3] == null)
            {
                return null;
            }

            text = (string)value[3];
        }
        catch
        {
            return null;
        }

        if (value[0] is byte[] data && value[1] is bool && value[2] is bool)
        {
            bool little = (bool)value[1];
            bool sign = (bool)value[2];

            // 낮은 바이트부터 보여준다
            if (little && !sign)
            {
                data = data.Reverse().ToArray();
            }

            string[] labels = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            List<BitItem> data_list = new List<BitItem>();

            int byteIndex = 0;
            while (true)
            {
                if (byteIndex >= data.Length) break;

                int bitIndex = 0;
                while (true)
                {
                    if (bitIndex >= 8) break;

                    // A byte of 0xA0 yields Show values true, false, true, then five falses.
                    // Separate marks the eighth item of every byte except the last one, and labels
                    // are indexed by byteIndex*8+bitIndex, so the ninth line labels the top bit of
                    // the second byte.
                    data_list.Add(new BitItem()
                    {
                        Show = (data[byteIndex] & (byte)(0x80 >> bitIndex)) != 0,
                        Separate = bitIndex == 7 && byteIndex != data.Length - 1,
                        Text = byteIndex * 8 + bitIndex < labels.Length ? labels[byteIndex * 8 + bitIndex].Trim() : ""
                    });

                    bitIndex++;
                }

                byteIndex++;
            }

            return data_list;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// IMultiValueConverter
    /// 멀티바인딩 값을 배열로 변환
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // One-way; the sources are left untouched.
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
#endregion
