/*
 * Headless UI tests that drive the NFC tab and the diagnostic tools against a simulated tag. Each
 * test builds a fresh tag from an example driver configuration with Tag, then runs read, write,
 * import, export or dump jobs through Run and checks the tag's bytes. Run waits for the job's
 * progress window or message box and then closes it. NfcTabFixture points the simulator's state
 * and seed files into a temporary folder shared by the whole class, and PickedFile answers the
 * file dialogs that headless windows lack. Tests share one static owner window and the view model
 * from the service provider, and each test resets the reader state it depends on before using it.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using HidApi.Simulation;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Helpers;
using NORMEMEX.Common.Programs;
using NORMEMEX.Common.Reader;
using NORMEMEX.Configs;
using NORMEMEX.Settings;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.Controls.Configs;
using NORMEMEX.ViewModels.INFC;
using NORMEMEX.Views;
using NORMEMEX.Views.INFC;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>The libreader stand-in's tag in a temp folder (env set with libc setenv, put back after).</summary>
public sealed class NfcTabFixture : IDisposable
{
    /// <summary>
    /// setenv from the C library, with overwrite set to 1 so that any value already there is
    /// replaced.
    /// </summary>
    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// A new, uniquely named folder under the system temp directory, created once per fixture and
    /// removed in Dispose.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("normemex-nfc").FullName;
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the variables as they were
    /// before the fixture changed them.
    /// </summary>
    private readonly string? _state = Environment.GetEnvironmentVariable("LIBREADER_SIM_STATE"),
        _seed = Environment.GetEnvironmentVariable("LIBREADER_SIM_SEED");

    public NfcTabFixture()
    {
        // Both paths point into Dir, so the tests write the seed and read the state by plain file
        // access.
        setenv("LIBREADER_SIM_STATE", Path.Combine(Dir, "tag.state"), 1);
        setenv("LIBREADER_SIM_SEED", Path.Combine(Dir, "seed.bin"), 1);
    }

    public void Dispose()
    {
        // A variable that was unset before comes back as an empty string rather than being
        // removed.
        setenv("LIBREADER_SIM_STATE", _state ?? "", 1);
        setenv("LIBREADER_SIM_SEED", _seed ?? "", 1);
        // Recursive delete removes the seed, the state and every export or dump file the tests
        // wrote.
        Directory.Delete(Dir, true);
    }
}

/// <summary>The file the next open or save dialog of a window picks (headless windows have no
/// dialogs; Avalonia's storage interfaces are not for user code, so a proxy answers the two calls).</summary>
public class PickedFile : DispatchProxy
{
    /// <summary>
    /// The single file both picker calls return, set by Into before the proxy is installed.
    /// </summary>
    private IStorageFile _file = null!;

    /// <summary>
    /// Installs a proxy as the window's storage provider so that its next open or save picker
    /// returns the file at path, whatever the picker options are.
    /// </summary>
    public static void Into(TopLevel window, string path)
    {
        // DispatchProxy.Create builds an object implementing IStorageProvider whose every call
        // goes to Invoke below.
        var provider = Create<IStorageProvider, PickedFile>();
        ((PickedFile)(object)provider)._file = (IStorageFile)Activator.CreateInstance(
            typeof(IStorageFile).Assembly.GetType("Avalonia.Platform.Storage.FileIO.BclStorageFile")!, new FileInfo(path))!;
        // Replaces the value in TopLevel's private _storageProvider field, so this window's picker
        // calls go to the proxy.
        typeof(TopLevel).GetField("_storageProvider", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(window, provider);
    }

    /// <summary>
    /// The open picker returns a one-item list and the save picker returns the file itself; any
    /// other member throws NotSupportedException naming the method.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
    {
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>([_file]),
        "SaveFilePickerAsync" => Task.FromResult<IStorageFile?>(_file),
        _ => throw new NotSupportedException(method.Name),
    };
}

/// <summary>The NFC tab's jobs through NFCInterfaceViewModel and its sub-page view models, on the
/// libreader stand-in's tag (or the MP02 stand-in's), with the progress window and message boxes
/// shown over a window of the test's own.</summary>
public class NfcTabTests(NfcTabFixture fx) : IClassFixture<NfcTabFixture>
{
    /// <summary>
    /// Resolved from App.ServiceProvider on every access rather than stored.
    /// </summary>
    private static NFCInterfaceViewModel Vm => App.ServiceProvider.GetService<NFCInterfaceViewModel>();
    /// <summary>
    /// Static, so every test in the class shows its jobs over this same window.
    /// </summary>
    private static readonly Window Owner = new();

    /// <summary>A fresh stand-in tag holding the image of an example driver, and the USB reader
    /// connected as Settings › Interface does it.</summary>
    private void Tag(string example)
    {
        // Chained assignment: LocalMode, NativeReader.IsMp02 and AppConfig.IsMP02Selected all
        // become false, undoing what the MP02 test or earlier state left behind.
        AppConfig.IsMP02Selected = NativeReader.IsMp02 = App.ServiceProvider.GetService<GlobalSetting>().LocalMode = false;
        // The seed file gets the generated image of the example driver.
        File.WriteAllBytes(Path.Combine(fx.Dir, "seed.bin"), Image(example));
        // Removes the state an earlier test left, so the tag starts again from the new seed.
        File.Delete(Path.Combine(fx.Dir, "tag.state"));
        // The reader is closed before selecting device 1 and reopened, in that order; the last
        // test leaves it closed.
        NFCDevice.Instance.Close();
        NFCDevice.Instance.SelectDevice(1);
        Assert.True(NFCDevice.Instance.Open());
    }

    /// <summary>
    /// Builds the tag image by passing the example's JSON text, found through CliTests.Example, to
    /// GenBinHelper with the app's ProgramInitializer.
    /// </summary>
    private static byte[] Image(string example) =>
        GenBinHelper.GenBinFromConfigContent(App.ServiceProvider.GetService<ProgramInitializer>(), File.ReadAllText(CliTests.Example(example)));

    /// <summary>Bytes of the stand-in tag's memory (its state file starts with the memory image).</summary>
    private byte[] TagBytes(int start, int count) => File.ReadAllBytes(Path.Combine(fx.Dir, "tag.state")).AsSpan(start, count).ToArray();

    /// <summary>
    /// Depth-first list of every window owned directly or indirectly; each window comes before the
    /// windows it owns.
    /// </summary>
    private static IEnumerable<Window> Open(Window owner) => owner.OwnedWindows.SelectMany(w => Open(w).Prepend(w));

    /// <summary>
    /// All TextBlock texts inside the window joined with line breaks, used to read a message box's
    /// message.
    /// </summary>
    private static string Text(Window w) => string.Join("\n", w.GetVisualDescendants().OfType<TextBlock>().Select(b => b.Text));

    /// <summary>Runs a job of the tab (or of a window over the test's window) until its progress
    /// window ends or a message box shows; message boxes asking a question are answered Ok. Returns
    /// the progress text or the message, and closes every window the job opened.</summary>
    private static async Task<string> Run(Action job, Window? owner = null)
    {
        // Jobs of a sub-window pass that window as owner; other jobs use the shared Owner.
        owner ??= Owner;
        if (!owner.IsVisible)
            owner.Show();
        // The view model always gets Owner, even when the job runs over another window.
        Vm.SetWindow(Owner);
        job();
        string text = "";
        // Polls every 50 ms, at most 200 times, so a job gets about 10 seconds before Run gives up
        // and returns an empty string.
        for (int i = 0; i < 200 && text == ""; i++)
        {
            await Task.Delay(50);
            foreach (var w in Open(owner))
            {
                // A progress window ends the wait when its tips end with "Completed!", when its
                // content colour is the one compared here, or when a function is reported locked.
                if (w.DataContext is ReadWriteWindowViewModel rw && rw.ProgressTips is { } t
                    && (t.EndsWith("Completed!") || rw.ProgressContentColor == "#E84026" || rw.HasFunctionLocked == true))
                    text = t;
                else if (w.DataContext is null && w.GetVisualDescendants().OfType<Button>().FirstOrDefault(b => b.Content is "Cancel") is { } cancel)
                    w.GetVisualDescendants().OfType<Button>().First(b => b.Content is "Ok").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                else if (w.DataContext is null)
                    text = Text(w);
            }
        }
        // Reversed so owned windows close before their owners; ToList takes a snapshot because
        // closing changes OwnedWindows.
        foreach (var w in Open(owner).Reverse().ToList())
            w.Close();
        // Gives the closes a moment to take effect before the next job starts.
        await Task.Delay(50);
        return text;
    }

    [AvaloniaFact]
    public async Task A_dali_driver_fills_its_pages_and_a_write_lands_on_the_tag()
    {
        Tag("dali-nfc-driver.json");
        Assert.Equal("Read Completed!", await Run(() => Vm.OnRead()));
        var config = Vm.ConfigControlViewModel!;
        // Compares the three read values at once as a tuple.
        Assert.Equal((350, 254, 50), (config.AOCSubpageViewModel.AOCCurrentValue, config.DALISettingSubpageViewModel.Channel01VM.PowerOnLevelValue, config.DCEmergencySubpageViewModel.Channel01VM.EmergencyLevelVM.Value));
        Assert.True(config.LampOnTimeSubpageViewModel.IsSupport && config.PasswordProtectionViewModel.IsSupport);

        config.AOCSubpageViewModel.AOCCurrentValue = 700;
        config.DALISettingSubpageViewModel.Channel01VM.PowerOnLevelValue = 200;
        config.DCEmergencySubpageViewModel.Channel01VM.EmergencyLevelVM.Value = 80;
        config.LampOnTimeSubpageViewModel.Channel01VM.LampOnTimeInHours = 100;
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
        Assert.Equal(Convert.FromHexString("02BC"), TagBytes(0x24, 2));   // AOC 700 mA
        Assert.Equal(0xC8, TagBytes(0x32, 1)[0]);                          // power-on level 200
        Assert.Equal(Convert.FromHexString("50FFFF000000057E40"), TagBytes(0x61, 9)); // emergency 80 %, lamp-on 360000 s

        var channel = config.DALISettingSubpageViewModel.Channel01VM;
        channel.AlogrithmCurve = 0;
        // Setting 0 first makes the assignment of 1 a change even if the curve already was 1.
        channel.AlogrithmCurve = 1; // linear: the product's minimum shows as n / 254
        // For example a minimum of 1 gives 1 / 254 × 100 = 0.39, shown as "0.39".
        Assert.Equal((channel.MinimumLevel!.Value / 254.0 * 100).ToString("0.00"), channel.MinimumLevelProxmi);
    }

    [AvaloniaFact]
    public async Task An_nfc_b_driver_reads_and_writes_its_output_current()
    {
        Tag("nfcb-driver.json");
        Assert.Equal("Read Completed!", await Run(() => Vm.OnRead()));
        // A tab index of 3 shows that the NFC-B page was chosen for this driver.
        Assert.Equal((3, 245), (Vm.TabIndex, Vm.NFCBControlViewModel!.AOCCurrentValue));
        Vm.NFCBControlViewModel.AOCCurrentValue = 300;
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
        Assert.Equal(Convert.FromHexString("13EB"), TagBytes(0x14, 2)); // 300 mA in the driver's PWM ticks
    }

    [AvaloniaFact]
    public async Task A_floor_lamp_reads_and_writes_the_pages_checked()
    {
        Tag("floorlamp-driver.json");
        var lamp = Vm.FloorLampViewModel;
        // Only checked pages are read and written, so AOC and PIR are checked before the read.
        lamp.AocViewModel.IsChecked = lamp.PIRViewModel.IsChecked = true;
        Assert.Equal("Read Completed!", await Run(() => Vm.OnRead()));
        // Tab index 1 is the floor-lamp page; 500 and 60 are the values the example driver holds.
        Assert.Equal((1, 500L, 60L, "1.2.0"), (Vm.TabIndex, lamp.AocViewModel.AocCh1, lamp.PIRViewModel.RunOnTime1, Vm.ProductBasicInfo.FirmwareVersion));
        lamp.AocViewModel.AocCh1 = 600;
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
        // 0x0258 is 600, the new first-channel AOC value.
        Assert.Equal(Convert.FromHexString("0258"), TagBytes(0x24, 2));
    }

    [AvaloniaFact]
    public async Task A_dmx_driver_reads_and_writes_its_settings()
    {
        Tag("dmx-driver.json");
        Assert.Equal("Read Completed!", await Run(() => Vm.OnRead()));
        var dmx = Vm.DMXControlViewModel!;
        Assert.Equal((2, 700, 1, "DMX-1"), (Vm.TabIndex, dmx.Channel01CurrentValue, dmx.DMXStartAddress, dmx.DeviceLabel));
        dmx.DMXStartAddress = 17;
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
        // 0x0011 is the new start address 17.
        Assert.Equal(Convert.FromHexString("0011"), TagBytes(0x28, 2));

        dmx.LogicalCCTWarmest = 3000; // inside the physical range, which starts warmer
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
        Assert.Equal(Convert.FromHexString("014D"), TagBytes(0x64, 2));
    }

    [AvaloniaFact]
    public async Task An_oem_password_locks_a_function_and_a_write_without_it_reports_the_lock()
    {
        Tag("dali-nfc-driver.json");
        await Run(() => Vm.OnRead());
        var pwd = Vm.ConfigControlViewModel!.PasswordProtectionViewModel;
        (pwd.InputOldPassword1, pwd.InputOldPassword2, pwd.InputOldPassword3, pwd.InputOldPassword4) = (1, 2, 3, 4);
        // Locks the AOC function under that password before writing.
        pwd.FullNFCFunctionList.First(f => f.Function == PasswordProtectionFunction.AOC).IsLocked = true;
        Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite())); // "Product has no password …" answered Ok
        // The lock flag byte is set and the password bytes 01 02 03 04 follow the flags.
        Assert.Equal(Convert.FromHexString("000000000100000000000000" + "01020304"), TagBytes(0x70, 16));

        await Run(() => Vm.OnRead());
        Vm.ConfigControlViewModel.AOCSubpageViewModel.AOCCurrentValue = 600;
        // After rereading, the locked AOC value cannot be written, so the job ends with the
        // writing warning instead of completing.
        Assert.Equal("Writing warning!", await Run(() => _ = Vm.OnWrite()));
        Assert.Contains(pwd.WritingFunctions, f => f.Function == PasswordProtectionFunction.AOC && !f.IsWritingSucceded);
        // 0x015E is 350, the value the tag held before, so the tag kept it.
        Assert.Equal(Convert.FromHexString("015E"), TagBytes(0x24, 2));
        // The locked-functions view is shown on its own to check its message text.
        var locked = new IsLockedFunctionsView();
        locked.Show();
        Assert.Contains("The value has been locked", Text(locked));
        locked.Close();
    }

    [AvaloniaFact]
    public async Task A_write_to_the_tag_of_another_product_is_refused()
    {
        Tag("dali-nfc-driver.json");
        await Run(() => Vm.OnRead());
        // Swaps in a tag of another driver after the read, so the write finds a different product.
        Tag("nfcb-driver.json");
        Assert.Equal("Scanned device did not match.", await Run(() => _ = Vm.OnWrite()));
        // The first 0x1C bytes still equal the NFC-B image, so nothing was written.
        Assert.Equal(Image("nfcb-driver.json"), TagBytes(0, 0x1C));
    }

    [AvaloniaFact]
    public async Task Over_the_mp02_programmer_a_read_and_a_write_reach_its_tag()
    {
        // Resets the MP02 simulator before and after, so its tag holds nothing from other tests.
        Mp02Simulator.Current.Reset();
        AppConfig.IsMP02Selected = NativeReader.IsMp02 = true;
        NativeReader.SetMp02TopOrFront(1);
        try
        {
            // The tag is scanned first, then the image is written to it in 4-byte pieces; the
            // slicing needs an image length that is a multiple of 4.
            NativeReader.ScanTags(0);
            byte[] image = Image("dali-nfc-driver.json");
            for (int a = 0; a < image.Length; a += 4)
                NativeReader.WriteMultipleBlocks(0, 255, a, 1, image[a..(a + 4)]);
            Assert.Equal("Read Completed!", await Run(() => Vm.OnRead()));
            Vm.ConfigControlViewModel!.AOCSubpageViewModel.AOCCurrentValue = 500;
            Assert.Equal("Write Completed!", await Run(() => _ = Vm.OnWrite()));
            // 0x01F4 is the new value 500; the next two bytes, 0x015E or 350, stay as the driver
            // image had them.
            Assert.Equal(Convert.FromHexString("01F4015E"), NativeReader.ReadMultipleBlocks(0, 255, 0x24, 1));
        }
        finally
        {
            // Restores the USB reader flags even when an assertion fails, so later tests do not
            // run over the MP02 path.
            AppConfig.IsMP02Selected = NativeReader.IsMp02 = false;
            Mp02Simulator.Current.Reset();
        }
    }

    [AvaloniaFact]
    public async Task Export_writes_the_configuration_as_enc_xml_and_an_html_report()
    {
        Tag("dali-nfc-driver.json");
        await Run(() => Vm.OnRead());
        Vm.OnSave();
        // Single also checks that saving opened exactly one export window over Owner.
        var window = Owner.OwnedWindows.OfType<ExportConfigWindow>().Single();
        var export = (ExportConfigWindowViewModel)window.DataContext!;
        string enc = Path.Combine(fx.Dir, "export.enc"), xml = Path.Combine(fx.Dir, "export.xml"), html = Path.Combine(fx.Dir, "export.html");
        // Each command is run with the picker pointed at its own target file, and with the export
        // window as owner so its message box is found.
        foreach (var (path, command) in new[] { (enc, export.ExportActionCommand), (xml, export.ExportXmlActionCommand), (html, export.ReportActionCommand) })
        {
            PickedFile.Into(window, path);
            Assert.Contains("successfully!", await Run(() => command.Execute().Subscribe(), window));
        }
        window.Close();
        // The encrypted export decrypts to JSON holding the AOC value 350 that was read.
        Assert.Contains("\"aoc_current\",\"value\":350", EncryptTextHelper.DecryptEncryptedContent(File.ReadAllBytes(enc)));
        Assert.Contains("<AOC>350</AOC>", File.ReadAllText(xml));
        Assert.Contains("NFC DALI 40W", File.ReadAllText(html));
        // Resets the XML file's attributes to Normal before the fixture deletes the folder.
        File.SetAttributes(xml, FileAttributes.Normal);
    }

    [AvaloniaFact]
    public async Task Imported_enc_bin_and_xml_configurations_fill_the_page()
    {
        Tag("dali-nfc-driver.json");
        await Run(() => Vm.OnRead());
        var aoc = Vm.ConfigControlViewModel!.AOCSubpageViewModel;
        // 800 is set before exporting, so the encrypted file holds a value that differs from the
        // tag's 350.
        aoc.AOCCurrentValue = 800;
        string enc = Path.Combine(fx.Dir, "in.enc"), bin = Path.Combine(fx.Dir, "in.bin");
        EncryptTextHelper.SavePlainTextToEncryptedFile(enc, NFCConfigHelper.Serialize(new NFCConfig
            { Id = Guid.NewGuid(), Timestamp = DateTime.Now, Params = ParametersTypeJsonHelper.ParseFrom(Vm.ConfigControlViewModel.ExportConfig()) }));
        File.WriteAllBytes(bin, Image("dali-nfc-driver.json"));
        // Expected AOC per file: 800 from the encrypted export, 350 from the raw image, and 500
        // from the example XML.
        foreach (var (path, current) in new[] { (enc, 800), (bin, 350), (CliTests.Example("dali-nfc-config.xml"), 500) })
        {
            // Resetting to 100 before each load shows that the value came from the file.
            aoc.AOCCurrentValue = 100;
            PickedFile.Into(Owner, path);
            Assert.Equal("Read Completed!", await Run(() => Vm.OnLoad()));
            Assert.Equal(current, aoc.AOCCurrentValue);
        }
        Assert.Equal(Image("dali-nfc-driver.json"), TagBytes(0, 128)); // the tag was not touched
    }

    [AvaloniaFact]
    public async Task Nfc_dump_reads_the_chosen_size_and_exports_it()
    {
        Tag("dali-nfc-driver.json");
        var tools = new DiagnosticWindowViewModel();
        tools.SetWindow(Owner);
        var dump = tools.NFCMemorySubpageViewModel;
        // The dump reads the tag, and the exported file must hold exactly the first 128 bytes of
        // the tag's memory.
        dump.SizeIndex = 7; // 128 bytes
        Assert.Contains("Dump Successfully!", await Run(() => dump.DumpCommand.Execute().Subscribe()));
        string file = Path.Combine(fx.Dir, "tag.dump");
        PickedFile.Into(Owner, file);
        Assert.Contains("Export dump file successfully!", await Run(() => dump.ExportCommand.Execute().Subscribe()));
        Assert.Equal(TagBytes(0, 128), File.ReadAllBytes(file));
    }

    [AvaloniaFact]
    public async Task Advanced_rows_read_a_block_and_write_it_back_changed()
    {
        Tag("dali-nfc-driver.json");
        var tools = new DiagnosticWindowViewModel();
        tools.SetWindow(Owner);
        var rows = tools.AdvancedControlViewModel;
        (rows.StartAddress, rows.ReadSize) = (0x24, 1);
        Assert.Equal("Read Completed!", await Run(() => tools.ReadBlocksCommand.Execute().Subscribe()));
        Assert.Equal(Convert.FromHexString("015E015E"), rows.RowDataList[0].bytes);
        rows.SelectBlockIndex = 0;
        (rows.SelectedDataList[0], rows.SelectedDataList[1]) = (0x03, 0x20);
        rows.SaveChangesCMD.Execute().Subscribe();
        Assert.Equal("Write Completed!", await Run(() => tools.WriteBlocksCommand.Execute().Subscribe()));
        // Only the edited bytes differ; the other two keep 0x015E.
        Assert.Equal(Convert.FromHexString("0320015E"), TagBytes(0x24, 4));
    }

    [AvaloniaFact]
    public async Task The_tab_refuses_an_empty_selection_a_missing_reader_and_a_wrong_file()
    {
        Tag("dali-nfc-driver.json");
        await Run(() => Vm.OnRead());
        // With nothing selected the write is refused before the tag is touched; selection is
        // restored for the steps that follow.
        Vm.SelectedAll = false;
        Assert.Contains("Please select config item(s) to save!", await Run(() => _ = Vm.OnWrite()));
        Vm.SelectedAll = true;

        // Closing the reader makes reads fail; Tag in the next test opens it again.
        NFCDevice.Instance.Close();
        Assert.Contains("Please connect NFC reader first!", await Run(() => Vm.OnRead()));

        string wrong = Path.Combine(fx.Dir, "wrong.enc");
        File.WriteAllText(wrong, "not a configuration");
        PickedFile.Into(Owner, wrong);
        // A file that is not a configuration is rejected on import, and the read after it is still
        // refused.
        Assert.Contains("Import config file failed", await Run(() => Vm.OnLoad()));
        Assert.Contains("Please connect NFC reader first!", await Run(() => Vm.OnRead())); // still no local data
    }
}
