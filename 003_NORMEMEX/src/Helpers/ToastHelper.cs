using Avalonia.Controls;
using Avalonia.Media;

namespace NORMEMEX.Helpers
{
    /// <summary>
    /// The two toast messages: callers set the text and hand the block to a toast as its message.
    /// </summary>
    public static class ToastHelper
    {
        public static TextBlock toast_success = new() { Foreground = new SolidColorBrush(Color.Parse("#2ECD76")), TextWrapping = TextWrapping.Wrap };

        public static TextBlock toast_err = new() { Foreground = new SolidColorBrush(Color.Parse("#E84026")), TextWrapping = TextWrapping.Wrap };
    }
}
