/*
 * Avalonia user control that builds its layout from the matching markup.
 */
using Avalonia.Controls;

namespace NORMEMEX.Views.Configs;

public partial class DiagnosticLightSourceDataSubpage : UserControl
{
    public DiagnosticLightSourceDataSubpage()
    {
        // Loads the markup; named child controls exist only after this call.
        InitializeComponent();
    }
    
}
