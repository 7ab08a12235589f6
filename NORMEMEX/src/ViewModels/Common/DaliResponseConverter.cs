/*
 * Formats a DALI reply from two bound values, an error flag and then a nullable int response. The
 * flag wins and gives "Error", a response shows in hex and decimal, and otherwise the result is
 * "-".
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NORMEMEX.ViewModels.Common
{
    public class DaliResponseConverter : IMultiValueConverter
    {
        public static readonly DaliResponseConverter Instance = new();

        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            if (values.Count < 2) return "-";

            bool hasError = false;

            // 안전 bool 캐스팅
            if (values[0] is bool b) hasError = b;

            // A value that is not a boxed int becomes null here and falls through to "-".
            var response = values[1] as int?;

            if (hasError)
            {
                return "Error";
            }

            if (response.HasValue)
            {
                // For example, 5 gives "0x05 (5)" and 200 gives "0xC8 (200)".
                return $"0x{response.Value:X2} ({response.Value})";
            }

            return "-";
        }
    }
}
