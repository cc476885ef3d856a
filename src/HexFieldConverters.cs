/*
 * WPF value converters that turn a field's raw byte array into hex text, an unsigned integer or a
 * packed-BCD number, and back again, plus one that turns text into a border width. The byte
 * converters take a publicType.HexFieldContentL2 as the converter parameter and read its byte
 * order from it: the field counts as big-endian only when HasBigEndian and IsBigEndian are both
 * true. In each Convert/ConvertBack pair the reversal steps mirror each other, so a value keeps
 * its byte order on a round trip. The numeric converters also use CntLimit as the field's byte
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Shows the bytes as one hex string with the most significant byte first.
/// </summary>
public class HexBytesConverter : IValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;

        byte[] bytes;

        if (value is null)
        {
            return 0;
        }
        else if (model.HasBigEndian == false || model.IsBigEndian == false)
        {
            // Non-big-endian bytes are stored low byte first, so they are reversed for display;
            // {0x01,0x02} becomes "0201".
            bytes = ((byte[])value).Reverse().ToArray();
        }
        else
        {
            bytes = (byte[])value;
        }

        // BitConverter.ToString gives "02-01", and removing the dashes leaves plain pairs of hex
        // digits.
        return BitConverter.ToString(bytes).Replace("-", "");

    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;
        string hex = value as string;

        if (value is null)
        {
            return null;
        }

        // Convert hex string to byte array
        List<byte> bytes = new List<byte>();
        // Reads two hex digits per byte, so "0201" gives {0x02,0x01}.
        for (int i = 0; i < hex.Length; i += 2)
        {
            string bytestr = hex.Substring(i, 2);
            bytes.Add(System.Convert.ToByte(bytestr, 16));
        }

        if (model.HasBigEndian == true && model.IsBigEndian == true)
        {
            return bytes.ToArray();
        }
        else
        {
            // Undoes the display reversal in Convert, so a non-big-endian field gets back its
            // low-byte-first order.
            return bytes.ToArray().Reverse().ToArray();
        }
    }


}
/// <summary>
/// Shows the bytes as an unsigned integer whose width comes from CntLimit.
/// </summary>
public class HexNumberConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;

        if (value is null)
        {
            return 0;
        }

        UInt64 intvalue = 0;

        DataTypeKind selectedtype ;
        // Lengths 5 to 7 and any other unlisted length show 0. Length 3 is read as a UInt32 after
        // padding.
        switch (model.CntLimit)
        {
            case 1:
                selectedtype = DataTypeKind.Byte;
                break;
            case 3:
                selectedtype = DataTypeKind.UInt32;
                break;
            case 2:
                selectedtype = DataTypeKind.UInt16;
                break;
            case 4:
                selectedtype = DataTypeKind.UInt32;
                break;
            case 5:
            case 6:
            case 7:
                return 0;
            case 8:
                selectedtype = DataTypeKind.UInt64;
                break;
            default:
                return 0;
        }
        byte[] data;

        if (model.HasBigEndian == true && model.IsBigEndian == true)
        {
            // Big-endian data is reversed to low byte first, the order the BitConverter reads
            // below expect on little-endian hosts.
            data = ((byte[])value).Reverse().ToArray();
        }
        else
        {
            data = (byte[])value;
        }

        if (model.CntLimit == 3)
        {
            // Appends a zero high byte so a 3-byte field fills the 4 bytes ToUInt32 reads. For
            // example, {0x01,0x02,0x03} becomes 0x030201, which is 197121.
            data = data.Concat(new byte[1]).ToArray();
        }
        switch (selectedtype)
        {
            case DataTypeKind.Byte:
                intvalue = data[0];
                break;
            case DataTypeKind.UInt16:
                intvalue = BitConverter.ToUInt16(data, 0);
                break;
            case DataTypeKind.UInt32:
                intvalue = BitConverter.ToUInt32(data, 0);
                break;
            case DataTypeKind.UInt64:
                intvalue = BitConverter.ToUInt64(data, 0);
                break;
            case DataTypeKind.Int16:
            case DataTypeKind.Int32:
            case DataTypeKind.Int64:
                return 0;
            default:            
                break;
        }

        return intvalue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;

        if (value is null)
        {
            return model.HexData;
        }

        // This unboxing cast succeeds only if the bound value is a boxed UInt64.
        UInt64 tgvalue = (UInt64)value;

        DataTypeKind selectedtype;

        switch (model.CntLimit)
        {
            case 1:
                selectedtype = DataTypeKind.Byte;
                break;
            case 3:
                selectedtype = DataTypeKind.UInt32;
                break;
            case 2:
                selectedtype = DataTypeKind.UInt16;
                break;
            case 4:
                selectedtype = DataTypeKind.UInt32;
                break;
            case 8:
                selectedtype = DataTypeKind.UInt64;
                break;
            default:
                // Unsupported lengths leave the field's current bytes unchanged.
                return model.HexData;
        }

        byte[] data;

        switch (selectedtype)
        {
            case DataTypeKind.Byte:
                return new byte[] { (byte)tgvalue };
            case DataTypeKind.UInt16:
                // The narrowing casts drop the high bits, so 0x1FFFF written to a 2-byte field
                // keeps 0xFFFF.
                data = BitConverter.GetBytes((UInt16)tgvalue);
                break;
            case DataTypeKind.UInt32:
                data = BitConverter.GetBytes((UInt32)tgvalue);
                break;
            case DataTypeKind.UInt64:
                data = BitConverter.GetBytes((UInt64)tgvalue);
                break;
            default:
                return model.HexData;
        }
        if (model.CntLimit == 3)
        {
            // GetBytes yields 4 bytes for a UInt32, and the first three are the low three on
            // little-endian hosts.
            data = data.Take(3).ToArray();
        }

        if (model.HasBigEndian == true && model.IsBigEndian == true)
        {
            return data.Reverse().ToArray();
        }

        return data;
    }
}

/// <summary>
/// Shows packed BCD bytes as a decimal number, with two digits per byte.
/// </summary>
public class BcdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;

        UInt64 result = 0;
        byte[] bytes;

        if (value is null)
        {
            return 0;
        }
        else if (model ==  null)
        {
            return 0;
        }
        else if (model.HasBigEndian == true && model.IsBigEndian == true)
        {
            // The digits come from model.HexData; the bound value is only checked for null.
            bytes = model.HexData;
        }
        else
        {
            bytes = model.HexData.Reverse().ToArray();
        }


        result = 0;
        int cnt = 0;

        while (cnt < bytes.Length)
        {
            byte packed = bytes[cnt];
            result *= 10; //BCD10
            byte high = (byte)(packed >> 4);
            // A nibble above 9 is not a decimal digit, so it is clamped to 9.
            if (high > 9)
            {
                high = 9;
            }

            byte low = (byte)(packed & 0x0F);
            if (low > 9)
            {
                low = 9;
            }

            // Together with the multiply above, this adds two digits per byte. For {0x12,0x34}:
            // 10*(0+1)+2 gives 12, then 12 times 10 is 120, and 10*(120+3)+4 gives 1234.
            result = 10 * (result + high) + low;

            cnt++;
        }

        return (double)result;

    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        publicType.HexFieldContentL2 model = parameter as publicType.HexFieldContentL2;

        if (model == null)
        {
            return Binding.DoNothing;
        }
        if (value is null)
        {
            return Binding.DoNothing;
        }
        // This cast needs a boxed double. A negative input is clamped to 0 before it is converted
        // to UInt64.
        if ((double)value < 0.0) // < zero
        {
            value = 0;
        }

        // Convert.ToUInt64 rounds a fractional double to the nearest whole number.
        UInt64 number = System.Convert.ToUInt64(value);

        // The largest value that fits in CntLimit bytes of two digits each; 2 bytes allow 9999,
        // and anything larger is clamped to it.
        UInt64 maxValue = (UInt64)Math.Pow(10, model.CntLimit * 2) - 1;
        if (number > maxValue)
        {
            number = maxValue;
        }

        byte[] packed = new byte[model.CntLimit];
        int cnt = model.CntLimit - 1;

        // Fills the array from its last byte backwards, taking two decimal digits each time. For
        // 1234 with 2 bytes, index 1 gets 0x34 and index 0 gets 0x12.
        while (cnt >= 0)
        {
            byte remainder = (byte)(number % 100);
            number /= 100;

            packed[cnt] = (byte)(((remainder / 10) << 4) | (remainder % 10));
            cnt--;
        }

        // Packed bytes are built most significant first. Mirrors Convert: they are reversed
        // unless the field is big-endian.
        if (model.HasBigEndian == false || model.IsBigEndian == false)
        {
            packed = packed.Reverse().ToArray();
        }

        return packed;



    }
}


/// <summary>
/// Gives a 1-unit border for a non-empty string and no border for null or empty.
/// </summary>
public class ThicknessConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if(value is null)
        {
            return new Thickness(0.0, 0.0, 0.0, 0.0);
        }
        else if((string)value != "")
        {
            return new Thickness(1.0, 1.0, 1.0, 1.0);
        }
        else
        {
            return new Thickness(0.0, 0.0, 0.0, 0.0);
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The converter only works one way; returning UnsetValue means nothing is written back to
        // the source.
        return System.Windows.DependencyProperty.UnsetValue;
    }
}
