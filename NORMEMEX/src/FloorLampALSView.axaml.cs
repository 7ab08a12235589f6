/*
 * Code-behind that only loads this control's Avalonia markup through InitializeComponent.
 */
using Avalonia.Controls;

namespace NORMEMEX;

public partial class FloorLampALSView : UserControl
{
    public FloorLampALSView()
    {
        InitializeComponent();
    }
}
