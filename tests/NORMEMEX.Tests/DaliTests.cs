/*
 * Drives the DALI tab, its tools and the production windows in headless Avalonia against the
 * master and three gear that stay connected for the whole run, then checks the results by querying
 * the gear directly through DALIManager. Every test builds its state through the same chain: Tab
 * connects and gives the shared view model, Addressed runs a search on top of that, and Select
 * then picks a gear. Run and Until keep the UI thread moving while they wait, Click answers
 * message boxes, and Pick points a window's file pickers at a path in the run's temporary
 * directory. The static window list, the owner window, the picker path and the gear's contents all
 * carry over from one test to the next, so a test that changes the gear or a global switch puts it
 * back.
 */
using System.Diagnostics;
using System.Reflection;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Config;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.Common.Programs;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.ViewModels.Settings;
using NORMEMEX.Views.IDALI;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>File pickers that answer with the one path a test names (null: cancelled). Avalonia's storage
/// interfaces are not for user classes, so the provider and its files are proxies made at run time.</summary>
public class PathPicker : DispatchProxy
{
    /// <summary>
    /// Shared by every picker proxy, so each Pick changes the answer of providers already installed
    /// on other windows. When null, the open picker gives an empty list and the save picker gives
    /// null, as a cancelled dialog would.
    /// </summary>
    public static string? Path;
    /// <summary>
    /// Set only on the file proxies that File makes; provider proxies leave it null, so the file
    /// members below are only meant to reach file proxies.
    /// </summary>
    private string? file;

    /// <summary>
    /// Create gives a new PathPicker that also implements IStorageFile; the cast through object
    /// reaches its private field, which is how each file proxy remembers its own path.
    /// </summary>
    private static IStorageFile File(string path)
    {
        var proxy = Create<IStorageFile, PathPicker>();
        ((PathPicker)(object)proxy).file = path;
        return proxy;
    }

    /// <summary>
    /// Dispatches on the interface member's name, with property reads arriving as get_ names. For a
    /// path ending in gear.edc, get_Name gives "gear.edc" and get_Path gives a file URI.
    /// OpenWriteAsync uses File.Create, which truncates a file that is already there. Any member
    /// not listed throws with its name, so a view model that calls some other storage API fails at
    /// that call.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
    {
        "OpenFilePickerAsync" => Task.FromResult<IReadOnlyList<IStorageFile>>(Path == null ? [] : [File(Path)]),
        "SaveFilePickerAsync" => Task.FromResult(Path == null ? null : File(Path)),
        "get_Path" => new Uri(file!),
        "get_Name" => System.IO.Path.GetFileName(file),
        "OpenReadAsync" => Task.FromResult<Stream>(System.IO.File.OpenRead(file!)),
        "OpenWriteAsync" => Task.FromResult<Stream>(System.IO.File.Create(file!)),
        "Dispose" => null,
        _ => throw new NotSupportedException(method.Name),
    };
}

/// <summary>The DALI tab and tools against the libimaster stand-in: a master with three gear (DT6 at
/// short address 0, DT8 at 1, DT6+DT8 unaddressed), kept in memory for the whole test run.</summary>
public class DaliTests
{
    /// <summary>
    /// Every window opened in the process, in order, closed ones included; helpers filter on
    /// IsVisible. The list is never cleared, so counts grow across tests and Run compares with a
    /// count taken before it starts.
    /// </summary>
    private static readonly List<Window> Opened = new();
    /// <summary>
    /// Only applies where a command's observable is awaited with Timeout; Until has its own default
    /// limit.
    /// </summary>
    private static readonly TimeSpan Limit = TimeSpan.FromSeconds(60); // a command stuck on a dialog fails instead of hanging
    /// <summary>
    /// Created and shown by the first Tab call, which is also the only time SetWindow is called on
    /// the view model.
    /// </summary>
    private static Window? owner;

    /// <summary>
    /// Every file a test picks or writes lives here, one directory per run.
    /// </summary>
    private static readonly string Dir = Directory.CreateTempSubdirectory("normemex-dali").FullName;

    /// <summary>
    /// Runs once, before the first test touches the class, so windows opened by any test are
    /// recorded.
    /// </summary>
    static DaliTests()
    {
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Opened.Add(w));
        // Recursive delete when the process exits, removing all exported files together.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Dir, true);
    }

    /// <summary>
    /// Checks the condition first, so a condition that already holds returns without running any
    /// jobs. Otherwise it runs pending dispatcher jobs between checks, which lets UI-thread work
    /// queued by commands go ahead, and pauses 20 ms. With the default 30000 ms that is at most
    /// about 1500 rounds before the assertion fails.
    /// </summary>
    private static async Task Until(Func<bool> done, int ms = 30000)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // The message carries the device's busy flag and all visible text, so a timeout shows
            // which dialog or operation was still open.
            Assert.True(clock.ElapsedMilliseconds < ms, $"timed out; busy {DALIDevice.Instance.isBusy}; shown: {LastMessage()}");
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
    }

    /// <summary>The file pickers of window answer with path from now on: its storage provider (kept in a
    /// private field of TopLevel, as no public API sets it) is a PathPicker.</summary>
    private static void Pick(string path, TopLevel window)
    {
        // Set before the provider is installed; the provider proxy itself keeps no path and reads
        // this static one.
        PathPicker.Path = path;
        // Reflection on the private field; if the field is not found, the null-forgiving GetField
        // result throws here. The replacement stays on that window for the rest of its life.
        typeof(TopLevel).GetField("_storageProvider", BindingFlags.Instance | BindingFlags.NonPublic)!
            .SetValue(window, DispatchProxy.Create<IStorageProvider, PathPicker>());
    }

    /// <summary>Clicks the button labelled text in the last open window that has one (a message box)
    /// and gives that window's text.</summary>
    private static async Task<string> Click(string text)
    {
        // Matches the button's string content exactly and case-sensitively, which is why some
        // dialogs are answered with "OK" and others with "Ok". Among visible windows, the last
        // match in opening order wins, so the newest dialog is answered first.
        Button? button = null;
        await Until(() => (button = Opened.Where(w => w.IsVisible).SelectMany(w => w.GetVisualDescendants().OfType<Button>())
            .LastOrDefault(b => b.Content as string == text)) != null);
        // Captured before the click, because the click may close the window and take its text with
        // it.
        string shown = string.Join("|", button!.FindAncestorOfType<Window>()!.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
        // Raises the routed Click event on the button directly, with no pointer input.
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        return shown;
    }

    /// <summary>
    /// Only used to build the timeout message in Until.
    /// </summary>
    private static string LastMessage() => string.Join("|", Opened.Where(w => w.IsVisible)
        .SelectMany(w => w.GetVisualDescendants().OfType<TextBlock>()).Select(t => t.Text));

    /// <summary>The DALI tab's view model, its dialogs owned by a shown window, with the master connected.</summary>
    private static async Task<DALIInterfaceViewModel> Tab()
    {
        // Each call asks the service provider again; owner setup below happens only on the first
        // call.
        var vm = App.ServiceProvider.GetService<DALIInterfaceViewModel>()!;
        if (owner == null)
        {
            owner = new Window();
            owner.Show();
            vm.SetWindow(owner);
        }
        // Waits, because a test may have just closed and reopened the device.
        await Until(() => DALIDevice.Instance.IsConnected);
        return vm;
    }

    /// <summary>The DALI tab after addressing the bus (System Extension): the three gear at 0, 1 and 2.</summary>
    private static async Task<DALIInterfaceViewModel> Addressed()
    {
        var vm = await Tab();
        // Addressing mode is set before the command starts, so the search uses System Extension.
        vm.AddressingOptionsType = DALIAddressingOptions.SYSTEM_EXTENSION;
        // Cleared first, so a "Search completed!" left from an earlier search cannot end the wait
        // before this search has run.
        vm.AddressingTips = "";
        // Subscribe starts the command without waiting for it; the wait below detects the end from
        // the tips text and a filled tree.
        vm.AddressingCommand.Execute().Subscribe();
        await Until(() => vm.AddressingTips == "Search completed!" && vm.DeviceNodes[0].SubNodes.Count > 0);
        return vm;
    }

    /// <summary>Addresses the bus (System Extension) and selects the gear at shortAddress in the tree.</summary>
    private static async Task<DALIInterfaceViewModel> Select(int shortAddress)
    {
        var vm = await Addressed();
        // Wrapped in Run because selecting a gear opens a progress window while the gear is read;
        // First throws if no node has that short address.
        await Run(() => vm.SelectedNode = vm.DeviceNodes[0].SubNodes.First(n => n.ShortAddress == shortAddress));
        return vm;
    }

    /// <summary>Starts a page read or write and waits until its progress window has come and gone.</summary>
    private static async Task Run(Func<Task> start)
    {
        // Progress windows counted before the start, for example 4, so the wait needs a fifth to
        // have opened, the device to be idle, and none to be visible. A start that never opens a
        // progress window ends in a timeout.
        int shown = Opened.Count(w => w is Wnd_WritingFloat);
        await start();
        await Until(() => Opened.Count(w => w is Wnd_WritingFloat) > shown && !DALIDevice.Instance.isBusy
            && Opened.All(w => w is not Wnd_WritingFloat || !w.IsVisible));
    }

    /// <summary>
    /// Lets a synchronous property change or command start be passed to the async Run.
    /// </summary>
    private static Task Run(Action start) => Run(() => { start(); return Task.CompletedTask; });

    [AvaloniaFact]
    public async Task The_interface_window_disconnects_and_connects_the_master_and_the_status_bar_follows()
    {
        var main = App.ServiceProvider.GetService<MainWindowViewModel>()!;
        var vm = await Tab();
        var wnd = new DALIInterfaceWindow { DataContext = vm };
        wnd.Show();
        // The window is assigned on the view model by hand, next to its DataContext.
        vm._InterfaceWindow = wnd;
        vm.SelectedDeviceIndex = 0;

        // Starts with the master connected, so this first command disconnects it; the second call
        // connects it again. Each one waits for an Ok on its confirmation.
        vm.ConnectBusCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => !DALIDevice.Instance.IsConnected && !main.DALIControllerConnected);

        vm.ConnectBusCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => DALIDevice.Instance.IsConnected && main.DALIControllerConnected);
        // Checks the status bar's text as the main window view model builds it from the connected
        // controller.
        Assert.Equal("USB DALI master (stand-in)(DALI master stand-in)", main.DALIControllerConnectedName);
        // One more message box appears after reconnecting and is answered before the window
        // closes.
        await Click("Ok");
        wnd.Close();
    }

    [AvaloniaFact]
    public async Task System_extension_finds_the_three_gear_and_addresses_the_new_one()
    {
        var vm = await Addressed();

        // Sorted, so the order in which the search found the gear does not matter.
        Assert.Equal(new[] { 0, 1, 2 }, vm.DeviceNodes[0].SubNodes.Select(n => n.ShortAddress).Order());
        Assert.Equal(3, vm.AddressingDeviceNodes[0].DeviceCount);
        // Address 2 is the one the search gave to the gear that had no address.
        Assert.Equal(DaliDevType.DevTypeEnumeration.COLOUR, vm.DeviceNodes[0].SubNodes.First(n => n.ShortAddress == 2).DevType.TypeID);
    }

    [AvaloniaFact]
    public async Task Selecting_a_gear_reads_its_basic_info_with_the_product_from_data_features()
    {
        var vm = await Select(0);
        Assert.Equal("NFC DALI 40W", vm.DALIBasicInfoSubpageViewModel.ModelName);
    }

    [AvaloniaFact]
    public async Task The_dali_setting_page_writes_its_levels_to_the_gear()
    {
        var vm = await Select(0);
        // Switching to a page reads that page from the gear, so the switch goes through Run and
        // waits for its progress window.
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.DALI_FUNC_INDEX);
        vm.DALISettingSubpageViewModel.Channel01VM.MaximumLevel = 230;
        vm.DALISettingSubpageViewModel.Channel01VM.PowerOnLevelValue = 200;
        await Run(() => vm.SaveCommand.Execute().Subscribe());

        // Read straight from the gear through DALIManager rather than from the view model, so the
        // assertion proves the save reached the device.
        Assert.Equal((byte)230, await DALIManager.SendDataWithAnswer(0, 0xA1));
        Assert.Equal((byte)200, await DALIManager.SendDataWithAnswer(0, 0xA3));

        var main = App.ServiceProvider.GetService<MainWindowViewModel>()!;
        main.InterfaceIndex = 1; // the DALI tab
        var channel = vm.DALISettingSubpageViewModel.Channel01VM;
        // Set to 0 and then 1 so the property really changes and the percentage texts are
        // recomputed. 230 / 254 × 100 = 90.551… and 200 / 254 × 100 = 78.740…, shown to two
        // decimals.
        channel.AlogrithmCurve = 0;
        channel.AlogrithmCurve = 1; // linear: n / 254
        Assert.Equal(("90.55", "78.74"), (channel.MaximumLevelProxmi, channel.PowerOnLevelProxmi));
        main.InterfaceIndex = 0;

        // Saving with the bus node selected is expected to fail with an Operation failure message.
        vm.SelectedNode = vm.DeviceNodes[0]; // the bus, which has no short address
        vm.SaveCommand.Execute().Subscribe();
        Assert.Contains("Operation failure", await Click("Ok"));
        // Waits until no progress window is visible, so the next test's Run starts from a quiet
        // state.
        await Until(() => Opened.All(w => w is not Wnd_WritingFloat || !w.IsVisible));
    }

    [AvaloniaFact]
    public async Task A_group_button_puts_the_gear_in_the_group_and_the_tree_shows_it()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.GROUPS_FUNC_INDEX);
        // Index 3 here and the "3" passed to Toggle both refer to group 3. The assertion that it
        // starts unselected relies on the second toggle below, which takes the gear back out of
        // the group.
        var group = vm.GroupSubpageViewModel.GroupModels[3];
        Assert.False(group.Selected);

        // the gear's node moves under the group node, and selecting it there reads it again
        await Run(async () => { group.ToggleCommand.Execute("3").Subscribe(); await Click("Ok"); });
        Assert.Contains(3, (await DALIManager.QueryGroupsByShortAddress(0))!);
        // After the toggle, the selected node is the gear's node that now sits under the group's
        // node.
        Assert.Same(vm.SelectedNode, vm.DeviceNodes[0].SubNodes.First(n => n.GroupID == 3).SubNodes.Single());

        await Run(async () => { group.ToggleCommand.Execute("3").Subscribe(); await Click("Ok"); });
        Assert.Empty((await DALIManager.QueryGroupsByShortAddress(0))!);
    }

    [AvaloniaFact]
    public async Task The_scene_page_stores_a_checked_scene_level()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.SCENES_FUNC_INDEX);
        // Fifth entry of the scene 0 to 7 list; only checked scenes are saved.
        var scene = vm.SceneSubpageViewModel.Scene_0_To_7_Models[5];
        scene.IsChecked = true;
        scene.IntensityMask = false;
        scene.IntensityValueModel.Value = 150;
        await Run(() => vm.SaveCommand.Execute().Subscribe());

        Assert.Equal((byte)150, await DALIManager.SendDataWithAnswer(0, 0xB5));
    }

    [AvaloniaFact]
    public async Task The_led_page_writes_the_dimming_curve_of_a_dt6_gear()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.LED_INDEX);
        // 1 minus the value swaps a curve of 0 and 1, so the save always writes a change.
        vm.DALILEDSubpageViewModel.AlogrithmCurve = 1 - vm.DALILEDSubpageViewModel.AlogrithmCurve;
        int curve = vm.DALILEDSubpageViewModel.AlogrithmCurve;
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });

        // Set back to the old curve before reading, so only the read can make the assertion pass.
        vm.DALILEDSubpageViewModel.AlogrithmCurve = 1 - curve;
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(curve, vm.DALILEDSubpageViewModel.AlogrithmCurve);
    }

    [AvaloniaFact]
    public async Task The_tunable_white_page_writes_the_colour_temperature_limits_of_a_dt8_gear()
    {
        // Short address 1 is the DT8 gear, the only one this page is checked as supported on.
        var vm = await Select(1);
        Assert.True(vm.TunableWhiteSubpageViewModel.IsSupport);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.TUNABLE_WHITE_INDEX);
        vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value = 4000;
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });

        // Changed locally before the read, so the value 4000 must come back from the gear.
        vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value = 3000;
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(4000, vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value);
    }

    [AvaloniaFact]
    public async Task The_aoc_page_writes_the_output_current_to_its_memory_bank()
    {
        var vm = await Select(0);
        Assert.True(vm.DALIAOCSubpageViewModel.IsSupport);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.AOC_FUNC_INDEX);
        await WriteAoc(vm, 500);

        // Same pattern: a different local value that the read has to overwrite with 500.
        vm.DALIAOCSubpageViewModel.ColdAOCVM.Value = 350;
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(500, vm.DALIAOCSubpageViewModel.ColdAOCVM.Value);
    }

    /// <summary>Each page kept in a manufacturer-specific memory bank: its switch (a property path
    /// from the tab's view model) is turned over, written, and read back from the gear.</summary>
    [AvaloniaTheory]
    [InlineData(DALIFunctionIndexEnums.CLO_FUNC_INDEX, "CLOSubpageViewModel.Channel01VM.Enabled")]
    [InlineData(DALIFunctionIndexEnums.DC_EMERGENCY_INDEX, "DCEmergencySubpageViewModel.Channel01VM.Enabled")]
    [InlineData(DALIFunctionIndexEnums.CORRIDOR_INDEX, "CorridorSubpageViewModel.Enabled")]
    [InlineData(DALIFunctionIndexEnums.LUMINAIRE_TEMPERATURE_PROTECTION_FUNC_INDEX, "LuminaireTemperatureProtectionSubpageViewModel.IsEnabled")]
    [InlineData(DALIFunctionIndexEnums.LUMINAIRE_END_OF_LIFE_FUNC_INDEX, "EndOfLifeSubpageViewModel.IsEnabled")]
    [InlineData(DALIFunctionIndexEnums.NIGHT_ENERGY_SAVING_MODE_FUNC_INDEX, "NightEnergySavingModeSubpageViewModel.IsEnabled")]
    [InlineData(DALIFunctionIndexEnums.INTEGRATED_POWER_SUPPLY_FUNC_INDEX, "IntegratedDALIPowerSupplySubpageViewModel.IsEnabled")]
    public async Task A_manufacturer_bank_page_writes_its_switch_to_the_gear(DALIFunctionIndexEnums page, string path)
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)page);
        // For "CorridorSubpageViewModel.Enabled" the walk stops at CorridorSubpageViewModel and
        // flag is its Enabled property.
        string[] names = path.Split('.');
        // All names but the last are read one after another, starting from the tab's view model; a
        // missing property throws at GetProperty. This local owner hides the static owner field.
        object owner = names[..^1].Aggregate((object)vm, (o, name) => o.GetType().GetProperty(name)!.GetValue(o)!);
        var flag = owner.GetType().GetProperty(names[^1])!;
        bool was = (bool)flag.GetValue(owner)!;
        flag.SetValue(owner, !was);
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });

        // Restored locally before the read, so the assertion sees the negated value only if the
        // gear kept it.
        flag.SetValue(owner, was);
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(!was, flag.GetValue(owner));
    }

    [AvaloniaFact]
    public async Task The_energy_and_diagnostics_pages_read_the_gears_report_banks()
    {
        var vm = await Select(0);
        Assert.True(vm.EnergyDataSubpageViewModel.IsSupport && vm.DiagnosticsAndMaintenanceSubpageViewModel.IsSupport);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.ENERGY_POWER_FUNC_INDEX);
        Assert.Equal("0", vm.EnergyDataSubpageViewModel.ActivePower);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.DIAGNOSTICS_DATA_FUNC_INDEX);
        Assert.Equal("230", vm.DiagnosticsAndMaintenanceSubpageViewModel.DiagnosticDriverDataViewModel.SupplyVoltage);
    }

    [AvaloniaFact]
    public async Task A_new_short_address_already_on_the_bus_is_refused()
    {
        var vm = await Select(0);
        // Set without Run, unlike the other page switches.
        vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.DALI_ADDR_FUNC_INDEX;
        var channel = vm.DALIAddressingSubpageViewModel.Channel01VM;
        // Address 1 is already taken by the DT8 gear, so the save has to be refused.
        channel.DALIAddress = channel.AddressList.First(a => a.Value == 1);
        string shown = "";
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); shown = await Click("Ok"); });

        Assert.Contains("DALI Short Address is existed!", shown);
        // The gear is still answering at short address 0, so the refused save left it where it
        // was.
        Assert.True(await DALIManager.TestQueryControlGearPresent(0));
    }

    /// <summary>Writes 500 mA on gear 0's AOC page, then exports the gear through the export window, its
    /// items ticked as it offers them, as an .edc file.</summary>
    private static async Task<string> ExportEdc()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.AOC_FUNC_INDEX);
        await WriteAoc(vm, 500);
        vm.ExportCommand.Execute().Subscribe();
        DALIExportConfigWindow? wnd = null;
        // The export window is found by type among visible windows, newest first.
        await Until(() => (wnd = Opened.OfType<DALIExportConfigWindow>().LastOrDefault(w => w.IsVisible)) != null);
        var export = (DALIExportConfigWindowViewModel)wnd!.DataContext!;
        // Awaited with the limit, so the export step finishes before the save and fills Tips if it
        // cannot save.
        await export.ExportCommand.Execute().Timeout(Limit);
        Assert.True(export.CanSave, export.Tips);

        // Picked after the window exists, because Pick replaces the provider of that window only.
        Pick(Path.Combine(Dir, "gear.edc"), wnd);
        export.SaveCommand.Execute().Subscribe();
        Assert.Contains("Export config successfully!", await Click("Ok"));
        wnd.Close();
        // Returns the picked path; later Picks change PathPicker.Path, so callers keep this return
        // value.
        return PathPicker.Path;
    }

    /// <summary>Writes current from the AOC page, which the tab shows.</summary>
    private static async Task WriteAoc(DALIInterfaceViewModel vm, int current)
    {
        vm.DALIAOCSubpageViewModel.ColdAOCVM.Value = current;
        // The save ends with a message box, which Click answers inside Run.
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });
    }

    [AvaloniaFact]
    public async Task The_export_window_saves_the_gear_configuration_as_an_edc_file()
    {
        // ParseConfigFile is given the exported bytes; the null-forgiving operator makes a failed
        // parse throw below rather than here.
        var config = DALICommandConfigHelper.ParseConfigFile(File.ReadAllBytes(await ExportEdc()))!;

        Assert.Equal(2000000000015ul, config.GTIN);
        Assert.Contains("Colour", config.Commands.Select(c => c.SectionName));
        // the AOC section writes bank 18 from location 3: 500 mA, high byte first
        Assert.Equal(new[] { 0x01, 0xF4 }, config.Commands.Where(c => c.SectionName == "AOC" && c.WithAnswer).Select(c => c.Data[1]));
    }

    /// <summary>The batch programmer as Production › DALI Programming opens it, with the master connected.</summary>
    private static async Task<DALIBatchProgrammerWindowViewModel> BatchProgrammer()
    {
        await Tab();
        var vm = new DALIBatchProgrammerWindowViewModel(App.ServiceProvider.GetService<ProgramInitializer>()!);
        var wnd = new DALIBatchProgrammerWindow { DataContext = vm };
        // The controller state is set on the subscriber before the window is attached and shown.
        vm.DALIControllerStateSubscriber.OnEventHappened(3);
        vm.SetWindow(wnd);
        wnd.Show();
        return vm;
    }

    [AvaloniaFact]
    public async Task The_batch_programmer_runs_an_edc_file_on_the_matching_gear_and_exports_the_result()
    {
        // The gear's value before the export, which a successful programming run has to write
        // back.
        byte? exported = await DALIManager.SendDataWithAnswer(0, 0xA1);
        string edc = await ExportEdc();
        // Changes that value on the gear, through DTR0 and a repeated command to address 0, and
        // the AOC below goes to 350, so both differ from the file.
        await DALIManager.Send102DTR0Cmd(100);
        await DALIManager.SendDataWithoutAnswer(0, 0x2A, DaliAddressType.SHORT_ADDRESS, DaliCommand.CommandRepeatOptions.REPEAT);
        var tab = await Tab();
        await WriteAoc(tab, 350);
        var vm = await BatchProgrammer();
        Pick(edc, Opened.OfType<DALIBatchProgrammerWindow>().Last());
        // Awaited, so the file has been loaded and the checks below see its items.
        await vm.OpenFileCommand.Execute().Timeout(Limit);
        Assert.True(vm.CanProgramming);
        Assert.Contains("AOC", vm.DALIConfigItems.Select(i => i.Name));

        // Keeps the gear at short address 0, where the reads below still find it.
        vm.IsKeepShortAddress = true;
        vm.GoToWorkCommand.Execute("manual").Subscribe();
        await Click("Ok");
        // Done when at least one result is counted and the work has stopped.
        await Until(() => vm.BurnSuccessCount + vm.BurnFailureCount > 0 && !vm.IsOnWorking);
        Assert.Equal(1, vm.BurnSuccessCount);
        Assert.Equal(exported, await DALIManager.SendDataWithAnswer(0, 0xA1));
        tab.DALIAOCSubpageViewModel.ColdAOCVM.Value = 0;
        await Run(() => tab.ReadCommand.Execute().Subscribe());
        // The read brings back 500 mA, the value in the exported file, instead of the 350 written
        // before programming.
        Assert.Equal(500, tab.DALIAOCSubpageViewModel.ColdAOCVM.Value);

        Pick(Path.Combine(Dir, "result.log"), Opened.OfType<DALIBatchProgrammerWindow>().Last());
        vm.ExportResultCommand.Execute().Subscribe();
        Assert.Contains("Export result file successfully!", await Click("Ok"));
        Assert.Contains("GTIN:2000000000015", File.ReadAllText(PathPicker.Path));

        // Kept before closing, so the finally block can select and reopen the same device for
        // later tests.
        string path = DALIDevice.Instance.CurrentDevicePath;
        DALIDevice.Instance.Close();
        try
        {
            // With the master closed, the run must stop at querying devices.
            vm.GoToWorkCommand.Execute("manual").Subscribe();
            await Click("Ok");
            await Until(() => vm.TaskStatusTips == "Query devices failed!" && !vm.IsOnWorking);
        }
        finally
        {
            DALIDevice.Instance.SelectDevice(path);
            DALIDevice.Instance.Open();
        }
        // Closed here, as each test opens its own batch programmer window.
        Opened.OfType<DALIBatchProgrammerWindow>().Last().Close();
    }

    [AvaloniaFact]
    public async Task The_batch_programmer_refuses_a_file_that_is_not_an_edc()
    {
        var vm = await BatchProgrammer();
        Pick(Path.Combine(Dir, "bad.edc"), Opened.OfType<DALIBatchProgrammerWindow>().Last());
        // Written after Pick because the picker only hands the path back; the file must exist with
        // this content when the command opens it.
        File.WriteAllText(PathPicker.Path!, "not a DALI config");
        vm.OpenFileCommand.Execute().Subscribe();

        Assert.Contains("Load DALI config file failed!", await Click("Ok"));
        // A refused file leaves no config items behind.
        Assert.Empty(vm.DALIConfigItems);
        Opened.OfType<DALIBatchProgrammerWindow>().Last().Close();
    }

    /// <summary>The commands window the DALI tab opens for the selected gear.</summary>
    private static async Task<(DALICommandsViewModel, Window)> Commands(int shortAddress)
    {
        var vm = await Select(shortAddress);
        vm.OpenCommandsCommand.Execute().Subscribe();
        DALICommandsWindow? wnd = null;
        // Found by type among visible windows, the newest one first.
        await Until(() => (wnd = Opened.OfType<DALICommandsWindow>().LastOrDefault(w => w.IsVisible)) != null);
        return (vm.DALICommandsViewModel, wnd!);
    }

    [AvaloniaFact]
    public async Task The_quick_test_sets_the_level_that_an_administrator_query_reads_back()
    {
        var (commands, wnd) = await Commands(0);
        // Depends on the memory bank test resetting its debug switch in its finally block.
        Assert.False(commands.ShowMemoryBanksFunction); // the manufacturer setting stays locked
        commands.DALIQuickTestSubpageViewModel.BrightnessDALIValue = 100;
        await commands.DALIQuickTestSubpageViewModel.SendBrightnessCommand.Execute().Timeout(Limit);

        var admin = commands.DALIAdministratorSubpageViewModel;
        admin.OperatingObjectType = DaliAddressType.SHORT_ADDRESS;
        admin.SelectedAddress = 0;
        admin.SearchCommand = "QUERY ACTUAL LEVEL";
        await admin.SendAdministratorCommand.Execute().Timeout(Limit);
        // The answer is shown in decimal with its hex form in brackets: 100 is 0x64.
        Assert.Equal("100(0x64)", admin.CommandResponseAnswer);

        await commands.DALIQuickTestSubpageViewModel.OFFCommand.Execute().Timeout(Limit);
        // The same query, still set up above, sent again after OFF.
        await admin.SendAdministratorCommand.Execute().Timeout(Limit);
        Assert.Equal("0(0x00)", admin.CommandResponseAnswer);
        wnd.Close();
    }

    [AvaloniaFact]
    public async Task Behind_the_manufacturer_key_the_memory_bank_tool_writes_a_bank_that_reads_back()
    {
        // begins behind the key: the debug page's switch, shown once a manufacturer key is accepted
        var debug = new DebugViewModel { EnabledDALIMBFunction = true };
        var (commands, wnd) = await Commands(0);
        var tool = commands.DALIMemoryBankSubpageViewModel;
        try
        {
            Assert.True(commands.ShowMemoryBanksFunction);
            tool.Bank = 1;
            tool.ReadBankCommand.Execute().Subscribe();
            Assert.Contains("Read Memory Bank 1 Completed!", await Click("Ok"));
            // Only the item at index 3 is changed, to 0x42.
            tool.MemoryBankItems.First(i => i.Index == 3).Value = 0x42;
            tool.WriteBankCommand.Execute().Subscribe();
            Assert.Contains("Write Memory Bank 1 Completed!", await Click("Ok"));

            tool.ReadBankCommand.Execute().Subscribe();
            // Another Read message box, answered before checking the reread value.
            await Click("Ok");
            Assert.Equal(0x42, tool.MemoryBankItems.First(i => i.Index == 3).Value);
        }
        finally
        {
            // Turned off again so later tests find the memory bank tool hidden.
            debug.EnabledDALIMBFunction = false;
            wnd.Close();
        }
    }

    [AvaloniaFact]
    public async Task A_sequence_saved_as_cot_opens_again_and_runs_on_the_bus()
    {
        var (commands, wnd) = await Commands(0);
        var sequences = commands.DALISequencesSubpageViewModel;
        // Level 77 is 0x4D, and short address 0 gives the 00 in the upper byte of the displayed
        // frame.
        sequences.SequenceItems.Add(new DaliSequenceItem { CommandName = "DAPC", AddressMode = AddressMode.ShortAddress, Address = 0, Level = 77 });
        Pick(Path.Combine(Dir, "sequence.cot"), wnd);
        sequences.SaveCommand.Execute().Subscribe();
        // The save shows two message boxes, both labelled "OK" rather than "Ok".
        await Click("OK");
        await Click("OK");
        // The file is written after the dialogs, so the test waits for it to appear.
        await Until(() => File.Exists(PathPicker.Path));

        sequences.NewCommand.Execute().Subscribe();
        // New asks for a confirmation before it clears the list.
        await Click("Ok");
        await Until(() => sequences.SequenceItems.Count == 0);
        // PathPicker.Path still points at the saved .cot file, so Open loads it back.
        await sequences.OpenCommand.Execute().Timeout(Limit);
        Assert.Equal("0x004D", sequences.SequenceItems.Single().DisplayFrame);

        await sequences.StartCommand.Execute().Timeout(Limit);
        // A direct query to the gear reads back the level 77 that the sequence sent.
        Assert.Equal((byte)77, await DALIManager.SendDataWithAnswer(0, 0xA0));
        wnd.Close();
    }

    [AvaloniaFact]
    public async Task The_monitor_shows_bus_frames_unless_paused_and_saves_and_opens_them()
    {
        await Tab();
        var main = App.ServiceProvider.GetService<MainWindowViewModel>()!;
        await main.OpenDALIMonitorCommand.Execute().Timeout(Limit);
        var monitor = (DALIMonitorWindowViewModel)main.DALIMonitorWindow.DataContext!;
        // Waits until the monitor knows its window and the window is visible, before its commands
        // are used.
        await Until(() => monitor.OwnerWindow == main.DALIMonitorWindow && main.DALIMonitorWindow.IsVisible);
        // Resumed first, in case an earlier test left recording paused.
        await monitor.ResumeRecordCommand.Execute().Timeout(Limit);
        monitor.ClearBufferCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => monitor.DaliDataItemSource.Count == 0);

        await DALIManager.SendDataWithAnswer(0, 0xA1);
        // One query puts two frames in the monitor: the command and, second, the gear's answer.
        await Until(() => monitor.DaliDataItemSource.Count == 2);
        Assert.Equal("ANSWER", monitor.DaliDataItemSource[1].CommandType);
        await monitor.PauseRecordCommand.Execute().Timeout(Limit);
        await DALIManager.SendDataWithAnswer(0, 0xA1);
        // Checked straight after the query: while paused, the count stays at 2.
        Assert.Equal(2, monitor.DaliDataItemSource.Count);

        Pick(Path.Combine(Dir, "bus.txt"), main.DALIMonitorWindow);
        monitor.SaveToLogCommand.Execute().Subscribe();
        await Click("Ok");
        // The .txt save gives three lines for the two frames.
        Assert.Equal(3, File.ReadAllLines(PathPicker.Path!).Length);
        Pick(Path.Combine(Dir, "bus.edm"), main.DALIMonitorWindow);
        monitor.SaveToLogCommand.Execute().Subscribe();
        await Click("Ok");
        monitor.ClearBufferCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => monitor.DaliDataItemSource.Count == 0);
        // The picker still answers with bus.edm, so the import reads back the two frames saved
        // there.
        await monitor.ImportFromFileCommand.Execute().Timeout(Limit);
        Assert.Equal(2, monitor.DaliDataItemSource.Count);
        // Hidden rather than closed, since the main view model keeps this window in
        // DALIMonitorWindow.
        main.DALIMonitorWindow.Hide();
    }

    [AvaloniaFact]
    public async Task The_diagnostic_engine_checks_the_bus_and_exports_its_report_and_log()
    {
        // Addressed first, so the diagnostic finds all three gear on the bus.
        await Addressed();
        var vm = new DaliDiagnosticWindowViewModel(App.ServiceProvider.GetService<ProgramInitializer>()!.ProductDALIGears);
        var wnd = new DaliDiagnosticWindow { DataContext = vm };
        vm.OwnerWindow = wnd;
        wnd.Show();
        vm.ProjectName = "Bench";
        vm.EngineerName = "Tester";
        await vm.StartDiagnosticCommand.Execute().Timeout(Limit);
        // The start command returns before the run is over, so the test waits for CanExport.
        await Until(() => vm.CanExport);
        Assert.Equal(3, vm.DeviceCount);

        Pick(Path.Combine(Dir, "report.md"), wnd);
        vm.ExportReportCommand.Execute().Subscribe();
        // Saving report.md also writes report_log.txt beside it; the test waits for that file.
        await Until(() => File.Exists(Path.Combine(Dir, "report_log.txt")));
        Assert.Contains("Bench", File.ReadAllText(PathPicker.Path!));
        // No missing-response line for that colour query may show up in the log.
        Assert.DoesNotContain("No response to QUERY COLOUR STATUS", File.ReadAllText(Path.Combine(Dir, "report_log.txt")));
        Pick(Path.Combine(Dir, "report.pdf"), wnd);
        vm.ExportReportCommand.Execute().Subscribe();
        await Until(() => File.Exists(PathPicker.Path!));
        // A PDF file starts with "%PDF", which tells the .pdf export apart from the Markdown one.
        Assert.StartsWith("%PDF", File.ReadAllText(PathPicker.Path!));
        wnd.Close();
    }

    [AvaloniaFact]
    public async Task Without_a_connected_master_a_search_reports_the_send_failure()
    {
        var vm = await Tab();
        string path = DALIDevice.Instance.CurrentDevicePath;
        // With the master closed, the search has nothing to send through.
        DALIDevice.Instance.Close();
        try
        {
            vm.AddressingCommand.Execute().Subscribe();
            Assert.Contains("Send data failure", await Click("Ok"));
            // A failed search leaves the bus node with no gear under it.
            Assert.Empty(vm.DeviceNodes[0].SubNodes);
        }
        finally
        {
            // Reopened in finally so the remaining tests still find a connected master, even if
            // the assertions above fail.
            DALIDevice.Instance.SelectDevice(path);
            DALIDevice.Instance.Open();
        }
    }
}
