/*
 * Code-behind for a fixed-size settings dialog bound to a SettingViewModel. Once the window has
 * loaded, it calls the view model's ResetAndFoundDevices so the device state is set up while the
 * window is showing.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Avalonia.Interactivity;
using Avalonia.Threading;
using NORMEMEX.ViewModels;
using ReactiveUI;

namespace NORMEMEX.Views.Settings;

public partial class SettingWindow : ReactiveWindow<SettingViewModel>
{
    public SettingWindow()
    {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        CanMinimize = false;
        Width = 784;
        Height = 480;

        this.WhenActivated(disaposable => { });
        AvaloniaXamlLoader.Load(this);
        Loaded += SettingWindow_Loaded;
    }

    /// <summary>
    /// The work waits for Loaded because DataContext is normally assigned after construction. If
    /// DataContext is null or of another type, nothing happens.
    /// </summary>
    private void SettingWindow_Loaded(object? sender, RoutedEventArgs e)
    {
        if (DataContext is SettingViewModel vm)
        {
            vm.ResetAndFoundDevices();
        }
    }
}
