using System;

using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace NORMEMEX.ViewModels.Common
{
    public class NumberElemConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value != null)
            {
                double number;
                // TryParse uses the current thread culture, not the culture argument, so decimal
                // separators follow system settings.
                if (double.TryParse(value.ToString(), out number))
                {
                    return number; // Convert text representation back to a number
                }
            }
            // Unparsable or null input yields null, not zero.
            return null; // Or any suitable value
        }

        /// <summary>
        /// Null becomes the text "0", so an empty value shows as zero.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // If value is null, return 0; otherwise, convert to string.
            return value == null ? "0" : value.ToString();
        }
    }
}
