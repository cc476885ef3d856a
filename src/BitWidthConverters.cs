/*
 * Formats a register's width and 32-bit value for WPF bindings. One multi-converter turns the pair
 * into hex text sized to the width, and parses edited hex back into the value. Another builds a
 * label from the size and set bits, and a single-value converter blanks a marker string. Both
 * multi-converters expect the width binding first and the bits binding second, and neither writes
 * the width back.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Drawing;

public class NumberFormatMultiConverter : IMultiValueConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        byte width=0;
        uint bits=0;
        byte lowByte=0;
        string returnModeValue = "";
        // If either binding is still unset, the result is empty text. The casts below unbox, so
        // value[0] must be a boxed byte and value[1] a boxed uint.
        if (value[0] != DependencyProperty.UnsetValue && value[1] != DependencyProperty.UnsetValue)
        {
            width = (byte)value[0];
            bits = (uint)value[1];

            // Widths 4 to 8 show two digits of the low byte, 16 shows four digits and 32 shows
            // eight; any other width gives empty text. For example, width 16 with bits 0x12345
            // gives "0x2345".
            if (width >= 4 && width <= 8)
            {
                lowByte = (byte)bits;
                returnModeValue = string.Format("0x{0:X2}", lowByte);
            }
            else if (width == 16)
            {

                returnModeValue = string.Format("0x{0:X4}", (ushort)bits);
            }
            else if (width == 32)
            {
                returnModeValue = string.Format("0x{0:X8}", bits);
            }

            return returnModeValue;
        }


        return returnModeValue;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
        string hexText = null;
        uint returnValue = 0;

        if (value != null && (string)value != "")
        {

            // Strips a leading "0b" or "0x"; the rest is parsed as hex.
            hexText = Regex.Replace((string)value, "^0[bx]", "");
            // Keeps the first eight digits, the most a uint holds, so "0x123456789" parses as
            // 0x12345678.
            if (hexText.Length > 8)
            {

                hexText = hexText.Substring(0, 8);
            }
        }


        // Null or empty text makes ToUInt32 return 0; unparsable text is caught and writes nothing
        // back, so the register value is kept.
        try
        {
            returnValue = System.Convert.ToUInt32(hexText, 16);
            // Index 0 is the width, which is left untouched; index 1 receives the parsed bits.
            return new object[] { Binding.DoNothing, returnValue };
        }
        catch
        {
            return new object[] { Binding.DoNothing, Binding.DoNothing };
        }

        
    }
}





public class StringPresenceConverter : IValueConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != null)
        {

            // The "<UnSet>" marker and null both show as empty text.
            return (string)value == "<UnSet>" ? "" : (string)value;
        }
        return "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {

        return DependencyProperty.UnsetValue;
    }
}
public class BitFlagLabelConverter : IMultiValueConverter
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        byte width = 0;
        uint bits = 0;
        string returnValue = "";


        if (value[0] != DependencyProperty.UnsetValue && value[1] != DependencyProperty.UnsetValue)
        {
            width = (byte)value[0];
            bits = (uint)value[1];
            returnValue = "Size: " + width.ToString();

            // Appends set bits from highest to lowest, and 1L keeps the bit 31 mask positive. For
            // example, width 8 with bits 0x05 gives "Size: 8, Bit2, Bit0".
            for (int i = 31; i >= 0; i--)
            {

                if ((bits & (1L<<i)) != 0)
                {
                    returnValue = returnValue + ", ";
                    if (i == 0)
                    {
                        returnValue = returnValue + "Bit0";
                    }
                    else if (i == 1)
                    {
                        returnValue = returnValue + "Bit1";
                    }
                    else
                    {
                        returnValue = returnValue + "Bit" + i.ToString();
                    }
                }

            }

        }

        return returnValue;
    }



    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {



        // The label is display-only, so edits write back to neither source.
        return new object[] { Binding.DoNothing, Binding.DoNothing };

    }


}
