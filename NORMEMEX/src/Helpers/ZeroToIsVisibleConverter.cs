using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// Hides a count of zero: true for any other number.
    /// </summary>
    public class ZeroToIsVisibleConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is int count && count != 0;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
