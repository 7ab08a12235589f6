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

        /// <summary>
        /// A toast: shows its message in a small borderless window with a progress bar that runs
        /// down, then closes itself.
        /// </summary>
        public class Toast
        {
            public object? Message { get; set; }

            public async void ShowWithProgress(int milliseconds = 2000)
            {
                var bar = new ProgressBar { Maximum = milliseconds, Value = milliseconds, Height = 4 };
                var content = Message;
                Message = null;
                var wnd = new Window
                {
                    SystemDecorations = SystemDecorations.None, Topmost = true, SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowActivated = false,
                    Content = new StackPanel { Margin = new Avalonia.Thickness(16, 12), Spacing = 8, Children = { new ContentControl { Content = content }, bar } }
                };
                wnd.Show();
                for (int left = milliseconds; left > 0; left -= 100)
                {
                    bar.Value = left;
                    await Task.Delay(100);
                }
                wnd.Content = null;
                wnd.Close();
            }
        }
    }
}
