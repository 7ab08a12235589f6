using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// Rounds a double (a slider's value) to the nearest whole number, either way; other values
    /// pass through.
    /// </summary>
    public class DoubleToIntConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is double d ? (int)Math.Round(d) : value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
