/*
 * Supplies a one-way converter: Convert ignores the value, target type, parameter and culture and
 * always yields "-", while ConvertBack throws NotSupportedException, so a two-way binding fails
 * when it writes back.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using LiveChartsCore.Geo;
using OxyPlot.Avalonia;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace NORMEMEX.ViewModels.Common
{
    public class BoolToErrorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return "-";
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
