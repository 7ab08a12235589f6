/*
 * Exercises the desktop shell through real windows and view models on Avalonia's headless
 * platform: tab visibility, the close prompt, the tray menu, the About box, the help PDFs, the log
 * viewer, reader choice in Settings, the manufacturer gate and startup update news. Windows are
 * found by polling helpers instead of events. Buttons and menu items are clicked by raising their
 * routed click events. Process-wide state that the tests change, such as the reader flags, the log
 * items and XDG_DATA_HOME, is put back by using blocks or finally. A module initializer reserves a
 * local server URL before any test runs.
 */
using System.Net;
using System.Net.Sockets;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Common.Traces;
using NORMEMEX.Configs;
using NORMEMEX.Services;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels;
using NORMEMEX.Views;
using NORMEMEX.Views.Popup;
using NORMEMEX.Views.Settings;
using PdfSharp.Pdf.IO;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>The desktop shell as a user meets it: main window, close prompt, menus, tray, settings,
/// log, news.</summary>
public class ShellTests
{
    /// <summary>HttpHelper takes its base address once, from NORMEMEX_SERVER_URL: the tests give it a
    /// free local port before any test runs, and answer on it where a test needs a server.</summary>
    [ModuleInitializer]
    internal static void FreeServerPort()
    {
        // A server URL already set in the environment is kept as it is.
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("NORMEMEX_SERVER_URL")))
            return;
        // Port 0 asks the OS for a free loopback port; the listener runs only long enough for the
        // number to be read.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Environment.SetEnvironmentVariable("NORMEMEX_SERVER_URL", $"http://127.0.0.1:{port}");
    }

    /// <summary>
    /// Each access resolves the view model from the service provider; tests use it as the window's
    /// DataContext and to read shell state.
    /// </summary>
    private static MainWindowViewModel Main => App.ServiceProvider.GetService<MainWindowViewModel>();

    private static MainWindow ShowMainWindow()
    {
        var window = new MainWindow { DataContext = Main };
        window.Show();
        return window;
    }

    private static async Task<T> WaitFor<T>(Func<T?> find) where T : class
    {
        // Polls up to 400 × 25 ms = 10 s and returns the first non-null result, then throws
        // TimeoutException.
        for (int i = 0; i < 400; i++)
        {
            if (find() is { } found)
                return found;
            await Task.Delay(25);
        }
        throw new TimeoutException();
    }

    /// <summary>
    /// The first visible window owned by owner, so a hidden leftover dialog is skipped.
    /// </summary>
    private static Task<Window> Dialog(Window owner) => WaitFor(() => owner.OwnedWindows.FirstOrDefault(w => w.IsVisible));

    /// <summary>
    /// Matches a button by its string content or by a Label inside it, for buttons whose content is
    /// a layout.
    /// </summary>
    private static void Click(Window window, string text) => window.GetLogicalDescendants().OfType<Button>()
        .First(b => b.Content as string == text || b.GetLogicalDescendants().OfType<Label>().Any(l => l.Content as string == text))
        .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static void ClickMenu(Window window, string header) => window.GetLogicalDescendants().OfType<MenuItem>()
        .First(m => m.Header as string == header).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));

    private static string Text(Window window) =>
        string.Join("\n", window.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text));

    /// <summary>Puts the reader choice back as the test found it.</summary>
    private sealed class ReaderChoice : IDisposable
    {
        /// <summary>
        /// Captured when the object is created at the using line, so Dispose restores the values
        /// the test started with, the MP02 antenna flag included.
        /// </summary>
        private readonly (bool, bool, bool, byte) saved = (NativeReader.IsMp02, AppConfig.IsMP02Selected,
            AppConfig.IsMP02TopMode, MP02Iso15693.AppConfig.TopOrFrontFlag);

        public void Dispose()
        {
            // Closes the reader first, so a connection made during the test does not outlast it.
            NFCDevice.Instance.Close();
            (NativeReader.IsMp02, AppConfig.IsMP02Selected, AppConfig.IsMP02TopMode, MP02Iso15693.AppConfig.TopOrFrontFlag) = saved;
        }
    }

    [AvaloniaFact]
    public void The_main_window_shows_the_NFC_DALI_2_Wire_and_MP02_tabs_and_hides_COM_as_the_build_says()
    {
        using var _ = new ReaderChoice();
        var window = ShowMainWindow();

        var tabs = window.GetLogicalDescendants().OfType<TabControl>().First().Items.Cast<TabItem>().ToList();
        Assert.Equal(new[] { true, true, true, false, true }, tabs.Select(t => t.IsVisible)); // NFC, DALI, 2-Wire, COM, MP02 panel
        // The COM tab is hidden because the build's customize info disables the COM interface.
        Assert.False(ApplicationInfo.GetCustomizeInfo().EnableCOMInterface);
        Assert.IsType<ViewModels.INFC.NFCInterfaceViewModel>(window.GetLogicalDescendants().OfType<NFCInterfaceControlView>().First().DataContext);
        Assert.IsType<ViewModels.IDALI.DALIInterfaceViewModel>(window.GetLogicalDescendants().OfType<DALIInterfaceControlView>().First().DataContext);
        Assert.IsType<ViewModels.TwoWire.TwoWireInterfaceViewModel>(window.GetLogicalDescendants().OfType<TwoWireInterfaceView>().First().DataContext);
        window.Hide();
    }

    /// <summary>Close posts WM_CLOSE_MAIN_WINDOW through user32; on Linux nobody receives it, so the
    /// window stays until it is closed once more, now without the prompt.</summary>
    [AvaloniaFact]
    public async Task The_close_prompt_minimizes_or_lets_the_next_close_through()
    {
        var window = ShowMainWindow();

        window.Close();
        Click(await Dialog(window), "Minimize");
        // Minimize hides the window; WaitFor returns once IsVisible turns false.
        await WaitFor(() => window.IsVisible ? null : window);

        window.Show();
        window.Close();
        Click(await Dialog(window), "Close");
        await Task.Delay(100);
        Assert.True(window.IsVisible);

        // This Close has no prompt: it hides the window and leaves no owned dialog behind.
        window.Close();
        Assert.False(window.IsVisible);
        Assert.Empty(window.OwnedWindows);
    }

    [AvaloniaFact]
    public void The_tray_menu_shows_the_DALI_monitor()
    {
        // Single: exactly one tray icon is registered on the application.
        var icon = Assert.Single(TrayIcon.GetIcons(Application.Current!)!);
        var item = icon.Menu!.Items.OfType<NativeMenuItem>().Single(i => i.Header == "DALI Monitor");

        ((INativeMenuItemExporterEventsImplBridge)item).RaiseClicked();

        // Raising the item's click through the bridge interface shows the monitor window.
        Assert.True(Main.DALIMonitorWindow.IsVisible);
        Main.DALIMonitorWindow.Hide();
    }

    [AvaloniaFact]
    public async Task Help_About_shows_the_name_and_version_from_AppInfo()
    {
        var window = ShowMainWindow();

        ClickMenu(window, "About");
        var box = await Dialog(window);

        Assert.Contains("NORMEMEX", Text(box));
        Assert.Contains("3.6.0", Text(box));
        Click(box, "Ok");
        window.Hide();
    }

    [Fact]
    public void The_help_PDFs_stand_where_View_Help_looks_for_them()
    {
        // Both language versions must be found by the lookup that View Help uses, and each must
        // open as a one-page PDF.
        foreach (var name in new[] { "IXRENO Toolbox Help(EN).pdf", "IXRENO Toolbox Help(CN).pdf" })
        {
            string path = ProgramHelper.FindResourcesPath(name);
            // An empty path means the lookup found nothing.
            Assert.NotEqual("", path);
            using var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.Equal(1, pdf.PageCount);
        }
    }

    [AvaloniaFact]
    public async Task View_Log_lists_the_recorded_items_and_Clear_empties_the_log()
    {
        // Copies the global log first, because Clear below empties it; finally adds the copy back.
        var saved = LogService.LogItems.ToList();
        var window = ShowMainWindow();
        try
        {
            // The two raw bytes appear in the view model as "0x01,0x02".
            LogService.Record("op-1", LogService.LogLevel.INFO, LogService.LogType.READ_DATA_OPT, "Read Bytes Data", "", [0x01, 0x02]);

            ClickMenu(window, "View Log");
            var log = (LogView)await Dialog(window);
            var vm = (LogWindowViewModel)log.DataContext!;
            Assert.Contains(vm.LogItems, i => i.title == "Read Bytes Data" && i.rawMessage == "0x01,0x02");

            Click(log, "Clear");
            Assert.Empty(LogService.LogItems);
            Assert.Empty(vm.LogItems);
            log.Close();
        }
        finally
        {
            LogService.LogItems.AddRange(saved);
            window.Hide();
        }
    }

    private static async Task Run(SettingWindow window, ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> command)
    {
        // Starts the command, answers the message box it opens with Ok, then awaits the command.
        var run = command.Execute().ToTask();
        Click(await Dialog(window), "Ok");
        await run;
    }

    [AvaloniaFact]
    public async Task The_reader_chosen_in_Settings_Interface_reaches_the_native_reader()
    {
        using var _ = new ReaderChoice();
        var vm = Main.SettingViewModel;
        var window = new SettingWindow { DataContext = vm };
        // The view model's message boxes must be owned by this window, because Run looks for them
        // in its OwnedWindows.
        vm.SetWindow(window);
        window.Show();
        // Devices are listed asynchronously, so this waits until all three readers appear.
        await WaitFor(() => vm.DeviceInfos.Count == 3 ? vm : null);
        var names = vm.DeviceInfos.Select(d => d.DeviceName).ToList();
        // The list entry has two spaces before "Antenna", while the connected name checked below
        // has one.
        Assert.Equal(new[] { "USB NFC reader (stand-in)", "MP02-USB Front Antenna", "MP02-USB Top  Antenna" }, names);

        vm.SelectedIndex = names.IndexOf("MP02-USB Top  Antenna");
        await Run(window, vm.ConnectReaderCommand);
        Assert.True(NativeReader.IsMp02);
        // Choosing the top antenna sets TopOrFrontFlag to 3.
        Assert.Equal(3, MP02Iso15693.AppConfig.TopOrFrontFlag);
        await WaitFor(() => Main.NFCControllerConnectedName.StartsWith("MP02-USB Top Antenna") ? Main : null);

        vm.SelectedIndex = names.IndexOf("USB NFC reader (stand-in)");
        await Run(window, vm.ConnectReaderCommand);
        Assert.False(NativeReader.IsMp02);
        Assert.True(NFCDevice.Instance.IsConnected);

        await Run(window, vm.DisconnectReaderCommand);
        Assert.False(NFCDevice.Instance.IsConnected);
        window.Close();
    }

    [AvaloniaFact]
    public void The_manufacturer_tab_refuses_every_key()
    {
        var debug = Main.SettingViewModel.DebugViewModel;
        foreach (var key in new[] { "", "manufacturer" })
        {
            // An empty key and a plain word are both refused: debug stays hidden and the mismatch
            // flag is set.
            debug.ManufacturerPwd = key;
            // Subscribe starts the command without awaiting it, and the assertions read its result
            // right after.
            debug.ValidateCommand.Execute().Subscribe();
            Assert.False(debug.ShowDebug);
            Assert.True(debug.NotMatchPws);
        }
        Assert.False(App.ServiceProvider.GetService<GlobalSetting>().EnableManufacturerEntry);
    }

    /// <summary>Answers HttpHelper's announcement route: a mandatory update to LatestVersion.</summary>
    private sealed class AnnouncementServer : IDisposable
    {
        private readonly HttpListener listener = new();

        public string LatestVersion { get; set; } = "99.0.0";

        public AnnouncementServer()
        {
            // Listens only under /api/announcement/ on the configured server URL, which is the
            // port reserved by the module initializer.
            listener.Prefixes.Add(AppConfig.ServerUrl + "/api/announcement/");
            listener.Start();
            // Every request gets the same JSON, a mandatory update to LatestVersion; the version
            // is read per request, so a test can change it between calls.
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = await listener.GetContextAsync();
                        var body = JsonSerializer.SerializeToUtf8Bytes(new
                        {
                            hasUpdate = true, isMandatory = true, latestVersion = LatestVersion,
                            title = "New Version Available!", updateContent = "1. Faster reads.",
                        });
                        await context.Response.OutputStream.WriteAsync(body);
                        context.Response.Close();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                    }
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    /// <summary>What App runs once the main window is up.</summary>
    private static Task StartupNews() => (Task)typeof(App)
        .GetMethod("InitializeAndShowUpdatePopupAsync", BindingFlags.Instance | BindingFlags.NonPublic)!
        .Invoke(Application.Current, null)!;

    private static async Task NewsWithData(Func<MainWindow, Task> body)
    {
        // A fresh data directory for each run, so the update record from one test cannot suppress
        // the popup in another.
        var data = Directory.CreateTempSubdirectory("normemex-news").FullName;
        var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // Set before startup news runs; finally restores it and deletes the directory.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        var window = ShowMainWindow();
        // Gives App's startup code this window as the main window; popups are then looked for
        // among this window's owned windows.
        App.MainWindowInstance = window;
        try
        {
            await body(window);
        }
        finally
        {
            App.MainWindowInstance = null;
            window.Hide();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Directory.Delete(data, true);
        }
    }

    [AvaloniaFact]
    public async Task A_newer_version_on_the_server_shows_the_popup_once_a_day_per_version()
    {
        await NewsWithData(async window =>
        {
            using var server = new AnnouncementServer();
            // Where the shown version is recorded, under the temporary data home.
            string record = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME")!, "IXRENO", "IXRENO Toolbox", "update_settings.json");

            var first = StartupNews();
            (await WaitFor(() => window.OwnedWindows.OfType<UpdatePopupWindow>().FirstOrDefault())).Close();
            await first;
            // After the first popup, the record holds 99.0.0 and the main view model reports the
            // news.
            Assert.Contains("\"Version\":\"99.0.0\"", File.ReadAllText(record));
            Assert.True(Main.HasNews);
            Assert.Equal("99.0.0", Main.LatestVersion);

            // The same version a second time shows no popup; the 10 s bound makes a hang fail
            // instead of blocking.
            await StartupNews().WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Empty(window.OwnedWindows);

            // A newer version shows the popup again the same day and updates the record.
            server.LatestVersion = "99.1.0";
            var third = StartupNews();
            (await WaitFor(() => window.OwnedWindows.OfType<UpdatePopupWindow>().FirstOrDefault())).Close();
            await third;
            Assert.Contains("\"Version\":\"99.1.0\"", File.ReadAllText(record));
        });
    }

    [AvaloniaFact]
    public async Task With_no_server_answering_the_program_starts_without_the_update_popup()
    {
        await NewsWithData(async window =>
        {
            // Nothing answers on the reserved port in this test, so the announcement request
            // fails.
            var run = StartupNews();
            while (!run.IsCompleted)
            {
                // only a holiday greeting may show
                if (window.OwnedWindows.OfType<UpdatePopupWindow>().FirstOrDefault() is { } greeting)
                {
                    // A popup is allowed only when HolidayService has a holiday for today.
                    Assert.NotNull(HolidayService.Instance.CheckTodayHoliday());
                    greeting.Close();
                }
                await Task.Delay(25);
            }
            await run;
            Assert.True(window.IsVisible);
        });
    }
}
