using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NCalc;

public class MathExpressionConverter : System.Windows.Data.IMultiValueConverter
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		bool flag = (bool)value[0];
		string text = (string)value[1];
		string text2 = (string)value[2];
		if (!flag)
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
		double num4 = 0.0;
		try
		{
			num4 = ParseDouble(text);
		}
		catch
		{
			return "";
		}
		if (!IsBlank(text2))
		{
			try
			{
				Expression expression = CreateExpression(text2, EvaluateOptions.IgnoreCase);
				GetParameters(expression)["x"] = num4;
				if (!ExpressionHasErrors(expression))
				{
					object obj = EvaluateExpression(expression);
					if (TextUtil.IsNumericType(obj))
					{
						double num5 = ToDouble(obj);
						if (double.IsInfinity(num5) || double.IsNaN(num5))
						{
							num5 = 0.0;
						}
						return num5.ToString("F10");
					}
				}
			}
			catch
			{
			}
		}
		return num4.ToString("F10");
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
		int num;
		ulong obj;
		try
		{
			num = (int)value[0];
			obj = (ulong)value[1];
		}
		catch
		{
			return "";
		}
		switch (num)
		{
		case 1:
			return FormatValue("{0:X2}", (byte)obj);
		case 2:
			return FormatValue("{0:X4}", (ushort)obj);
		case 3:
			return FormatValue("{0:X6}", (uint)obj & 16777215U);
		case 4:
			return FormatValue("{0:X8}", (uint)obj);
		case 8:
			return FormatValue("{0:X16}", obj);
		default:
			return "";
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public object[] ConvertBack(object value, System.Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		ulong num2 = 0UL;
		string original = ReplacePattern((string)value, "[^0-9a-fA-F]", "");
		original = ReplacePattern(original, "[^0-9a-fA-F]", "");
		if (GetLength(original) > 16)
		{
			original = SkipChars(original, GetLength(original) - 16);
		}
		try
		{
			num2 = ParseUInt64Base(original, 16);
		}
		catch
		{
		}
		return new object[]
		{
			System.Windows.Data.Binding.DoNothing,
			num2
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
		return (value == null) ? (bool?)null : ValuesEqual(value, parameter);
	}

	public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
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
