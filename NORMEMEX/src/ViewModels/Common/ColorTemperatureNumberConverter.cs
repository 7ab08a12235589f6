/*
 * Shows a bound colour temperature unchanged and, on the way back, snaps the entered number by
 * converting it to mirek and back through ColorUtil before it reaches the source.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using NORMEMEX.Common.Utils;
using DynamicData;
using LiveChartsCore.Geo;
using OxyPlot;
using OxyPlot.Avalonia;
using OxyPlot.Axes;
using OxyPlot.Series;
using ReactiveUI;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace NORMEMEX.ViewModels.Common
{
    public class ColorTemperatureNumberConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0, so both conversions run even for null, but the
            // check below then returns DoNothing and the source keeps its value.
            int x = System.Convert.ToInt32(value);
            int mirekColorTemperature = ColorUtil.MirekToColorTemperature(ColorUtil.ColorTemperatureToMirek(x));
            return value != null ? mirekColorTemperature : BindingOperations.DoNothing;
        }
    }
}
