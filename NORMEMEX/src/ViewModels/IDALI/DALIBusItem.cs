/*
 * Bindable state for one DALI bus entry: connection flag, icon, device path and display name,
 * starting disconnected with empty strings.
 */
using System;
using Avalonia.Media.Imaging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace NORMEMEX.ViewModels.IDALI;

public class DALIBusItem : ViewModelBase
{
    [Reactive] public bool IsConnected { get; set; }

    [Reactive] public Bitmap Icon { get; set; }

    [Reactive] public string DevicePath { get; set; }
    [Reactive] public string Name { get; set; }
    

    public DALIBusItem()
    {
        IsConnected = false;
        DevicePath = String.Empty;
        Name = String.Empty;
    }
}
