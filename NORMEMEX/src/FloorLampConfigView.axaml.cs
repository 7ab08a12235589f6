// File: <project_root>/Views/FloorLamp/FloorLampConfigView.axaml.cs
using Avalonia.Controls;

namespace NORMEMEX;

public partial class FloorLampConfigView : UserControl
{
    public FloorLampConfigView()
    {
        // Loads the paired AXAML markup, which builds this control's child elements.
        InitializeComponent();
    }
}
