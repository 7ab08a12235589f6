/*
 * Drives the MP02 page's top-level actions and hands the work to the MP02ConfigViewModel taken
 * from App.NFCMP02ServiceProvider. The read and write commands first check that HIDDeviceHandler
 * reports a connected device; if not, they show a warning and stop. They then call the config's
 * OnRead, or Validate followed by OnWrite. A successful read hides the start-up page. Import only
 * shows an information box, and export writes the config's text to a file in the temp folder.
 */
using Avalonia.Controls;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using NORMEMEX.Common.Product;
using System;
using System.IO;
using System.Reactive;
using System.Threading.Tasks;
using NORMEMEX.Common.Protocols;
using System.Reactive.Disposables;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;

namespace NORMEMEX.ViewModels.NFCMP02;

public class MP02InterfaceViewModel : ViewModelBase
{
    private bool _isSelectAll;

    public bool IsSelectAll
    {
        get => _isSelectAll;
        set
        {
            this.RaiseAndSetIfChanged(ref _isSelectAll, value);
            // Runs even when RaiseAndSetIfChanged found no change, so the functions follow the box
            // every time it is set.
            MP02Config.SelectAllFunctions(value);
        }
    }

    public ReactiveCommand<string, Unit> ReadConfigCommand { get; set; }
    public ReactiveCommand<Unit, Unit> WriteConfigCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ImportConfigCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ExportConfigCommand { get; set; }
    public ReactiveCommand<Unit, Unit> ProgrammingCommand { get; set; }
    [ReactiveUI.Fody.Helpers.Reactive] public bool SelectedAll { get; set; }
    [ReactiveUI.Fody.Helpers.Reactive] public bool ShowBurnFunction { get; set; } = false;
    [ReactiveUI.Fody.Helpers.Reactive] public BasicInfo ProductBasicInfo { get; set; }
    [ReactiveUI.Fody.Helpers.Reactive] public bool ShowStartUpPage { get; set; } = true;
    public ReactiveCommand<Unit, Unit> UpgradeCommand { get; set; }

    public MP02ConfigViewModel MP02Config { get; set; }

    public MP02InterfaceViewModel()
    {
        MP02Config = App.NFCMP02ServiceProvider.GetService<MP02ConfigViewModel>();
        ProductBasicInfo = new BasicInfo();
        // Any non-empty command parameter marks a main reading; a null or empty string passes
        // false to OnRead.
        ReadConfigCommand = ReactiveCommand.CreateFromTask<string>(sign => OnRead(!string.IsNullOrEmpty(sign)));
        WriteConfigCommand = ReactiveCommand.CreateFromTask(OnWrite);
        ImportConfigCommand = ReactiveCommand.Create(ImportConfig);
        ExportConfigCommand = ReactiveCommand.Create(ExportConfig);
        UpgradeCommand = ReactiveCommand.Create(Upgrade);
    }

    public async void ImportConfig()
    {
        var box = MessageBoxManager.GetMessageBoxStandard(
            "Info",
            "MP02 import is not implemented yet.",
            icon: MsBox.Avalonia.Enums.Icon.Info,
            windowStartupLocation: WindowStartupLocation.CenterScreen);
        await box.ShowAsync();
    }

    public async void ExportConfig()
    {
        try
        {
            // The text comes from a fresh service lookup, not from the MP02Config property, which
            // is only checked for null. A null service or a null result yields empty content.
            var content = MP02Config == null ? string.Empty : (App.NFCMP02ServiceProvider.GetService<MP02ConfigViewModel>()?.ExportConfig() ?? string.Empty);
            try
            {
                // The file name carries the local time to the second, so each export gets its own
                // file. Any failure in writing the file or showing its box is caught by the empty
                // inner catch. The Error box below therefore appears only when building the
                // content throws.
                var tmp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"MP02_export_{DateTime.Now:yyyyMMdd_HHmmss}.txt");
                await File.WriteAllTextAsync(tmp, content);
                var box2 = MessageBoxManager.GetMessageBoxStandard("Info", "MP02 export saved to: " + tmp, icon: MsBox.Avalonia.Enums.Icon.Info, windowStartupLocation: WindowStartupLocation.CenterScreen);
                await box2.ShowAsync();
            }
            catch { }
        }
        catch
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Error", "Export failed.", icon: MsBox.Avalonia.Enums.Icon.Error, windowStartupLocation: WindowStartupLocation.CenterScreen);
            await box.ShowAsync();
        }
    }

    public async Task OnWrite()
    {
        if (!HIDDeviceHandler.Instance.IsDeviceConnected)
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "No tag was found!",
                windowStartupLocation: WindowStartupLocation.CenterScreen, icon: Icon.Warning);
            await box.ShowAsync();
            return;
        }
        // Validate is awaited first, so the write never starts on settings that fail validation.
        var isValidated = await MP02Config.Validate();
        if (!isValidated)
        {
            return;
        }
        await MP02Config.OnWrite();
    }

    public async Task OnRead(bool isMainReading)
    {
        if (!HIDDeviceHandler.Instance.IsDeviceConnected)
        {
            var box = MessageBoxManager.GetMessageBoxStandard("Warning", "No tag was found!",
                windowStartupLocation: WindowStartupLocation.CenterScreen, icon: Icon.Warning);
            await box.ShowAsync();
            return;
        }
        var res = await MP02Config.OnRead(isMainReading);
        // ShowStartUpPage is cleared only on success, so a failed read leaves the start-up page in
        // view.
        if (res)
        {
            ShowStartUpPage = false;
        }
    }

    public void Upgrade()
    {
    }
}
