/*
 * Multi-value converter that reports whether a byte equals the On value of a ControlSwitchSetL4.
 * It returns false for a null array, a null or wrong-typed second value, or any other byte.
 * ConvertBack does nothing, so the binding is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using publicType;
using System.Windows;



public class SwitchStateMultiConverter : IMultiValueConverter {
    public object Convert(object[] value, Type targetType, object parameter,  System.Globalization.CultureInfo culture) {
        if (value == null) return false;
        if (value[1] == null) return false;
        // The first value is unboxed as a byte, so the binding must supply a byte.
        byte onff = (byte)value[0];
        ControlSwitchSetL4 on = value[1] as ControlSwitchSetL4;
        if (on == null) return false;

        if(onff == on.On) {
            return true;
        }
        return false;
    }

    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
        return new object[] { Binding.DoNothing, Binding.DoNothing };
    }
}
