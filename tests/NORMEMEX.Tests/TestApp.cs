using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(NORMEMEX.Tests.TestApp))]
// The stand-in devices (MP02, NFC reader tag, DALI bus) are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORMEMEX.Tests;

/// <summary>The desktop program's own App, on Avalonia's headless platform.</summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseSkia()
        .UseReactiveUI();
}
