/*
 * Formats a bound value into display text and parses edited text back into a single byte value
 * taken from its last two hex digits.
 */
using System;
using System.Windows;
using System.Windows.Data;

public class FormatTemplateConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		string data = "";
		if (value == null)
		{
			return data;
		}
		data = string.Format(Module.dl<string>(1797066923), value);
		return data;
	}

	public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		string text = (string)value;
		// Two regex passes strip matches of two patterns, and only what remains is read as hex.
		text = System.Text.RegularExpressions.Regex.Replace(text, Module.dn<string>(1268627243), "");
		text = System.Text.RegularExpressions.Regex.Replace(text, Module.dn<string>(-1919457568), "");
		if (text.Length > 2)
		{
			// Only the last two characters are kept, so "1A3F" becomes "3F", which parses to 63.
			text = text.Substring(text.Length - 2);
		}
		ulong result = 0uL;
		try
		{
			// Text that is not valid hex leaves the result at 0 rather than failing the binding.
			result = System.Convert.ToByte(text, 16);
		}
		catch
		{
		}
		return result;
	}
}
