/*
 * WPF binding converters for showing received data. ByteArrayValueConverter turns a byte array
 * into the matching name from a value-name list. The others map a selection or field type to a
 * bool or a Visibility, compare a value with the converter parameter, and convert between text and
 * an int that is at least 1.
 */
using System;
using System.Linq;
using System.Windows.Data;
using publicType;

public class ByteArrayValueConverter : IMultiValueConverter {
    public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // Bindings are expected in this order: byte array, width in bytes, two endian flags,
        // value-name list.
        if (value[0] == null) return "";
        byte[] b = (byte[])value[0];
        int bitWidth = (int)value[1];
        bool isLittleEndian = (bool)value[2];
        bool isBigEndian = (bool)value[3];
        // The bytes are reversed only when both flags are true.
        if (isLittleEndian && isBigEndian) {
            b = b.Reverse().ToArray();
        }
        NotifyingObservableCollection<ValueNameClass> valueNames = value[4] as NotifyingObservableCollection<ValueNameClass>;
        if (valueNames != null) {
            // A 3-byte value gets one zero byte appended before decoding.
            if (bitWidth == 3) {
                b = b.Concat(new byte[1]).ToArray();
            }
            // Eight zero bytes are appended so that ToUInt64 always has at least 8 bytes. It uses
            // the platform byte order, so on little-endian hardware {0x34, 0x12} decodes to
            // 0x1234. Bytes past the eighth are ignored.
            ulong receivedValue = BitConverter.ToUInt64(b.Concat(new byte[8]).ToArray(), 0);
            foreach (ValueNameClass nameClass in valueNames) {
                ulong valueCode = nameClass.Value;
                // Each listed value is cut to the field width before comparing. For width 3,
                // 0x01ABCDEF becomes 0xABCDEF. Widths 5 to 7 give an empty string, and any other
                // width compares the full 64-bit value.
                switch (bitWidth) {
                case 1:
                    valueCode = (byte)valueCode;
                    break;
                case 2:
                    valueCode = (ushort)valueCode;
                    break;
                case 3:
                    valueCode = (uint)valueCode & 0xFFFFFF;
                    break;
                case 4:
                    valueCode = (uint)valueCode;
                    break;
                case 5:
                case 6:
                case 7:
                    return "";
                }
                if (valueCode == receivedValue) {
                    return nameClass.Name;
                }
            }
            // A dash means a list was given but no entry matched.
            return "-";
        }
        else return "";
    }
    /// <summary>
    /// One-way only: editing never writes back to the sources.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}

/// <summary>
/// Returns false when the value is not a RecvContentDataConvertL3 or its SelectItem is None, and
/// true for any other selection.
/// </summary>
public class RecvSelectItemConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        RecvContentDataConvertL3 recvValue = value as RecvContentDataConvertL3;
        if (recvValue == null) return false;

        switch (recvValue.SelectItem) {
        case RecvDataConvertTypeDef.None:
            return false;
        default:
            return true;
        }
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return System.Windows.DependencyProperty.UnsetValue;
    }
}

/// <summary>
/// Visible only when a conversion type other than None is selected; otherwise, or for any other
/// value type, Collapsed.
/// </summary>
public class SelectItemVisibilityConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        RecvContentDataConvertL3 recvValue = value as RecvContentDataConvertL3;
        if (recvValue == null) return System.Windows.Visibility.Collapsed;

        if (recvValue.SelectItem != RecvDataConvertTypeDef.None) {
            return System.Windows.Visibility.Visible;
        }
        return System.Windows.Visibility.Collapsed;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return System.Windows.DependencyProperty.UnsetValue;
    }
}
public class NumberVisibilityConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // The value is cast directly, so the binding must supply a RecvHexFieldTypeDef.
        if ((RecvHexFieldTypeDef)value == RecvHexFieldTypeDef.Nummber) {
            return System.Windows.Visibility.Visible;
        };
        return System.Windows.Visibility.Collapsed;
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return System.Windows.DependencyProperty.UnsetValue;
    }
}

public class EqualityNullableConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // A null value gives a null bool?, not false.
        return value==null? default(bool?) : value.Equals(parameter);
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        // Only a true value writes the parameter back; false does nothing, so a cleared control
        // leaves the source as it is.
        return ((bool)value == true) ? parameter : System.Windows.Data.Binding.DoNothing;
    }
}
public class StringIntConverter : System.Windows.Data.IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        return value.ToString();
    }

    /// <summary>
    /// Text that cannot be parsed, or a number below 1, gives 1: "abc" or "0" becomes 1, and "12"
    /// stays 12.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
        string valString = value.ToString();
        int ret = 1;
        try {
            ret = System.Convert.ToInt32(valString);
        }
        catch {
            ret = 1;
        }

        if (ret < 1) {
            ret = 1;
        }
        return ret;
    }
}
