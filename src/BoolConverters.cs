/*
 * Value converters for two-way and one-way WPF bindings between flags and numbers; each casts its
 * input directly, so a value of the wrong boxed type throws an InvalidCastException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

public class OneToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Only exactly 1 maps to true; 0, 2 or -1 all give false.
        if ((int)value == 1)
        {
            return true;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if ((bool)value)
        {
            return 1;
        }
        return 0;
    }
}

/// <summary>
/// One-way converter: true becomes a length of 400.0 and false becomes 0.0.
/// </summary>
public class BoolToLengthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if ((bool)value)
        {
            return 400.0;
        }
        return 0.0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // UnsetValue tells the binding to push nothing back to the source.
        return DependencyProperty.UnsetValue;
    }
}
