/*
 * Shows a fixed 960×560 dialog for a DALICommandsViewModel, centred on its owner window, with
 * minimising and resizing turned off.
 */
using Avalonia.ReactiveUI;
using NORMEMEX.ViewModels.IDALI;

namespace NORMEMEX.Views.IDALI;

public partial class DALICommandsWindow : ReactiveWindow<DALICommandsViewModel>
{
    public DALICommandsWindow()
    {
        InitializeComponent();

        // Set after InitializeComponent, so these values override any the XAML markup sets.
        WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterOwner;
        CanMinimize = false;
        CanResize = false;
        Width = 960;
        Height = 560;
    }
}
