using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(NORMEMEX.Tests.TestApp))]
// The stand-in devices (MP02, NFC reader tag, DALI bus) are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// One application for the whole run, as the program's own service providers are: per-test isolation disposes the
// font manager before it runs what the last test left queued (device events re-laying out a window still open),
// and that render fails the tests after it.
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace NORMEMEX.Tests;

/// <summary>The desktop program's own App, on Avalonia's headless platform.</summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .UseSkia()
        .UseReactiveUI();
}
