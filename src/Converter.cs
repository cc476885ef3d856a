/*
 * Holds stateless WPF binding converters that turn byte arrays, numbers, enums, flags and booleans
 * into display text or control settings, and in some cases turn text back. Most of them route
 * their framework calls through small static helpers that add no logic of their own. Multi-value
 * converters expect index 0 to be a bit width and index 1 to be the value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
/// <summary>
/// Converts between a byte array and hex text.
/// </summary>
public class ByteArrayToHexConverter : IValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        string text = "";
        if (value != null)
        {
            // BitConverter.ToString returns uppercase pairs joined by dashes, for example {0x0A,
            // 0xFF} gives "0A-FF", and the replacement then changes that text. A value that is not
            // a byte[] throws here.
            text = ReplaceText(ToHexString((Byte[])value), Module.dn<string>(299762833), Module.dp<string>(-975379500));
        }
        return text;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            // A null input gives an empty array rather than an error.
            return new Byte[0];
        }
        string text = RegexReplace((string)value, Module.dn<string>(-514784280), "");
        // The loop reads two characters at a time, so an odd count gets a suffix before it is
        // split.
        if (GetLength(text) % 2 == 1)
        {
            text = ConcatText(text, Module.dm<string>(675310999));
        }
        object result;
        try
        {
            var bytes = new List<byte>();
            // For example, "0AFF" splits into "0A" and "FF" and gives {10, 255}.
            for (int index = 0; index < GetLength(text); index += 2)
            {
                string pair = GetSubstring(text, index, 2);
                bytes.Add(ParseByte(pair, 16));
            }
            result = bytes.ToArray();
        }
        catch
        {
            // Any parse failure returns UnsetValue, so the binding produces no value and the
            // source keeps what it had.
            result = DependencyProperty.UnsetValue;
        }
        return result;
    }
    internal static string ToHexString(byte[] bytes)
    {
        return BitConverter.ToString(bytes);
    }
    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }
    internal static string RegexReplace(string text, string pattern, string replacement)
    {
        return Regex.Replace(text, pattern, replacement);
    }
    internal static int GetLength(string text)
    {
        return text.Length;
    }
    internal static string ConcatText(string first, string second)
    {
        return first + second;
    }
    internal static string GetSubstring(string text, int startIndex, int length)
    {
        return text.Substring(startIndex, length);
    }
    internal static byte ParseByte(string text, int fromBase)
    {
        return System.Convert.ToByte(text, fromBase);
    }
}
/// <summary>
/// Formats a value for display, and on the way back reduces the text to its last two hex digits.
/// </summary>
public class FormatStringConverter : IValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        string text = "";
        if (value != null)
        {
            text = FormatWith(Module.dp<string>(-326280879), value);
        }
        return text;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // This stays 0 if the parse below throws, because the empty catch swallows the error.
        ulong result = 0;
        string text = ReplacePattern((string)value, Module.dr<string>(921329467), "");
        text = ReplacePattern(text, Module.dq<string>(-283954983), "");
        // Only the lowest byte is kept. For example, "1A2B" becomes "2B", which parses to 43.
        if (GetLength(text) > 2)
        {
            text = SubstringFrom(text, GetLength(text) - 2);
        }
        try
        {
            result = ParseByte(text, 16);
        }
        catch
        {
        }
        // The result is a boxed ulong, so the bound source must accept that type.
        return result;
    }
    internal static string FormatWith(string format, object argument)
    {
        return string.Format(format, argument);
    }
    internal static string ReplacePattern(string text, string pattern, string replacement)
    {
        return Regex.Replace(text, pattern, replacement);
    }
    internal static int GetLength(string text)
    {
        return text.Length;
    }
    internal static string SubstringFrom(string text, int startIndex)
    {
        return text.Substring(startIndex);
    }
    internal static byte ParseByte(string text, int fromBase)
    {
        return System.Convert.ToByte(text, fromBase);
    }
}
public class IntToBoolConverter : IValueConverter
{
    public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // The unboxing requires exactly an Int32. Only 1 maps to true, so 0, 2 and -1 all give
        // false, and 2 round-trips back as 0.
        if ((Int32)value == 1)
        {
            return true;
        }
        return false;
    }
    public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        if ((Boolean)value)
        {
            return 1;
        }
        return 0;
    }
}
/// <summary>
/// Formats a number at a bit width. A width of 16 or 32 picks that size, and any other width
/// truncates to one byte.
/// </summary>
public class MultiValueHexFormatter : IMultiValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture)
    {
        string text = "";
        // If either binding has no value yet, empty text is shown.
        if (value[0] == DependencyProperty.UnsetValue || value[1] == DependencyProperty.UnsetValue)
        {
            return text;
        }
        // These unboxings require the sources to be exactly byte and uint, or they throw.
        byte bits = (byte)value[0];
        uint number = (uint)value[1];
        if (bits == 16)
        {
            // The cast truncates, so 0x12345678 becomes 0x5678.
            ushort word = (ushort)number;
            text = FormatWith(Module.dn<string>(228320415), (object)word);
        }
        else if (bits == 32)
        {
            text = FormatWith(Module.dm<string>(1362578175), (object)number);
        }
        else
        {
            // For example, width 8 and 0x1234 give 0x34.
            byte small = (byte)number;
            text = FormatWith(Module.dm<string>(-1790953057), (object)small);
        }
        return text;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object[] ConvertBack(Object value, Type[] targetType, Object parameter, CultureInfo culture)
    {
        uint number = 0;
        // Null or empty text writes 0 back to the number source.
        if (value != null && !IsEqual((string)value, ""))
        {
            object[] result;
            string text = RegexReplace((string)value, Module.dm<string>(-167488003), "");
            if (GetLength(text) > 8)
            {
                // Eight hex digits fill 32 bits, so "123456789" becomes "12345678".
                text = GetSubstring(text, 0, 8);
            }
            try
            {
                // If the parse throws, number is never assigned and the catch writes back 0.
                number = ParseUInt(text, 16);
                result = new object[]
                {
                    Binding.DoNothing,
                    number
                };
            }
            catch
            {
                result = new object[]
                {
                    Binding.DoNothing,
                    number
                };
            }
            return result;
        }
        return new object[]
        {
            Binding.DoNothing,
            number
        };
    }
    internal static string FormatWith(string format, object argument)
    {
        return string.Format(format, argument);
    }
    internal static bool IsEqual(string first, string second)
    {
        return first == second;
    }
    internal static string RegexReplace(string text, string pattern, string replacement)
    {
        return Regex.Replace(text, pattern, replacement);
    }
    internal static int GetLength(string text)
    {
        return text.Length;
    }
    internal static string GetSubstring(string text, int startIndex, int length)
    {
        return text.Substring(startIndex, length);
    }
    internal static uint ParseUInt(string text, int fromBase)
    {
        return System.Convert.ToUInt32(text, fromBase);
    }
}
public class EnumDescriptionConverter : IValueConverter
{
    /// <summary>
    /// The field is found by the value's ToString name. A combined flags value or an undefined
    /// value gives a name with no matching field, and the lookup then throws. Only the first custom
    /// attribute is read, so it must be the DescriptionAttribute; otherwise the lookup also throws.
    /// In both cases Convert returns null.
    /// </summary>
    string GetEnumDescription(Enum enumValue)
    {
        object[] attributes = GetAttributes(GetFieldInfo(GetValueType(enumValue), ToText(enumValue)), false);
        if (attributes.Length == 0)
        {
            // An enum member without attributes falls back to its own name.
            return ToText(enumValue);
        }
        return GetDescriptionText(attributes[0] as DescriptionAttribute);
    }
    /// <summary>
    /// This is an explicit interface implementation, so it can be called only through
    /// IValueConverter.
    /// </summary>
    object System.Windows.Data.IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }
        // Non-enum values give null instead of their ToString text.
        if (!IsEnumType(GetValueType(value)))
        {
            return null;
        }
        object description;
        try
        {
            var enumValue = (System.Enum)value;
            description = GetEnumDescription(enumValue);
        }
        catch
        {
            description = null;
        }
        return description;
    }
    object System.Windows.Data.IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        // Converting back always returns an empty string, whatever the input.
        return string.Empty;
    }
    internal static Type GetValueType(object value)
    {
        return value.GetType();
    }
    internal static string ToText(object value)
    {
        return value.ToString();
    }
    internal static System.Reflection.FieldInfo GetFieldInfo(Type type, string name)
    {
        return type.GetField(name);
    }
    internal static object[] GetAttributes(System.Reflection.MemberInfo member, bool inherit)
    {
        return member.GetCustomAttributes(inherit);
    }
    internal static string GetDescriptionText(DescriptionAttribute attribute)
    {
        return attribute.Description;
    }
    internal static bool IsEnumType(Type type)
    {
        return type.IsEnum;
    }
}
public class StringPassThroughConverter : IValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // Null becomes empty text. A non-string value throws on the cast below.
        if (value == null)
        {
            return "";
        }
        // One specific text is swapped for another, and every other string passes through
        // unchanged.
        if (IsEqual((string)value, Module.dm<string>(-661943583)))
        {
            return Module.dp<string>(357133886);
        }
        return (string)value;
    }
    public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        return System.Windows.DependencyProperty.UnsetValue;
    }
    internal static bool IsEqual(string first, string second)
    {
        return first == second;
    }
}
/// <summary>
/// Lists the set bits of a 32-bit value as text, starting with a prefix and the width. The width is
/// only printed; it does not limit which bits are scanned.
/// </summary>
public class BitStringConverter : IMultiValueConverter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture)
    {
        string text = "";
        if (value[0] == DependencyProperty.UnsetValue || value[1] == DependencyProperty.UnsetValue)
        {
            return text;
        }
        byte width = (byte)value[0];
        uint bits = (uint)value[1];
        text = ConcatText(Module.dn<string>(1552683008), width.ToString());
        // Bits are scanned from high to low, so 0b1011 lists bit 3, then bit 1, then bit 0.
        for (int bit = 31; bit >= 0; bit--)
        {
            // As an int, 1 << 31 is negative. Mixing it with uint widens both sides to long, and
            // the mask still isolates bit 31.
            if ((bits & (1 << bit)) != 0)
            {
                text = ConcatText(text, Module.dm<string>(-1151888780));
                // Bits 0 and 1 get fixed texts, and higher bits get a shared prefix followed by
                // their index.
                if (bit == 0)
                {
                    text = ConcatText(text, Module.dn<string>(-1276462300));
                }
                else if (bit == 1)
                {
                    text = ConcatText(text, Module.dp<string>(841204971));
                }
                else
                {
                    text = ConcatThree(text, Module.dq<string>(-1962263952), bit.ToString());
                }
            }
        }
        return text;
    }
    public System.Object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converting back writes nothing to either source.
        return new System.Object[]
        {
            System.Windows.Data.Binding.DoNothing,
            System.Windows.Data.Binding.DoNothing
        };
    }
    internal static string ConcatText(string first, string second)
    {
        return first + second;
    }
    internal static string ConcatThree(string first, string second, string third)
    {
        return first + second + third;
    }
}
public class BoolToScrollBarVisibilityConverter : IValueConverter
{
    public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // The unboxing requires a bool, so null throws. True hides the scroll bar and false always
        // shows it, never Auto.
        if ((Boolean)value)
        {
            return System.Windows.Controls.ScrollBarVisibility.Hidden;
        }
        return System.Windows.Controls.ScrollBarVisibility.Visible;
    }
    public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
    {
        // DoNothing means this binding is effectively one-way.
        return Binding.DoNothing;
    }
}
