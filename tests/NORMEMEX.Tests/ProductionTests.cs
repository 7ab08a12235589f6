/*
 * Drives production programming end to end through the real main window. Its menu opens the
 * programming window, and a DispatchProxy named Picker answers that window's file pickers with a
 * path the test chooses. Every other window that opens is logged into dialogs and answered with
 * its Ok button, or closed if it has none. Tests program a tag through the USB reader or the MP02
 * path, read the tag back block by block, and compare it with the genbin image or with expected
 * config bytes. Static reader flags are saved by a field initializer and restored in Dispose.
 */
using System.Diagnostics;
using System.Reflection;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using HidApi.Simulation;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Reader;
using NORMEMEX.Configs;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.ICOM;
using NORMEMEX.ViewModels.Tools;
using NORMEMEX.Views;
using NORMEMEX.Views.Tools;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>Production › NFC Programming, Production › Validation and the COM tab, from the main window's menu
/// and view models; dialogs are answered (message boxes: Ok) and file pickers give the file a test names.</summary>
[Collection("Console")]
public sealed class ProductionTests : IDisposable
{
    /// <summary>
    /// CliFixture supplies Dir for output files, State for the tag's state file, and Image.
    /// </summary>
    private readonly CliFixture fx;
    /// <summary>
    /// Snapshot of the three static reader flags taken at construction and written back in Dispose.
    /// </summary>
    private readonly (bool, bool, bool) found = (NativeReader.IsMp02, AppConfig.IsMP02Selected, AppConfig.IsMP02TopMode);
    private readonly List<string> dialogs = new();
    private readonly IDisposable answering;
    /// <summary>
    /// Static, so the first test creates and shows the main window and the later tests reuse it.
    /// </summary>
    private static MainWindow? main;

    public ProductionTests(CliFixture fx)
    {
        this.fx = fx;
        if (main == null)
            (main = new MainWindow { DataContext = App.ServiceProvider.GetService<MainWindowViewModel>() }).Show();
        // Class handler for every Window opened while this test runs; Dispose removes it, so later
        // tests do not log into this list.
        answering = Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Answer(w));
        (NativeReader.IsMp02, AppConfig.IsMP02Selected) = (false, false); // the main window takes the MP02 when it finds one
        File.Delete(fx.State); // a fresh stand-in tag: the driver of dali-driver.json
    }

    public void Dispose()
    {
        answering.Dispose();
        Picker.Answer = null;
        if (NFCDevice.Instance.IsConnected)
            NFCDevice.Instance.Close();
        (NativeReader.IsMp02, AppConfig.IsMP02Selected, AppConfig.IsMP02TopMode) = found;
        Mp02Simulator.Current.Reset();
    }

    private void Answer(Window w)
    {
        // The main and programming windows are driven by the tests themselves, so they are neither
        // logged nor answered.
        if (w is MainWindow or FirmwareBurningWindow)
            return;
        // Logs the window type, the title and every TextBlock text, so assertions can match both
        // where a message came from and what it said.
        dialogs.Add($"{w.GetType().Name} {w.Title}: " + string.Join(" ", w.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text)));
        // Posted to the UI thread, so the click or close runs after the opened-event handler has
        // returned.
        Dispatcher.UIThread.Post(() =>
        {
            if (w.GetLogicalDescendants().OfType<Button>().FirstOrDefault(b => "Ok".Equals(b.Content)) is { } ok)
                ok.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            else
                w.Close();
        });
    }

    /// <summary>
    /// Finds a menu item by its exact header anywhere in the main window; First throws if none
    /// matches.
    /// </summary>
    private static MenuItem Menu(string header) =>
        main!.GetLogicalDescendants().OfType<MenuItem>().First(m => header.Equals(m.Header));

    /// <summary>Production › NFC Programming: the window it opens and its view model.</summary>
    private static async Task<FirmwareBurningViewModel> OpenProgramming()
    {
        FirmwareBurningWindow? window = null;
        // The handler is added before Execute and removed by using, so only the window this
        // command opens is caught.
        using var _ = Window.WindowOpenedEvent.AddClassHandler<FirmwareBurningWindow>((w, _) => window = w);
        Menu("NFC Programming").Command!.Execute(null);
        // Polls every 10 ms, with no timeout, until the window appears.
        while (window == null)
            await Task.Delay(10);
        // Replaces the window's storage provider before any Load, so its file pickers return
        // Picker.Answer.
        Picker.Install(window);
        return (FirmwareBurningViewModel)window.DataContext!;
    }

    private static async Task Load(FirmwareBurningViewModel vm, string file)
    {
        Picker.Answer = file;
        // Answer is set before Execute because the command opens the picker while it runs.
        await vm.SyncLocalCommand.Execute();
    }

    private static void ConnectReader()
    {
        // Takes the first device that UpdateDevices reports and opens it; NFCDevice.Instance is
        // process-wide, so Dispose closes it.
        NFCDevice.Instance.SelectDevice(NFCDevice.Instance.UpdateDevices()[0].DeviceID);
        NFCDevice.Instance.Open();
    }

    /// <summary>The tag's first count bytes, read four blocks at a time.</summary>
    private static byte[] ReadTag(int count)
    {
        nint reader = NFCDevice.Instance.CurrentReaderPtr, tag = NativeReader.GetTag(reader, NativeReader.ScanTags(reader)[0]);
        var bytes = new List<byte>();
        // Each pass reads up to 16 bytes as 4-byte blocks. For count 500, the pass at address 496
        // reads min(16, 4) / 4 = 1 block.
        for (int address = 0; address < count; address += 16)
            bytes.AddRange(NativeReader.ReadMultipleBlocks(reader, tag, address, Math.Min(16, count - address) / 4));
        return bytes.ToArray();
    }

    /// <summary>A 500-byte programming image: the example driver with its validation bytes ("DNLD" at 496).</summary>
    private async Task<string> Image()
    {
        string bin = Path.Combine(fx.Dir, "image.bin");
        // Runs the CLI genbin command on the example image config and writes image.bin into the
        // fixture directory.
        await CliTests.Run("genbin", "--config=" + CliTests.Example("dali-image.json"), "--out=" + bin);
        return bin;
    }

    [AvaloniaFact]
    public async Task A_bin_image_is_programmed_once_verified_and_reported_in_a_log()
    {
        ConnectReader();
        var vm = await OpenProgramming();
        string image = await Image();
        await Load(vm, image);
        Assert.Equal(("Binary Format: image.bin", "NFC DALI 40W", true), (vm.BinFileSourcePath, vm.BasicInfoSubpageViewModel.ProductModel, vm.CanBurn));

        // "onetime" programs a single tag and returns, so the success count is checked right away.
        await vm.GoToWorkCommand.Execute("onetime");
        Assert.Equal(1, vm.BurnSuccessCount);
        Assert.Equal(File.ReadAllBytes(image), ReadTag(500));

        // The same Answer serves the save picker, so the report is written to report.log.
        string log = Picker.Answer = Path.Combine(fx.Dir, "report.log");
        await vm.ExportReportCommand.Execute();
        // One line for the one programmed tag, with Result Success and an empty Reason.
        Assert.Matches(@"^Index:1;IDD:E00226\w{10};TaskID:[-\w]+;TaskName:NFC DALI 40W;Timestamp:[-: .\d]+;Result:Success;Reason:$", File.ReadAllText(log).Trim());
    }

    [AvaloniaFact]
    public async Task Automatic_mode_programs_the_mp02_tag_until_stopped()
    {
        (AppConfig.IsMP02Selected, AppConfig.IsMP02TopMode, NativeReader.IsMp02) = (true, false, true);
        NativeReader.SetMp02TopOrFront(1);
        var vm = await OpenProgramming();
        string image = await Image();
        await Load(vm, image);

        var work = vm.GoToWorkCommand.Execute("auto").ToTask();
        // Waits at most 300 × 20 ms = 6 s for the first success before cancelling the automatic
        // loop.
        for (int i = 0; i < 300 && vm.BurnSuccessCount == 0; i++)
            await Task.Delay(20);
        await vm.CancelWorkCommand.Execute();
        await work;
        // One success, no failure and one simulator beep while the loop ran.
        Assert.Equal((1, 0, 1), (vm.BurnSuccessCount, vm.BurnFailCount, Mp02Simulator.Current.Beeps));
        Assert.Equal(File.ReadAllBytes(image), ReadTag(500));
    }

    [AvaloniaFact]
    public async Task An_enc_config_sets_the_oem_password_and_writes_its_functions()
    {
        // [..^3] drops the example config's last three characters. The appended text adds a
        // password-protection function with passwords 1 to 4, then closes with ]}} again.
        string json = File.ReadAllText(CliTests.Example("dali-config.json")).TrimEnd()[..^3] + """
            ,{"name":"nfc_data_func_password_protection","alias":"OEM_Protection","props":[
              {"name":"password1","value":1},{"name":"password2","value":2},{"name":"password3","value":3},{"name":"password4","value":4}]}]}}
            """;
        string enc = Path.Combine(fx.Dir, "oem.enc");
        // Saved encrypted, as the .enc loader reads it.
        EncryptTextHelper.SavePlainTextToEncryptedFile(enc, json);
        ConnectReader();
        var vm = await OpenProgramming();
        await Load(vm, enc);
        Assert.Contains(dialogs, d => d.StartsWith("ExportConfigWindow")); // the summary

        await vm.GoToWorkCommand.Execute("onetime");
        Assert.Equal(1, vm.BurnSuccessCount);
        // 0x1F0 = 496 bytes covers each tag range checked below.
        byte[] tag = ReadTag(0x1F0);
        Assert.Equal(Convert.FromHexString("02BC02BC"), tag[0x24..0x28]); // AOC 700 mA
        Assert.Equal(Convert.FromHexString("05FF"), tag[0x2C..0x2E]);    // DALI short addresses 5, 255
        Assert.Equal(Convert.FromHexString("01020304"), tag[0x7C..0x80]); // the OEM password (password1-4 of nfc_data_func_password_protection)
        byte[] state = File.ReadAllBytes(fx.State);                     // the tag's area now needs its password
        Assert.Equal((byte)0x05, state[2048 + 12]);
        Assert.Equal(Convert.FromHexString("AA11BB22CC33DD44"), state[(2048 + 21)..(2048 + 29)]);
    }

    [AvaloniaFact]
    public async Task A_wrong_or_foreign_file_and_a_missing_reader_get_the_programs_messages()
    {
        var vm = await OpenProgramming();
        await Load(vm, fx.Image); // the 40-byte genbin image of dali-driver.json: no validation bytes
        string foreign = Path.Combine(fx.Dir, "foreign.enc");
        File.WriteAllText(foreign, "not an encrypted configuration");
        await Load(vm, foreign);
        Assert.False(vm.CanBurn);
        await Load(vm, await Image());
        await vm.GoToWorkCommand.Execute("onetime"); // no reader connected
        // Each entry is cut after its first space, dropping the window type and leaving title and
        // text; the four messages come in call order.
        Assert.Equal(["Error: ✖ Unknown config type!", "Error: ✖ Load file failure.", "Tips: ✔ Read local config successfully!",
            "Error: ✖ Please connect to NFC Reader."], dialogs.Select(d => d[(d.IndexOf(' ') + 1)..]));
    }

    [AvaloniaFact]
    public async Task Production_validation_opens_the_validation_window()
    {
        Menu("Validation").Command!.Execute(null);
        // Waits up to 100 × 10 ms = 1 s for the class handler to log the first window.
        for (int i = 0; i < 100 && dialogs.Count == 0; i++)
            await Task.Delay(10);
        // Single also shows that no other window opened.
        Assert.StartsWith("ValidationWindow Validation", Assert.Single(dialogs));
    }

    [AvaloniaFact]
    public async Task The_com_tab_connects_to_the_serial_driver_and_reads_its_aoc()
    {
        var vm = App.ServiceProvider.GetService<COMInterfaceViewModel>();
        // Starts the Python serial driver script; its first output line is "port: " followed by
        // the port name, which the next line slices out.
        using var driver = Process.Start(new ProcessStartInfo("python3", [Path.Combine(AppContext.BaseDirectory, "serial", "serial_sim.py"), "--aoc", "700"])
            { RedirectStandardOutput = true })!;
        string port = driver.StandardOutput.ReadLine()!["port: ".Length..];
        var output = new StringWriter();
        var console = Console.Out;
        // The frames are checked in console output, so the console is captured here and restored
        // in finally, which also kills the driver process.
        Console.SetOut(output);
        try
        {
            vm.SelectedDevice = port;
            await vm.ConnectCommand.Execute();
            await vm.TestCommand.Execute();
            // A port name that does not exist makes the second connect fail, and the output must
            // end with that message.
            vm.SelectedDevice = port + "-absent";
            await vm.ConnectCommand.Execute();
        }
        finally
        {
            Console.SetOut(console);
            driver.Kill();
        }
        // Each run of whitespace, including newlines, becomes one space, so byte sequences split
        // across lines still match.
        string text = Regex.Replace(output.ToString(), @"\s+", " ");
        Assert.Contains("0x05 0x03 0x01 0x02 ", text);          // INIT: firmware 1.2
        Assert.Contains("0x06 0x42 0x15 0x02 0xBC ", text);     // AOC: 700 mA
        Assert.EndsWith("Send Connect failed! ", text);
    }
}

/// <summary>The file pickers as a user answers them: the file a test names. Avalonia's storage interfaces are not for
/// user code, so a proxy answers the members the program calls; it becomes the window's storage provider.</summary>
public class Picker : DispatchProxy
{
    /// <summary>
    /// Static, so a path set by a test reaches the proxies on the programming window; null makes
    /// both pickers return nothing.
    /// </summary>
    public static string? Answer;
    private string? file;

    /// <summary>
    /// Finds TopLevel's one non-public instance field of type IStorageProvider by reflection and
    /// sets a proxy into it; Single throws if there are none or several.
    /// </summary>
    public static void Install(TopLevel window) =>
        typeof(TopLevel).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Single(f => f.FieldType == typeof(IStorageProvider))
            .SetValue(window, Create<IStorageProvider, Picker>());

    private static IStorageFile? Picked()
    {
        if (Answer is null)
            return null;
        // A second proxy instance plays the picked file and keeps the path in its own file field.
        var picked = Create<IStorageFile, Picker>();
        ((Picker)(object)picked).file = Answer;
        return picked;
    }

    /// <summary>
    /// Dispatches by member name. The provider members return the picked file, and the file members
    /// act on its path. Any other member throws NotSupportedException, so an unexpected call shows
    /// up.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
    {
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(Picked() is { } f ? [f] : []),
        "SaveFilePickerAsync" => Task.FromResult(Picked()),
        "get_Name" => Path.GetFileName(file),
        "get_Path" => new Uri(file!),
        "OpenReadAsync" => Task.FromResult<Stream>(File.OpenRead(file!)),
        "OpenWriteAsync" => Task.FromResult<Stream>(File.Create(file!)),
        "Dispose" => null,
        _ => throw new NotSupportedException(method.Name),
    };
}
