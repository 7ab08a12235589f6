/*
 * Avalonia user control whose constructor only loads its layout from markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace NORMEMEX;

public partial class FloorLampPIRSensorView : UserControl
{
    public FloorLampPIRSensorView()
    {
        InitializeComponent();
    }
    
}
