/*
 * Maps a status string to a brush for binding: Success, Warning, Error and Info become green,
 * orange, red and light gray, and any other value, including null, becomes transparent.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace NORMEMEX.ViewModels.IDALI;

public class StatusToBackgroundColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value switch
        {
            "Success" => Brushes.Green,
            "Warning" => Brushes.Orange,
            "Error" => Brushes.Red,
            "Info" => Brushes.LightGray,
            _ => Brushes.Transparent
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only one-way use works; a binding that writes back throws.
        throw new NotSupportedException();
    }
}
