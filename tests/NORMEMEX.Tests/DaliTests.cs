using System.Diagnostics;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using NORMEMEX.Common.Devices;
using NORMEMEX.Common.Devices.DALI;
using NORMEMEX.ViewModels;
using NORMEMEX.ViewModels.IDALI;
using NORMEMEX.Views.IDALI;
using Xunit;

namespace NORMEMEX.Tests;

/// <summary>The DALI tab and tools against the libimaster stand-in: a master with three gear (DT6 at
/// short address 0, DT8 at 1, DT6+DT8 unaddressed), kept in memory for the whole test run.</summary>
public class DaliTests
{
    private static readonly List<Window> Opened = new();
    private static Window? owner;

    static DaliTests() => Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Opened.Add(w));

    private static async Task Until(Func<bool> done, int ms = 30000)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < ms, $"timed out; busy {DALIDevice.Instance.isBusy}; shown: {LastMessage()}");
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
    }

    /// <summary>Clicks the button labelled text in the last open window that has one (a message box)
    /// and gives that window's text.</summary>
    private static async Task<string> Click(string text)
    {
        Button? button = null;
        await Until(() => (button = Opened.Where(w => w.IsVisible).SelectMany(w => w.GetVisualDescendants().OfType<Button>())
            .LastOrDefault(b => b.Content as string == text)) != null);
        string shown = string.Join("|", button!.FindAncestorOfType<Window>()!.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        return shown;
    }

    private static string LastMessage() => string.Join("|", Opened.Where(w => w.IsVisible)
        .SelectMany(w => w.GetVisualDescendants().OfType<TextBlock>()).Select(t => t.Text));

    /// <summary>The DALI tab's view model, its dialogs owned by a shown window, with the master connected.</summary>
    private static async Task<DALIInterfaceViewModel> Tab()
    {
        var vm = App.ServiceProvider.GetService<DALIInterfaceViewModel>()!;
        if (owner == null)
        {
            owner = new Window();
            owner.Show();
            vm.SetWindow(owner);
        }
        await Until(() => DALIDevice.Instance.IsConnected);
        return vm;
    }

    /// <summary>Addresses the bus (System Extension) and selects the gear at shortAddress in the tree.</summary>
    private static async Task<DALIInterfaceViewModel> Select(int shortAddress)
    {
        var vm = await Tab();
        vm.AddressingOptionsType = DALIAddressingOptions.SYSTEM_EXTENSION;
        await vm.AddressingCommand.Execute();
        await Run(() => vm.SelectedNode = vm.DeviceNodes[0].SubNodes.First(n => n.ShortAddress == shortAddress));
        return vm;
    }

    /// <summary>Starts a page read or write and waits until its progress window has come and gone.</summary>
    private static async Task Run(Func<Task> start)
    {
        int shown = Opened.Count(w => w is Wnd_WritingFloat);
        await start();
        await Until(() => Opened.Count(w => w is Wnd_WritingFloat) > shown && !DALIDevice.Instance.isBusy
            && Opened.All(w => w is not Wnd_WritingFloat || !w.IsVisible));
    }

    private static Task Run(Action start) => Run(() => { start(); return Task.CompletedTask; });

    [AvaloniaFact]
    public async Task The_interface_window_disconnects_and_connects_the_master_and_the_status_bar_follows()
    {
        var main = App.ServiceProvider.GetService<MainWindowViewModel>()!;
        var vm = await Tab();
        var wnd = new DALIInterfaceWindow { DataContext = vm };
        wnd.Show();
        vm._InterfaceWindow = wnd;
        vm.SelectedDeviceIndex = 0;

        vm.ConnectBusCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => !DALIDevice.Instance.IsConnected && !main.DALIControllerConnected);

        vm.ConnectBusCommand.Execute().Subscribe();
        await Click("Ok");
        await Until(() => DALIDevice.Instance.IsConnected && main.DALIControllerConnected);
        Assert.Equal("USB DALI master (stand-in)(DALI master stand-in)", main.DALIControllerConnectedName);
        await Click("Ok");
        wnd.Close();
    }

    [AvaloniaFact]
    public async Task System_extension_finds_the_three_gear_and_addresses_the_new_one()
    {
        var vm = await Tab();
        vm.AddressingOptionsType = DALIAddressingOptions.SYSTEM_EXTENSION;
        await vm.AddressingCommand.Execute();

        Assert.Equal(new[] { 0, 1, 2 }, vm.DeviceNodes[0].SubNodes.Select(n => n.ShortAddress).Order());
        Assert.Equal(3, vm.AddressingDeviceNodes[0].DeviceCount);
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
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.DALI_FUNC_INDEX);
        vm.DALISettingSubpageViewModel.Channel01VM.MaximumLevel = 230;
        vm.DALISettingSubpageViewModel.Channel01VM.PowerOnLevelValue = 200;
        await Run(() => vm.SaveCommand.Execute().Subscribe());

        Assert.Equal((byte)230, await DALIManager.SendDataWithAnswer(0, 0xA1));
        Assert.Equal((byte)200, await DALIManager.SendDataWithAnswer(0, 0xA3));
    }

    [AvaloniaFact]
    public async Task A_group_button_puts_the_gear_in_the_group_and_the_tree_shows_it()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.GROUPS_FUNC_INDEX);
        var group = vm.GroupSubpageViewModel.GroupModels[3];
        Assert.False(group.Selected);

        // the gear's node moves under the group node, and selecting it there reads it again
        await Run(async () => { group.ToggleCommand.Execute("3").Subscribe(); await Click("Ok"); });
        Assert.Contains(3, (await DALIManager.QueryGroupsByShortAddress(0))!);
        Assert.Same(vm.SelectedNode, vm.DeviceNodes[0].SubNodes.First(n => n.GroupID == 3).SubNodes.Single());

        await Run(async () => { group.ToggleCommand.Execute("3").Subscribe(); await Click("Ok"); });
        Assert.Empty((await DALIManager.QueryGroupsByShortAddress(0))!);
    }

    [AvaloniaFact]
    public async Task The_scene_page_stores_a_checked_scene_level()
    {
        var vm = await Select(0);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.SCENES_FUNC_INDEX);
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
        vm.DALILEDSubpageViewModel.AlogrithmCurve = 1 - vm.DALILEDSubpageViewModel.AlogrithmCurve;
        int curve = vm.DALILEDSubpageViewModel.AlogrithmCurve;
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });

        vm.DALILEDSubpageViewModel.AlogrithmCurve = 1 - curve;
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(curve, vm.DALILEDSubpageViewModel.AlogrithmCurve);
    }

    [AvaloniaFact]
    public async Task The_tunable_white_page_writes_the_colour_temperature_limits_of_a_dt8_gear()
    {
        var vm = await Select(1);
        Assert.True(vm.TunableWhiteSubpageViewModel.IsSupport);
        await Run(() => vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.TUNABLE_WHITE_INDEX);
        vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value = 4000;
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); await Click("Ok"); });

        vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value = 3000;
        await Run(() => vm.ReadCommand.Execute().Subscribe());
        Assert.Equal(4000, vm.TunableWhiteSubpageViewModel.TCWarmestVM.Value);
    }

    [AvaloniaFact]
    public async Task A_new_short_address_already_on_the_bus_is_refused()
    {
        var vm = await Select(0);
        vm.FunctionTabIndex = (int)DALIFunctionIndexEnums.DALI_ADDR_FUNC_INDEX;
        var channel = vm.DALIAddressingSubpageViewModel.Channel01VM;
        channel.DALIAddress = channel.AddressList.First(a => a.Value == 1);
        string shown = "";
        await Run(async () => { vm.SaveCommand.Execute().Subscribe(); shown = await Click("Ok"); });

        Assert.Contains("DALI Short Address is existed!", shown);
        Assert.True(await DALIManager.TestQueryControlGearPresent(0));
    }
}
