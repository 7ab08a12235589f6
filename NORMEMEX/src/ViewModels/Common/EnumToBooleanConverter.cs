/*
 * Maps an enum property to one boolean per option. Convert is true when the value equals the
 * binding parameter, and ConvertBack writes the parameter back only when it gets true, otherwise
 * DoNothing.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;

namespace NORMEMEX.ViewModels.Common
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return value?.Equals(parameter);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {

            return value != null && value.Equals(true) ? parameter : BindingOperations.DoNothing;
        }
    }
}
