/*
 * Sets up a non-resizable 450 by 180 window centered on its owner.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.IDALI;
public partial class DALICheckAddressWindows : Window
{
    public DALICheckAddressWindows()
    {
        // Loads the XAML-defined layout before the settings below apply.
        InitializeComponent();

        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        Width = 450;
        Height = 180;
    }
}
