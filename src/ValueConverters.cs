using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NCalc;

public class MathExpressionConverter : System.Windows.Data.IMultiValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		bool enabled = (bool)value[0];
		string text = (string)value[1];
		string formula = (string)value[2];
		if (!enabled)
		{
			return "";
		}
		if (IsEmpty(text))
		{
			return "";
		}
		if (IsBlank(text))
		{
			return "";
		}
		text = TrimText(text);
		double number = 0.0;
		try
		{
			number = ParseDouble(text);
		}
		catch
		{
			return "";
		}
		// The formula sees the parsed input as x. For example, text "2" with formula "x*3" gives
		// "6.0000000000". An infinite or NaN result shows as zero.
		if (!IsBlank(formula))
		{
			try
			{
				Expression expression = CreateExpression(formula, EvaluateOptions.IgnoreCase);
				GetParameters(expression)["x"] = number;
				if (!ExpressionHasErrors(expression))
				{
					object obj = EvaluateExpression(expression);
					if (TextUtil.IsNumericType(obj))
					{
						double result = ToDouble(obj);
						if (double.IsInfinity(result) || double.IsNaN(result))
						{
							result = 0.0;
						}
						return result.ToString("F10");
					}
				}
			}
			catch
			{
			}
		}
		// If the formula is blank, fails, has errors or gives a non-numeric result, the plain
		// input number is shown.
		return number.ToString("F10");
	}

	public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return new object[]
		{
			System.Windows.Data.Binding.DoNothing,
			System.Windows.Data.Binding.DoNothing,
			System.Windows.Data.Binding.DoNothing
		};
	}

	internal static bool IsEmpty(string b)
	{
		return string.IsNullOrEmpty(b);
	}

	internal static bool IsBlank(string b)
	{
		return string.IsNullOrWhiteSpace(b);
	}

	internal static string TrimText(string b)
	{
		return b.Trim();
	}

	internal static double ParseDouble(string b)
	{
		return System.Convert.ToDouble(b);
	}

	internal static Expression CreateExpression(string b, EvaluateOptions e)
	{
		return new Expression(b, e);
	}

	internal static Dictionary<string, object> GetParameters(Expression b)
	{
		return b.Parameters;
	}

	internal static bool ExpressionHasErrors(Expression b)
	{
		return b.HasErrors();
	}

	internal static object EvaluateExpression(Expression b)
	{
		return b.Evaluate();
	}

	internal static double ToDouble(object b)
	{
		return System.Convert.ToDouble(b);
	}
}

public class IntegerFormatConverter : System.Windows.Data.IMultiValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		int byteCount;
		ulong bits;
		try
		{
			// Unboxing needs exactly int and ulong. Any other boxed type is caught and shows as
			// blank.
			byteCount = (int)value[0];
			bits = (ulong)value[1];
		}
		catch
		{
			return "";
		}
		// The casts drop the high bits, so only the low byteCount bytes are shown. Widths other
		// than 1, 2, 3, 4 or 8 give an empty string.
		switch (byteCount)
		{
		case 1:
			return FormatValue("{0:X2}", (byte)bits);
		case 2:
			return FormatValue("{0:X4}", (ushort)bits);
		case 3:
			// Three bytes have no built-in type, so the value is masked to its low 24 bits. For
			// example, 0x12345678 shows as "345678".
			return FormatValue("{0:X6}", (uint)bits & 16777215U);
		case 4:
			return FormatValue("{0:X8}", (uint)bits);
		case 8:
			return FormatValue("{0:X16}", bits);
		default:
			return "";
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		ulong result = 0UL;
		string original = ReplacePattern((string)value, "[^0-9a-fA-F]", "");
		original = ReplacePattern(original, "[^0-9a-fA-F]", "");
		if (GetLength(original) > 16)
		{
			// Only the last 16 hex digits are kept, so the value always fits in 64 bits. For
			// example, "AABBCCDDEEFF00112233" keeps "CCDDEEFF00112233".
			original = SkipChars(original, GetLength(original) - 16);
		}
		try
		{
			result = ParseUInt64Base(original, 16);
		}
		catch
		{
		}
		// The first bound source is never written back. If parsing fails, the second gets 0.
		return new object[]
		{
			System.Windows.Data.Binding.DoNothing,
			result
		};
	}

	internal static string FormatValue(string b, object e)
	{
		return string.Format(b, e);
	}

	internal static string ReplacePattern(string b, string e, string t)
	{
		return Regex.Replace(b, e, t);
	}

	internal static int GetLength(string b)
	{
		return b.Length;
	}

	internal static string SkipChars(string b, int e)
	{
		return b.Substring(e);
	}

	internal static ulong ParseUInt64Base(string b, int e)
	{
		return System.Convert.ToUInt64(b, e);
	}
}

public class EqualityConverter : System.Windows.Data.IValueConverter
{
	public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// A null value gives null rather than false.
		return (value == null) ? (bool?)null : ValuesEqual(value, parameter);
	}

	public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		// Only a true value writes the parameter back. False leaves the source unchanged.
		return ((bool)value) ? parameter : System.Windows.Data.Binding.DoNothing;
	}

	internal static bool ValuesEqual(object b, object e)
	{
		return b.Equals(e);
	}
}

public class IntegerStringConverter : System.Windows.Data.IValueConverter
{
	public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return ToText(value);
	}

	public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		string text = ToText(value);
		int result;
		try
		{
			result = ParseInt(text);
		}
		catch
		{
			result = 1;
		}
		// The result is never below 1. For example, "0", "-5" and "abc" all give 1.
		if (result < 1)
		{
			result = 1;
		}
		return result;
	}

	internal static string ToText(object b)
	{
		return b.ToString();
	}

	internal static int ParseInt(string b)
	{
		return System.Convert.ToInt32(b);
	}
}
