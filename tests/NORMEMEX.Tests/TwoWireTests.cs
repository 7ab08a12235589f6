/*
 * Tests the 2-Wire tab, the MP02 configuration panel and the MP02 firmware updates headlessly
 * against the process-wide Mp02Simulator, which the constructor and Dispose reset around each
 * test. Jobs report through message boxes: a static class handler records every window opened, Box
 * waits for a box with given text and closes it, and Done bounds a job at 60 seconds. Firmware
 * jobs fetch from a Python stub server that FirmwareServer starts on the program's server port for
 * the whole class. File-picking views get a DispatchProxy Picker that answers with the static
 * _pickedFile, and HexFile writes the Intel HEX files those views pick.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Headless.XUnit;
using HidApi.Simulation;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Common.Utils;
using NORMEMEX.Configs;
using NORMEMEX.Interfaces;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.NFCMP02;
using NORMEMEX.ViewModels.Settings;
using NORMEMEX.ViewModels.TwoWire;
using NORMEMEX.Views.Settings;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>stubs/server on the program's server port, for the
/// MP02 firmware jobs.</summary>
public sealed class FirmwareServer : IDisposable
{
    /// <summary>
    /// The stub server process, killed on Dispose.
    /// </summary>
    private readonly Process? _server;

    /// <summary>
    /// Starts the stub server and blocks until it accepts connections, so firmware tests do not
    /// race its start-up.
    /// </summary>
    public FirmwareServer()
    {
        // The program's server address (ShellTests gives it a free port before any test runs).
        int port = new Uri(AppConfig.ServerUrl).Port;
        // Walks up from the test output folder until a folder holding stubs/server/server.py is
        // found; Parent! throws at the root if none is.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "stubs", "server", "server.py"))) dir = dir.Parent!;
        // Runs python3 from the PATH and passes the port as the script's argument.
        _server = Process.Start("python3", $"\"{Path.Combine(dir.FullName, "stubs", "server", "server.py")}\" {port}");
        // Tries to connect up to 100 times, 50 ms apart, about 5 seconds; after that it goes on
        // whether or not the server answers.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); break; }
            catch (SocketException) { Thread.Sleep(50); }
        }
    }

    public void Dispose()
    {
        _server?.Kill();
        _server?.Dispose();
    }
}

/// <summary>The 2-Wire tab, the MP02 panel and the firmware updates against the simulated MP02.</summary>
[Collection("MP02")]
public class TwoWireTests : IClassFixture<FirmwareServer>, IDisposable
{
    /// <summary>
    /// The class handler below fills this with every window opened in the process, across tests;
    /// Dispose closes and clears it.
    /// </summary>
    private static readonly List<Window> Opened = new();
    /// <summary>
    /// The Picker hands this path to the next open-file dialog; when it is null, the dialog returns
    /// no files.
    /// </summary>
    private static string? _pickedFile;

    static TwoWireTests()
    {
        // Registered once per process in the static constructor, so windows opened by the program
        // are seen, not just those the tests open.
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Opened.Add(w));
    }

    private readonly string _dir = Directory.CreateTempSubdirectory("normemex-2wire").FullName;
    /// <summary>
    /// Holds the ignored firmware version from before the test; Dispose restores it when a test
    /// changes it.
    /// </summary>
    private readonly string _ignored = AppConfig.GetIngoredVersion();

    /// <summary>
    /// Every test starts from a fresh simulated MP02.
    /// </summary>
    public TwoWireTests() => Mp02Simulator.Current.Reset();

    public void Dispose()
    {
        // Closes whatever the test left open, such as the tab windows ShowTwoWireTab opens.
        foreach (var w in Opened.ToList()) w.Close();
        Opened.Clear();
        Mp02Simulator.Current.Reset();
        // Clears the flag the beta upgrade sets.
        AppConfig.IsTestFirmwareUpdate = false;
        if (AppConfig.GetIngoredVersion() != _ignored) AppConfig.WriteAppVersion(_ignored);
        Directory.Delete(_dir, true);
    }

    private static TwoWireInterfaceViewModel TwoWire => App.ServiceProvider.GetService<TwoWireInterfaceViewModel>();

    /// <summary>Waits for the message box with this text, closes it and gives its text.</summary>
    private static async Task<string> Box(string text)
    {
        // Up to 3000 rounds with at least 10 ms each, so the wait lasts at least 30 seconds.
        for (int i = 0; i < 3000; i++)
        {
            foreach (var w in Opened.ToList())
            {
                string all = string.Join(" ", w.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text));
                // Message boxes are the windows whose content is a StackPanel, and the text match
                // runs on all their TextBlocks joined with spaces.
                if (w.Content is StackPanel && all.Contains(text))
                {
                    // The window is removed before closing, so later searches and Dispose do not
                    // see it again.
                    Opened.Remove(w);
                    w.Close();
                    return all;
                }
            }
            await Task.Delay(10);
        }
        throw new TimeoutException("No message box: " + text);
    }

    /// <summary>Awaits a job, or fails naming the message boxes that hold it up.</summary>
    private static async Task Done(Task job)
    {
        // Races the job against 60 seconds; on timeout the texts of every recorded window go into
        // the exception to show which box is waiting.
        if (await Task.WhenAny(job, Task.Delay(60000)) != job)
            throw new TimeoutException(string.Join(" | ", Opened.Select(w => string.Join(" ", w.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text)))));
        // Awaited again so an exception from the job surfaces.
        await job;
    }

    /// <summary>
    /// Clicks by raising the Click routed event on the first matching button in the logical tree.
    /// </summary>
    private static void Click(Control root, Func<Button, bool> which) =>
        root.GetLogicalDescendants().OfType<Button>().First(which).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    /// <summary>
    /// Writes the file in the test's temp folder and returns its path; code byte x holds x*7 cut to
    /// one byte, for x = 0 to 299.
    /// </summary>
    private string HexFile(string name)
    {
        // 300 code bytes (two 240-byte blocks), Intel HEX records of 16 bytes at 0x08002000.
        var lines = new List<string> { ":020000040800F2" };
        // a runs 0, 16, …, 288, giving 19 data records; the last holds 300 - 288 = 12 bytes.
        for (int a = 0; a < 300; a += 16)
        {
            // The header is the byte count, address high byte 0x20, address low byte and type 0x00
            // for data; the extended-address record above supplies 0x0800 as the upper 16 address
            // bits.
            var rec = new List<byte> { (byte)Math.Min(16, 300 - a), 0x20, (byte)a, 0x00 };
            rec.AddRange(Enumerable.Range(a, rec[0]).Select(x => (byte)(x * 7)));
            // Carries a's high byte into the address, so at a = 256 the address becomes 0x2100.
            rec[1] += (byte)(a >> 8);
            // The checksum is the two's complement of the sum of all record bytes, cut to one
            // byte, so each record's bytes add to zero modulo 256.
            rec.Add((byte)-rec.Aggregate(0, (s, b) => s + b));
            lines.Add(":" + Convert.ToHexString(rec.ToArray()));
        }
        // End-of-file record.
        lines.Add(":00000001FF");
        string path = Path.Combine(_dir, name);
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>The tab in a window whose file picker answers with the file a test names.</summary>
    private static TwoWireInterfaceView ShowTwoWireTab()
    {
        // Builds the view in a fresh window whose storage provider is a Picker proxy, set into the
        // one private TopLevel field of type IStorageProvider.
        var view = new TwoWireInterfaceView();
        var window = new Window { Content = view };
        typeof(TopLevel).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Single(f => f.FieldType == typeof(IStorageProvider))
            .SetValue(window, DispatchProxy.Create<IStorageProvider, Picker>());
        window.Show();
        return view;
    }

    [AvaloniaFact]
    public async Task Two_wire_read_fills_the_pages_the_driver_supports()
    {
        // OnRead(true) reads the simulated driver, and the values below are the ones the simulator
        // starts with.
        await Done(TwoWire.OnRead(true));

        var config = TwoWire.TwoWireConfig;
        Assert.False(TwoWire.ShowStartUpPage);
        Assert.Equal("NAFSCB50-120277-600-1200 010V-W", TwoWire.ProductBasicInfo.ProductModel);
        Assert.Equal("1.2", ((ProductInfoViewModel)config.ProductInfoViewModel).FirmwareVersion);
        Assert.Equal(700, ((AocViewModel)config.AocViewModel).AOCCurrentValue);
        Assert.Equal(9.0, ((Dim010vViewModel)config.Dim010VViewModel).MaxDimVol);
        // The simulator counts system-on time, so only a lower bound is checked.
        Assert.True(((DiagnosticsViewModel)config.DiagnosticsViewModel).SystemOnTime >= 10);
        Assert.Equal("68", ((FailureCountViewModel)config.FailureCountViewModel).DriverHighestTemperature);
    }

    [AvaloniaFact]
    public async Task Two_wire_write_all_then_one_item_and_a_new_read_shows_them()
    {
        await Done(TwoWire.OnRead(true));
        var config = TwoWire.TwoWireConfig;
        var aoc = (AocViewModel)config.AocViewModel;
        var lamp = (LampOnTimeViewModel)config.LampOnTimeViewModel;
        var dim = (Dim010vViewModel)config.Dim010VViewModel;
        // Select all writes every page, and the simulator beeps once per completed write.
        TwoWire.IsSelectAll = true;
        aoc.AOCCurrentValue = 900;
        lamp.LampOnTimeInHours = 12.5;
        dim.MinOutput = 5;
        await Done(TwoWire.OnWrite());
        Assert.Equal(1, Mp02Simulator.Current.Beeps);

        // Only AOC is checked, so AOC 1000 is written and MinOutput 8 is not; the read gives back
        // 5, and lamp-on time stays 12.5.
        TwoWire.IsSelectAll = false;
        aoc.IsChecked = true;
        aoc.AOCCurrentValue = 1000;
        dim.MinOutput = 8;
        await Done(TwoWire.OnWrite());
        Assert.Equal(2, Mp02Simulator.Current.Beeps);

        await Done(TwoWire.OnRead(true));
        Assert.Equal(1000, aoc.AOCCurrentValue);
        Assert.Equal(12.5, lamp.LampOnTimeInHours);
        Assert.Equal(5, dim.MinOutput);

        // a lamp-on time left as read goes back to the second, not as the tenth of an hour shown
        var time = NFCProtocol.Instance.ReadLampOnTime();
        // 45100 s is 12.527… hours, shown as 12.5; writing the shown value back would give 12.5 ×
        // 3600 = 45000, so the full write must keep 45100.
        var seconds = CommonUtils.SpitInt32ToBytes(45100);
        (time.set_lamp_on_time_0, time.set_lamp_on_time_1, time.set_lamp_on_time_2, time.set_lamp_on_time_3) = (seconds[0], seconds[1], seconds[2], seconds[3]);
        NFCProtocol.Instance.WriteLampOnTime(time);
        // The driver value is changed underneath the program, then read and written back
        // unchanged.
        await Done(TwoWire.OnRead(true));
        TwoWire.IsSelectAll = true;
        await Done(TwoWire.OnWrite());
        time = NFCProtocol.Instance.ReadLampOnTime();
        Assert.Equal(45100, CommonUtils.BytesToLong([time.set_lamp_on_time_0, time.set_lamp_on_time_1, time.set_lamp_on_time_2, time.set_lamp_on_time_3], false));
    }

    [AvaloniaFact]
    public async Task Two_wire_driver_upgrade_from_a_hex_file_gives_the_driver_its_version()
    {
        // the driver the program finds when started with MP02_SIM_DRIVER=6.43
        Environment.SetEnvironmentVariable("MP02_SIM_DRIVER", "6.43");
        // The reset picks up MP02_SIM_DRIVER, and clearing it right after keeps later resets on
        // the default driver.
        Mp02Simulator.Current.Reset();
        Environment.SetEnvironmentVariable("MP02_SIM_DRIVER", null);
        // The file name carries the driver type 6.43 and version 1.3, which the transfer checks.
        _pickedFile = HexFile("6.43_v1.3.hex");
        var view = ShowTwoWireTab();

        // The transfer button is the one whose StackPanel content has a Label reading Firmware
        // Transfer.
        Click(view, b => b.Content is StackPanel p && p.Children.OfType<Label>().Any(l => "Firmware Transfer".Equals(l.Content)));

        Assert.Contains("data transferred successfully", await Box("data transferred successfully"));
        var ident = NFCProtocol.Instance.ReadIdentification();
        // Version 1.3 reads back as FirmwareRevisionLow 1 and FirmwareRevisionHigh 3.
        Assert.Equal((1, 3), (ident.FirmwareRevisionLow, ident.FirmwareRevisionHigh));
    }

    [AvaloniaFact]
    public async Task Two_wire_upgrade_refuses_a_hex_file_without_type_and_version_in_its_name()
    {
        _pickedFile = HexFile("driver-upgrade.hex");
        var view = ShowTwoWireTab();

        Click(view, b => b.Content is StackPanel p && p.Children.OfType<Label>().Any(l => "Firmware Transfer".Equals(l.Content)));

        await Box("Invalid file name!");
        var ident = NFCProtocol.Instance.ReadIdentification();
        // The refused file leaves the driver at its starting version, 1.2.
        Assert.Equal((1, 2), (ident.FirmwareRevisionLow, ident.FirmwareRevisionHigh));

        _pickedFile = HexFile("6.43_v1.3.hex");
        var lines = File.ReadAllLines(_pickedFile);
        // Characters 0 to 8 are the colon, byte count, address and type, and 9 and 10 are the
        // first code byte; it becomes FF while the checksum stays, so the record no longer sums to
        // zero.
        lines[1] = lines[1][..9] + "FF" + lines[1][11..]; // a code byte changed, its checksum kept
        File.WriteAllLines(_pickedFile, lines);
        view = ShowTwoWireTab();
        Click(view, b => b.Content is StackPanel p && p.Children.OfType<Label>().Any(l => "Firmware Transfer".Equals(l.Content)));
        await Box("Failed to parse the driver upgrade file!");
    }

    [AvaloniaFact]
    public async Task Without_the_programmer_the_two_wire_read_says_so()
    {
        // The start-up page is on and the programmer unplugged, so after the failed read the page
        // must still be shown.
        TwoWire.ShowStartUpPage = true;
        Mp02Simulator.Current.Plugged = false;
        HIDDeviceHandler.Instance.ScanDevices(false); // what a USB unplug event makes the program do
        try
        {
            // The read is started first and awaited only after its box is closed.
            var read = TwoWire.OnRead(true);
            await Box("No tag was found!");
            await Done(read);
            Assert.True(TwoWire.ShowStartUpPage);
        }
        finally
        {
            // The programmer is plugged back and rescanned in finally, so later tests find it.
            Mp02Simulator.Current.Plugged = true;
            HIDDeviceHandler.Instance.ScanDevices(false);
        }
    }

    [AvaloniaFact]
    public async Task MP02_panel_reads_writes_and_exports_the_groups_the_driver_reports()
    {
        // The MP02 panel comes from its own service provider.
        var panel = App.NFCMP02ServiceProvider.GetService<MP02InterfaceViewModel>();
        var config = panel.MP02Config;
        await Done(panel.OnRead(true));
        Assert.False(panel.ShowStartUpPage);
        Assert.Equal("NAFSCB50-120277-600-1200 010V-W", panel.ProductBasicInfo.ProductModel);
        Assert.Equal(700, config.AocViewModel.AOCCurrentValue);

        config.AocViewModel.AOCCurrentValue = 800;
        config.EndOfLifeViewModel.IsEnabled = true;
        config.EndOfLifeViewModel.LuminaireEndOfLife = 90;
        config.LampOnTimeViewModel.LampOnTimeInHours = 3;
        await Done(panel.OnWrite());
        Assert.Equal(1, Mp02Simulator.Current.Beeps);
        // Zeroed before the read, so the asserts show the values came back from the driver.
        config.AocViewModel.AOCCurrentValue = 0;
        config.EndOfLifeViewModel.LuminaireEndOfLife = 0;
        await Done(panel.OnRead(true));
        Assert.Equal(800, config.AocViewModel.AOCCurrentValue);
        Assert.Equal(90, config.EndOfLifeViewModel.LuminaireEndOfLife);
        Assert.Equal(3, config.LampOnTimeViewModel.LampOnTimeInHours);

        panel.ExportConfig();
        // The message names the saved file, and the regex takes the first absolute path ending in
        // .txt.
        string saved = Regex.Match(await Box("MP02 export saved to: "), @"/\S+\.txt").Value;
        Assert.Contains("\"NFCA\"", File.ReadAllText(saved));
        File.Delete(saved);
    }

    [AvaloniaFact]
    public void MP02_dali_and_dimming_groups_write_and_read_back()
    {
        var config = App.NFCMP02ServiceProvider.GetService<MP02ConfigViewModel>();
        var dali = config.DaliSettingViewModel;
        (dali.DimmingCurve, dali.FadeTime, dali.FadeRate, dali.PowerOnLevel, dali.PowerOnColorTemperature) = (1, 3, 7, 200, 4000);
        config.DaliAddressingViewModel.BaseVM.Channel01VM.DALIAddress =
            config.DaliAddressingViewModel.BaseVM.Channel01VM.AddressList.First(a => a.Value == 12);
        config.DimmingLimitViewModel.BaseVM.Channel01VM.Enabled = true;
        config.DimmingLimitViewModel.BaseVM.Channel01VM.MinLevelLimitVM.Value = 10;
        config.DimmingLimitViewModel.BaseVM.Channel01VM.MaxLevelLimitVM.Value = 90;
        config.DCEmergencyViewModel.BaseVM.Channel01VM.Enabled = true;
        config.DCEmergencyViewModel.BaseVM.Channel01VM.EmergencyLevelVM.Value = 30;
        config.StartUpTimeViewModel.StartUpTime = 5;
        IFunction[] groups = [dali, config.DaliAddressingViewModel, config.DimmingLimitViewModel, config.DCEmergencyViewModel, config.StartUpTimeViewModel];

        // Each group's Writing must return non-null, and CheckAfterCompleting must return an empty
        // string.
        foreach (var f in groups) Assert.NotNull(f.Writing());
        foreach (var f in groups) Assert.Equal(string.Empty, f.CheckAfterCompleting());

        // Two values are zeroed, so the read must restore them.
        dali.PowerOnLevel = 0;
        config.StartUpTimeViewModel.StartUpTime = 0;
        foreach (var f in groups) Assert.True(f.Reading(new ReadingParameters()));
        Assert.Equal((200, 4000, 3, 7), (dali.PowerOnLevel, dali.PowerOnColorTemperature, dali.FadeTime, dali.FadeRate));
        Assert.Equal(5, config.StartUpTimeViewModel.StartUpTime);
    }

    [AvaloniaFact]
    public void MP02_colour_corridor_and_memory_bank_groups_write_and_read_back_but_memory_bank_01_does_not_fit_a_report()
    {
        var config = App.NFCMP02ServiceProvider.GetService<MP02ConfigViewModel>();
        (config.TunableWhiteViewModel.WarmAOC, config.TunableWhiteViewModel.TCWarmest, config.TunableWhiteViewModel.TCCoolest) = (500, 2700, 6500);
        config.IntelligentCloViewModel.Enabled = true;
        config.IntelligentCloViewModel.TemperatureDifference = 5;
        IFunction[] groups = [config.TunableWhiteViewModel, config.CorridorViewModel, config.IntelligentCloViewModel, config.MemoryBank207ViewModel];

        foreach (var f in groups) Assert.NotNull(f.Writing());
        foreach (var f in groups) Assert.Equal(string.Empty, f.CheckAfterCompleting());
        // Zeroed, so the read must restore 6500.
        config.TunableWhiteViewModel.TCCoolest = 0;
        foreach (var f in groups) Assert.True(f.Reading(new ReadingParameters()));
        Assert.Equal(6500, config.TunableWhiteViewModel.TCCoolest);
        Assert.True(config.IntelligentCloViewModel.Enabled);

        // 126 data bytes make a 135-byte frame: the HID write refuses it, the read-back check fails.
        config.MemoryBank01ViewModel.Writing();
        Assert.NotEqual(string.Empty, config.MemoryBank01ViewModel.CheckAfterCompleting());
    }

    [AvaloniaFact]
    public async Task New_MP02_firmware_is_offered_ignored_and_installed_from_the_server()
    {
        var update = (FirmwareUpdateViewModel)new FirmwareUpdateView().DataContext!;
        // An empty ignored version lets the server's 4.0 be offered.
        AppConfig.WriteAppVersion("");
        Assert.True(await update.HasNewVersion());
        Assert.Equal("4.0", update.Version);

        // Ignoring stores 4.0, after which it is no longer offered.
        update.IngoreUpdate();
        Assert.Equal("4.0", AppConfig.GetIngoredVersion());
        Assert.False(await update.HasNewVersion());

        // StartUpdate still installs the held Version although it was ignored.
        var run = update.StartUpdate();
        await Box("Updated successfully");
        await Done(run);
        // Init reports the programmer's firmware version as two bytes, (4, 0) after the update.
        Assert.Equal(((byte)4, (byte)0), MP02UpdateProtocol.Instance.Init());
    }

    [AvaloniaFact]
    public async Task A_block_damaged_on_the_way_fails_its_crc_and_the_update_stops()
    {
        var update = (FirmwareUpdateViewModel)new FirmwareUpdateView().DataContext!;
        // The version is set directly, without asking the server.
        update.Version = "4.0";
        // One fragment is corrupted on the way, so its CRC check fails.
        Mp02Simulator.Current.CorruptFragments = 1;

        var run = update.StartUpdate();
        await Box("Update aborted: Some blocks failed to transfer");
        await Done(run);
        // The programmer keeps its starting version, 3.9.
        Assert.Equal(((byte)3, (byte)9), MP02UpdateProtocol.Instance.Init());
    }

    [AvaloniaFact]
    public async Task Beta_firmware_is_downloaded_and_flashed()
    {
        var beta = new MP02UpgradeViewModel();
        // Asks the stub server for the beta version, 4.1.
        await Done(beta.GetVersion());
        Assert.Equal("4.1", beta.ServiceVersion);

        var run = beta.StartUpgradeCommand.Execute().ToTask();
        await Box("Updated successfully");
        await Done(run);
        Assert.Equal(((byte)4, (byte)1), MP02UpdateProtocol.Instance.Init());
        // Beta flashing sets this flag, and Dispose clears it.
        Assert.True(AppConfig.IsTestFirmwareUpdate);
    }

    [AvaloniaFact]
    public async Task A_wrong_beta_password_starts_no_update()
    {
        var view = new MP02UpgradeView();
        new Window { Content = view }.Show();
        ((MP02UpgradeViewModel)view.DataContext!).InputPassword = "1234";

        // btn_upgrade starts the password check; 1234 is refused, so no update runs and the
        // version stays 3.9.
        Click(view, b => b.Name == "btn_upgrade");

        await Box("Incorrect password");
        Assert.Equal(((byte)3, (byte)9), MP02UpdateProtocol.Instance.Init());
    }

    /// <summary>Avalonia's storage interfaces are not for user classes: a proxy answers the two calls the views make.</summary>
    public class Picker : DispatchProxy
    {
        /// <summary>
        /// The path of the file this proxy stands for when it acts as an IStorageFile; it stays
        /// unset on the provider proxy.
        /// </summary>
        public string? File;

        /// <summary>
        /// One proxy type serves both roles: as provider it answers the open dialog with
        /// _pickedFile, and as a file it gives its name and a read stream.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(_pickedFile is { } f ? [Picked(f)] : []),
            "get_Name" => Path.GetFileName(File),
            "OpenReadAsync" => Task.FromResult<Stream>(System.IO.File.OpenRead(File!)),
            "Dispose" => null,
            _ => throw new NotSupportedException(method.Name)
        };

        /// <summary>
        /// Wraps the path in a second Picker proxy, cast through object to set its File.
        /// </summary>
        private static IStorageFile Picked(string path)
        {
            var file = DispatchProxy.Create<IStorageFile, Picker>();
            ((Picker)(object)file).File = path;
            return file;
        }
    }
}
