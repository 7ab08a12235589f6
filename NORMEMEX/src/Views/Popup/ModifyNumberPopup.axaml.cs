/*
 * Builds a small popup window fixed at 100 by 48 with resizing off, opened centred over its owner
 * window.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.ReactiveUI;

namespace NORMEMEX.Views.Popup;

public partial class ModifyNumberPopup : Window
{

    public ModifyNumberPopup()
    {
        InitializeComponent();
        CanResize = false;
        Height = 48;
        Width = 100;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
