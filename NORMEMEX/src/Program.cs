using Avalonia;
using Avalonia.Controls;
using Avalonia.ReactiveUI;

namespace NORMEMEX;

internal static class Program
{
    // Closing the main window ends the program, as App's WM_CLOSE_MAIN_WINDOW handler does; windows
    // kept hidden for reuse (firmware update, DALI monitor) do not keep it running.
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnMainWindowClose);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>().UsePlatformDetect().LogToTrace().UseReactiveUI();
}
