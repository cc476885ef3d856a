/*
 * Assigns a field and raises a change notification only when the new value differs by the type's
 * default equality comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public static class NotifyPropertyExtensions
{
    public static void SetProperty<T>(this INotifyPropertyChanged obj, ref T field, T value, Action<PropertyChangedEventArgs> raise, [CallerMemberName] string propertyName = null)
    {
        if (!EqualityComparer<T>.Default.Equals(field, value))
        {
            field = value;
            // propertyName defaults to the calling member's name.
            raise?.Invoke(new PropertyChangedEventArgs(propertyName));
        }
    }
}
