/*
 * Orders a bound byte array for display: it is reversed unless both bound flags are true, and
 * edits never flow back to the sources.
 */
#pragma warning disable 1591

using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

public class HexByteOrderConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		byte[] bytes;
		bool IsBigEndian;
		bool hasBigEndian;
		if (value != null)
		{
			// The three bound values must arrive in this order: the bytes, then the two flags.
			bytes = (byte[])value[0];
			IsBigEndian = (bool)value[1];
			hasBigEndian = (bool)value[2];
			// Example: {0x12, 0x34} with IsBigEndian true and hasBigEndian false yields {0x34,
			// 0x12}.
			return (!(IsBigEndian && hasBigEndian)) ? bytes.Reverse().ToArray() : bytes;
		}
		return null;
	}

	public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return new object[2] { Binding.DoNothing, Binding.DoNothing };
	}
}
