/*
 * Code-behind for a fixed-size, non-resizable device selection dialog that opens centred on its
 * owner and is bound to a SelectDeviceViewModel.
 */
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.Interactivity;
using ReactiveUI;
using System.Reactive;
using NORMEMEX.ViewModels.Settings;

namespace NORMEMEX.Views.Settings;

public partial class SelectDeviceWindow : ReactiveWindow<SelectDeviceViewModel>
{
    public SelectDeviceWindow()
    {
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        Width = 640;
        Height = 320;

        // Size and placement are set before the markup loads, so any matching attributes in the
        // markup override them.
        InitializeComponent();
    }
}
