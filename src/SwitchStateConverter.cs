/*
 * Tells a switch checkbox whether it is on: true only when the bound byte equals the On value of
 * the bound ControlSwitchSetL4, and edits never flow back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using publicType;

public class SwitchStateConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		byte b;
		ControlSwitchSetL4 switchset;
		// A missing switch set, or one that is not a ControlSwitchSetL4, reads as off.
		if (value != null && value[1] != null)
		{
			b = (byte)value[0];
			switchset = value[1] as ControlSwitchSetL4;
			return switchset != null && b == switchset.On;
		}
		return false;
	}

	public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		return new object[2] { Binding.DoNothing, Binding.DoNothing };
	}
}
