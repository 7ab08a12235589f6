/*
 * Code-behind that only loads the control's markup through InitializeComponent.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class NightEnergySavingModeSubpage : UserControl
{
    public NightEnergySavingModeSubpage()
    {
        InitializeComponent();
    }
}
