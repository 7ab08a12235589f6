using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// Shows an empty number as 0 in a text box; an empty box writes 0 back, text that is no whole
    /// number writes nothing.
    /// </summary>
    public class NullToZeroConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value ?? 0, culture);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            if (string.IsNullOrWhiteSpace(text))
                return 0;
            return int.TryParse(text, NumberStyles.Integer, culture, out var number) ? number : BindingOperations.DoNothing;
        }
    }
}
