/*
 * Avalonia user control that only loads its XAML-declared layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs;

public partial class DCEmergencySubpage : UserControl
{
    public DCEmergencySubpage()
    {
        // Builds the child controls declared in the paired markup.
        InitializeComponent();
    }
}
