using System;
using System.Windows.Data;

/// <summary>
/// Binds any value as a double, falling back to 0 when it cannot be converted, so a bad source
/// value never breaks the binding.
/// </summary>
public class SafeDoubleConverter : IValueConverter
{
    // WPF에서 값을 변경했을 때(데이터 -> 컨트롤) 호출
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            return System.Convert.ToDouble(value);
        }
        catch
        {
            return 0;
        }
    }

    // WPF에서 값을 변경했을 때(컨트롤 -> 데이터) 호출
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Sends the edited number back as a string in the current culture's format.
        return ((double)value).ToString();
    }
}
