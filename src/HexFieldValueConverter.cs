/*
 * Converts between a field's raw byte array and a double for WPF binding, reading the field's
 * layout from the HexFieldContentL2 passed as the binding parameter. Both directions pick a
 * DataTypeKind from the selected control type and the byte count CntLimit. They then widen a
 * 3-byte field to four bytes or trim it back to three, and honour IsBigEndian only when
 * HasBigEndian is also set. Convert decodes bytes through BitConverter, while ConvertBack clamps
 * the number to the chosen type's range and builds new bytes. Where a field can't be encoded,
 * ConvertBack falls back to the field's current HexData.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using publicType;

public class HexFieldValueConverter : IValueConverter
{
    // WPF에서 값을 변경했을 때(데이터 -> 컨트롤) 호출
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null source yields a boxed int 0, as do the other early exits, while the switch
        // default returns the double 0.
        if (value == null) return 0;
        HexFieldContentL2 field = parameter as HexFieldContentL2;

        byte[] bytes;
        DataTypeKind type = DataTypeKind.SByte;

        double result = 0;

        // SelectItem decides signedness and whether CntLimit matters; Float and Double ignore
        // CntLimit, so the array must then hold at least 4 or 8 bytes for BitConverter to read.
        var ctrType = field.CreateControl.SelectItem;

        switch (ctrType)
        {
            case CreateControlTypeDef.None:
                return 0;
            case CreateControlTypeDef.Int:
                // Widths other than 1, 2, 3, 4 and 8 give 0 instead of a partial read; width 3
                // borrows Int32 and is padded to four bytes below.
                if (field.CntLimit == 1)
                    type = DataTypeKind.SByte;
                else if (field.CntLimit == 2)
                    type = DataTypeKind.Int16;
                else if (field.CntLimit == 3)
                    type = DataTypeKind.Int32;
                else if (field.CntLimit == 4)
                    type = DataTypeKind.Int32;
                else if (field.CntLimit == 8)
                    type = DataTypeKind.Int64;
                else
                    return 0;
                break;
            case CreateControlTypeDef.UInt:
                if (field.CntLimit == 1)
                    type = DataTypeKind.Byte;
                else if (field.CntLimit == 2)
                    type = DataTypeKind.UInt16;
                else if (field.CntLimit == 3)
                    type = DataTypeKind.UInt32;
                else if (field.CntLimit == 4)
                    type = DataTypeKind.UInt32;
                else if (field.CntLimit == 8)
                    type = DataTypeKind.UInt64;
                else
                    return 0;
                break;
            case CreateControlTypeDef.Float:
                type = DataTypeKind.Float;
                break;
            case CreateControlTypeDef.Double:
                type = DataTypeKind.Double;
                break;
            default:
                return result;
        }

        // Reversing a big-endian field puts the least significant byte at index 0, the order
        // BitConverter reads on a little-endian machine, so the padding below lands at the high
        // end.
        if (field.HasBigEndian && field.IsBigEndian)
            bytes = ((byte[])value).Reverse().ToArray();
        else
            bytes = (byte[])value;

        // Three bytes is the only width shorter than its BitConverter type, so one byte is
        // appended; unsigned fields always get 0x00.
        if (field.CntLimit == 3)
        {
            if (ctrType == CreateControlTypeDef.UInt)
            {
                bytes = bytes.Concat(new byte[] { 0x00 }).ToArray();
            }
            else if (ctrType == CreateControlTypeDef.Int)
            {
                // bytes[2] is the top byte of the 24-bit value, and its high bit decides the sign
                // extension. Example: {0x00,0x00,0x80} becomes {0x00,0x00,0x80,0xFF} and reads as
                // -8388608, while {0xFF,0xFF,0x7F} gets 0x00 and reads as 8388607.
                if ((bytes[2] & 0x80) != 0) // 음수
                    bytes = bytes.Concat(new byte[] { 0xFF }).ToArray();
                else
                    bytes = bytes.Concat(new byte[] { 0x00 }).ToArray();
            }
        }

        switch (type)
        {
            case DataTypeKind.SByte:
                // One-byte types read only bytes[0]; the sbyte cast turns 0xFF into -1 before
                // widening to double.
                result = (sbyte)bytes[0];
                break;
            case DataTypeKind.Byte:
                result = bytes[0];
                break;
            case DataTypeKind.Int16:
                result = BitConverter.ToInt16(bytes, 0);
                break;
            case DataTypeKind.UInt16:
                result = BitConverter.ToUInt16(bytes, 0);
                break;
            case DataTypeKind.Int32:
                result = BitConverter.ToInt32(bytes, 0);
                break;
            case DataTypeKind.UInt32:
                result = BitConverter.ToUInt32(bytes, 0);
                break;
            case DataTypeKind.Int64:
                result = BitConverter.ToInt64(bytes, 0);
                break;
            case DataTypeKind.UInt64:
                result = BitConverter.ToUInt64(bytes, 0);
                break;
            case DataTypeKind.Float:
                result = BitConverter.ToSingle(bytes, 0);
                break;
            case DataTypeKind.Double:
                result = BitConverter.ToDouble(bytes, 0);
                break;
            default:
                break;
        }
        // Every width comes back as a double, so Int64 and UInt64 values above 2^53 lose their
        // lowest bits.
        return result;
    }

    // WPF에서 값을 변경했을 때(컨트롤 -> 데이터) 호출
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        HexFieldContentL2 field = parameter as HexFieldContentL2;
        // A null from the control leaves the data unchanged by handing back the field's current
        // HexData.
        if (value == null)
            return field.HexData;

        double dValue;
        byte[] result = new byte[1];

        // Unboxing requires value to be a boxed double; the type selection below mirrors Convert
        // so both directions agree on width and signedness.
        dValue = (double)value;

        DataTypeKind type = DataTypeKind.SByte;
        switch (field.CreateControl.SelectItem)
        {
            case CreateControlTypeDef.None:
                return field.HexData;
            case CreateControlTypeDef.Int:
                if (field.CntLimit == 1)
                    type = DataTypeKind.SByte;
                else if (field.CntLimit == 2)
                    type = DataTypeKind.Int16;
                else if (field.CntLimit == 3)
                    type = DataTypeKind.Int32;
                else if (field.CntLimit == 4)
                    type = DataTypeKind.Int32;
                else if (field.CntLimit == 8)
                    type = DataTypeKind.Int64;
                else
                    return field.HexData;
                break;
            case CreateControlTypeDef.UInt:
                if (field.CntLimit == 1)
                    type = DataTypeKind.Byte;
                else if (field.CntLimit == 2)
                    type = DataTypeKind.UInt16;
                else if (field.CntLimit == 3)
                    type = DataTypeKind.UInt32;
                else if (field.CntLimit == 4)
                    type = DataTypeKind.UInt32;
                else if (field.CntLimit == 8)
                    type = DataTypeKind.UInt64;
                else
                    return field.HexData;
                break;
            case CreateControlTypeDef.Float:
                type = DataTypeKind.Float;
                break;
            case CreateControlTypeDef.Double:
                type = DataTypeKind.Double;
                break;
            default:
                return field.HexData;
        }

        // A 3-byte field holds 24 bits, so its value is clamped to that range before the 4-byte
        // result is cut to three bytes below.
        if (field.CntLimit == 3 && type == DataTypeKind.Int32)
            dValue = Math.Max(-0x800000, Math.Min(0x7FFFFF, dValue));
        else if (field.CntLimit == 3 && type == DataTypeKind.UInt32)
            dValue = Math.Max(0, Math.Min(0xFFFFFF, dValue));

        // Each case clamps to its type's range before converting, so an out-of-range entry
        // saturates instead of wrapping: 300 in a one-byte UInt field gives 0xFF. System.Convert
        // rounds halves to even, so 2.5 stores 2 and 3.5 stores 4.
        switch (type)
        {
            case DataTypeKind.SByte:
                if (dValue > sbyte.MaxValue)
                    return new byte[] { (byte)sbyte.MaxValue };
                if (dValue < sbyte.MinValue)
                    return new byte[] { unchecked((byte)sbyte.MinValue) };
                // The 1-byte signed case returns the sbyte's two's-complement byte before the
                // 3-byte and endian steps, which one byte does not need.
                return new byte[] { (byte)(System.Convert.ToSByte(dValue)) };
            case DataTypeKind.Byte:
                if (dValue > byte.MaxValue)
                    return new byte[] { byte.MaxValue };
                // A negative entry in an unsigned one-byte field becomes a single zero byte.
                if (dValue < 0)
                    return new byte[1];
                return new byte[] { System.Convert.ToByte(dValue) };
            case DataTypeKind.Int16:
                if (dValue > Int16.MaxValue)
                    result = BitConverter.GetBytes(Int16.MaxValue);
                else if (dValue < Int16.MinValue)
                    result = BitConverter.GetBytes(Int16.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToInt16(dValue));
                break;
            case DataTypeKind.UInt16:
                if (dValue > UInt16.MaxValue)
                    result = BitConverter.GetBytes(UInt16.MaxValue);
                else if (dValue < 0)
                    result = BitConverter.GetBytes(UInt16.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToUInt16(dValue));
                break;
            case DataTypeKind.Int32:
                if (dValue > Int32.MaxValue)
                    result = BitConverter.GetBytes(Int32.MaxValue);
                else if (dValue < Int32.MinValue)
                    result = BitConverter.GetBytes(Int32.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToInt32(dValue));
                break;
            case DataTypeKind.UInt32:
                if (dValue > UInt32.MaxValue)
                    result = BitConverter.GetBytes(UInt32.MaxValue);
                else if (dValue < 0)
                    result = BitConverter.GetBytes(UInt32.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToUInt32(dValue));
                break;
            case DataTypeKind.Int64:
                if (dValue > Int64.MaxValue)
                    result = BitConverter.GetBytes(Int64.MaxValue);
                else if (dValue < Int64.MinValue)
                    result = BitConverter.GetBytes(Int64.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToInt64(dValue));
                break;
            case DataTypeKind.UInt64:
                if (dValue > UInt64.MaxValue)
                    result = BitConverter.GetBytes(UInt64.MaxValue);
                else if (dValue < 0)
                    result = BitConverter.GetBytes(UInt64.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToUInt64(dValue));
                break;
            case DataTypeKind.Float:
                // Float is clamped to plus or minus Single.MaxValue, and Convert.ToSingle then
                // rounds to the nearest float.
                if (dValue > Single.MaxValue)
                    result = BitConverter.GetBytes(Single.MaxValue);
                else if (dValue < Single.MinValue)
                    result = BitConverter.GetBytes(Single.MinValue);
                else
                    result = BitConverter.GetBytes(System.Convert.ToSingle(dValue));
                break;
            case DataTypeKind.Double:
                // Double needs no clamp because dValue already is one, and NaN and infinities are
                // encoded as they are.
                result = BitConverter.GetBytes(System.Convert.ToDouble(dValue));
                break;
            default:
                return field.HexData;
        }

        // Take(3) keeps the low three bytes of the little-endian Int32 or UInt32 result, which the
        // 24-bit clamp above guarantees hold the whole value. Example: -1 gives FF FF FF FF,
        // trimmed to FF FF FF, which Convert sign-extends back to -1.
        if (field.CntLimit == 3)
            result = result.Take(3).ToArray();

        // Reversal comes after trimming; in the other order Take(3) would keep the three high
        // bytes and drop the lowest one.
        if (field.HasBigEndian && field.IsBigEndian)
            result = result.Reverse().ToArray();

        return result;
    }
}
