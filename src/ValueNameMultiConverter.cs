/*
 * WPF binding converters that turn received-data type settings and raw byte values into display
 * text, flags and visibility. ValueNameMultiConverter takes a five-part multi-binding, rebuilds an
 * unsigned integer from the bytes and returns the name of the first value-name entry that equals
 * it. DataTypeToBoolConverter and DataTypeToVisibilityConverter share one rule table, chosen by a
 * numeric ConverterParameter; one returns bool, the other Visibility. The ContentSelection pair
 * makes the same split over a content object's SelectItem. No ConvertBack writes a value back to
 * the source.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Net.Sockets;
using publicType;
using System.Security.Cryptography;
using System.Management;
public class 
ValueNameMultiConverter : IMultiValueConverter
{
    
/// <summary>
/// Expects the bindings in a fixed order: bytes, data type as int, reverse flag, valid flag, then
/// the value-name collection; a wrong type in any slot throws on the cast.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
byte[] data;
// A null byte array gives an empty label before any other slot is read.
int dataType; if (value[0] == null) return "";
data = (byte[])value[0];
        dataType = (int)value[1];
        bool reverseBit = (bool)value[2];
        bool validBit = (bool)value[3];

        NotifyingObservableCollection<ValueNameClass> valueNames = value[4] as NotifyingObservableCollection<ValueNameClass>;
        if (valueNames == null) return "";

        // Reversal needs both flags; reverse true with valid false keeps the received order.
        if (reverseBit == true && validBit == true)
        {
            data = data.Reverse().ToArray();
        }
        // Int24 data gets one zero byte appended so three bytes read as a four-byte value.
        if (dataType == (int)RecvDataConvertTypeDef.Int24)
            data = data.Concat(new byte[1]).ToArray();
        // Padding with eight zeros lets short arrays be read as a UInt64; only the first eight
        // bytes count. On a little-endian machine, bytes {0x02, 0x01} read as 0x0102, which is
        // 258.
        UInt64 currentValue = BitConverter.ToUInt64(data.Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }).ToArray(), 0);

        foreach (var item in valueNames)
        {
            // Only the item's value is narrowed to the data type's width; currentValue keeps every
            // byte received. For example, with Int, an item value of 0x1FF becomes 0xFF.
            UInt64 itemValue = item.Value;
            // A data type outside these five ends the search with an empty label on the first
            // entry; an empty collection reaches the final return instead.
            if (dataType == (int)RecvDataConvertTypeDef.Int)
                itemValue = (byte)itemValue;
            else if (dataType == (int)RecvDataConvertTypeDef.Int16)
                itemValue = (UInt16)itemValue;
            else if (dataType == (int)RecvDataConvertTypeDef.Int24)
                itemValue = (UInt32)itemValue & 0xFFFFFF;
            else if (dataType == (int)RecvDataConvertTypeDef.Int32)
                itemValue = (UInt32)itemValue;
            else if (dataType != (int)RecvDataConvertTypeDef.UInt32)
                return "";

            // The first matching entry wins, so duplicate values show the earlier name.
            if (currentValue == itemValue)
            {
                return item.Name;
            }
        }
        return "";
    }

    /// <summary>
    /// Returns one DoNothing per source, so edits never flow back.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
public class 
DataTypeToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int rule = 0;
        if (value == null) return false;
        if (parameter == null) return false;

        // A parameter that does not parse leaves rule at 0, which matches no case and falls
        // through to false.
        Int32.TryParse(parameter.ToString(), out rule);
        var data = (RecvDataConvertTypeDef)value;

        if (rule == 1) return false;
        if (rule == 2) return true;
        // Rule 3 is rule 8 plus Fifo; rule 9 is Fifo alone.
        if (rule == 3) return data == RecvDataConvertTypeDef.Int || data == RecvDataConvertTypeDef.UInt || data == RecvDataConvertTypeDef.Float ||
            data == RecvDataConvertTypeDef.Double || data == RecvDataConvertTypeDef.BCD || data == RecvDataConvertTypeDef.Fifo;
        if (rule == 4) return data == RecvDataConvertTypeDef.ByteIndicator;
        if (rule == 5) return data == RecvDataConvertTypeDef.BitIndicator;
        // Rule 6 compares the enum's integer value, so it matches whichever member is 0.
        if (rule == 6) return (int)data == 0;
        if (rule == 7) return data == RecvDataConvertTypeDef.Enum;
        if (rule == 8) return data == RecvDataConvertTypeDef.Int || data == RecvDataConvertTypeDef.UInt || data == RecvDataConvertTypeDef.Float ||
            data == RecvDataConvertTypeDef.Double || data == RecvDataConvertTypeDef.BCD;
        if (rule == 9) return data == RecvDataConvertTypeDef.Fifo;

        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
public class 
DataTypeToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Same rule table as DataTypeToBoolConverter, with Visible for true and Collapsed for
        // false.
        int rule = 0; 
        if (value == null) return Visibility.Collapsed;
        if (parameter == null) return Visibility.Collapsed;

        // An unparsable parameter leaves rule at 0 and ends at Collapsed.
        Int32.TryParse(parameter.ToString(), out rule);
        var data = (RecvDataConvertTypeDef)value;
        
        if (rule == 1) return Visibility.Collapsed;
        if (rule == 2) return Visibility.Visible;
        if (rule == 3) return data == RecvDataConvertTypeDef.Int || data == RecvDataConvertTypeDef.UInt || data == RecvDataConvertTypeDef.Float ||
            data == RecvDataConvertTypeDef.Double || data == RecvDataConvertTypeDef.BCD || data == RecvDataConvertTypeDef.Fifo ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 4) return data == RecvDataConvertTypeDef.ByteIndicator ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 5) return data == RecvDataConvertTypeDef.BitIndicator ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 6) return (int)data == 0 ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 7) return data == RecvDataConvertTypeDef.Enum ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 8) return data == RecvDataConvertTypeDef.Int || data == RecvDataConvertTypeDef.UInt || data == RecvDataConvertTypeDef.Float ||
            data == RecvDataConvertTypeDef.Double || data == RecvDataConvertTypeDef.BCD ? Visibility.Visible : Visibility.Collapsed;
        if (rule == 9) return data == RecvDataConvertTypeDef.Fifo ? Visibility.Visible : Visibility.Collapsed;

        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
public class 
ContentSelectionToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything that is not a RecvContentDataConvertL3, including null, gives false.
        RecvContentDataConvertL3 valueObj = value as RecvContentDataConvertL3;
        if (valueObj == null) return false;
        // SelectItem is compared by its integer value; only 0 gives false.
        if((int)valueObj.SelectItem == 0) return false;
        return true;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
public class 
ContentSelectionToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Visibility twin of ContentSelectionToBoolConverter: null or another type collapses, as
        // does a SelectItem of 0.
        RecvContentDataConvertL3 valueObj = value as RecvContentDataConvertL3;
        if (valueObj == null) return Visibility.Collapsed;
        if ((int)valueObj.SelectItem == 0) return Visibility.Collapsed;
        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
public class
HexNumberVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must unbox as RecvHexFieldTypeDef; only the Nummber member is visible.
        if ((RecvHexFieldTypeDef)value == RecvHexFieldTypeDef.Nummber)
            return Visibility.Visible;
        
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return DependencyProperty.UnsetValue;
    }
}
