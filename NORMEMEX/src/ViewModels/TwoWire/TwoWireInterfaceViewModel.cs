/*
 * Is the top-level two-wire screen. It exposes read, write and upgrade commands that wrap
 * `TwoWireConfigViewModel`. Read and write first require a connected HID device. A write runs
 * validation before sending, and a successful read hides the start-up page.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using NORMEMEX.Common.Product;
using NORMEMEX.Common.Protocols;
using NORMEMEX.Common.Protocols.TwoWire;
using NORMEMEX.Interfaces;
using NORMEMEX.Views;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.TwoWire;

public class TwoWireInterfaceViewModel : ViewModelBase
{
    private bool _isSelectAll;

    public ReactiveCommand<string, System.Reactive.Unit> ReadConfigCommand { get; set; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> WriteConfigCommand { get; set; }
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> UpgradeCommand { get; set; }
    
    /// <summary>
    /// The setter forwards the value to `SelectAllFunctions` on every assignment, even when the
    /// value is unchanged and no notification is raised.
    /// </summary>
    public bool IsSelectAll
    {
        get => _isSelectAll;
        set
        {
            this.RaiseAndSetIfChanged(ref _isSelectAll, value);
            TwoWireConfig.SelectAllFunctions(value);
        }
    }
    
    [Reactive] public BasicInfo ProductBasicInfo { get; set; }
    [Reactive] public bool ShowStartUpPage { get; set; }
    public TwoWireConfigViewModel TwoWireConfig { get; set; }

    public TwoWireInterfaceViewModel(TwoWireConfigViewModel twoWireConfig)
    {
        TwoWireConfig = twoWireConfig;
        ProductBasicInfo = new BasicInfo();
        ShowStartUpPage = true;
        // The command parameter is a string, and `OnRead(string)` turns it into the main-reading
        // flag.
        ReadConfigCommand = ReactiveCommand.CreateFromTask<string>(OnRead);
        WriteConfigCommand = ReactiveCommand.CreateFromTask(OnWriteConfig);
        UpgradeCommand = ReactiveCommand.Create(OnUpgrade);
    }

    /// <summary>
    /// The order is: connection check, then validation, then write. A failed validation returns
    /// before anything is sent.
    /// </summary>
    public async Task OnWrite()
    {
        if (!HIDDeviceHandler.Instance.IsDeviceConnected)
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "No tag was found!", ButtonEnum.Ok,
                Icon.Warning, WindowStartupLocation.CenterScreen);
            await box.ShowAsync();
            return;
        }

        var data = await TwoWireConfig.Validate();
        if (!data)
        {
            return;
        }

        await TwoWireConfig.OnWrite();

    }

    public async Task OnRead(bool isMainReading)
    {
        if (!HIDDeviceHandler.Instance.IsDeviceConnected)
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "No tag was found!", ButtonEnum.Ok,
                Icon.Warning, WindowStartupLocation.CenterScreen);
            await box.ShowAsync();
            return;
        }

        bool result = await TwoWireConfig.OnRead(isMainReading);
        if (result)
        {
            // The start-up page is hidden only after a read that succeeded. Failed or cancelled
            // reads leave it showing.
            ShowStartUpPage = false;
        }
    }
    
    public void Upgrade()
    {
       
    }
    
    private async Task OnRead(string sign)
    {
        // A null or empty parameter gives a normal read that needs a selection. Any other text,
        // such as "x", gives a main read that checks every function.
        bool isMainReading = string.IsNullOrEmpty(sign) ? false : true;
        await OnRead(isMainReading);
    }
    
    private async Task OnWriteConfig()
    {
        await OnWrite();
    }
    
    private void OnUpgrade()
    {
       Upgrade();
    }
}
